/*
 * The per-level player character: it records ground contact, reacts to Star, Win and Lose
 * triggers, and publishes win, star and lose events through subjects that GameController
 * subscribes to in ConnectPlayer. Start sets the static instance that Platform and Jump use.
 */
using UniRx;
using UnityEngine;

namespace Dordevel
{
    public class Player : MonoBehaviour
    {
        public bool run;
        public bool hasDied;
        public bool isGrounded;
        public Rigidbody2D body;
        public PlayerAction action;
        public Animator animator;
        
        public static Player instance;
        public Subject<Unit> win = new Subject<Unit>();
        public Subject<Unit> lose = new Subject<Unit>();
        public Subject<Unit> star = new Subject<Unit>();

        void Start()
        {
            instance = this;

            animator = GetComponent<Animator>();
            body = GetComponent<Rigidbody2D>();
            action = GetComponent<PlayerAction>();
            
            // The connection is skipped when no controller exists, so a level scene can still run
            // on its own.
            if (null != GameController.instance)
            {
                GameController.instance.ConnectPlayer(this);
            }
        }
        
        void OnCollisionEnter2D(Collision2D collision)
        {
            // Colliders on layers 8 and 9 count as ground; the animator flag is written only when
            // its value changes.
            if (collision.collider.gameObject.layer == 8 || collision.collider.gameObject.layer == 9)
            {
                isGrounded = true;
                if (!animator.GetBool ("isGrounded"))
                    animator.SetBool ("isGrounded", isGrounded);
            }
        }

        void OnCollisionExit2D(Collision2D collision)
        {
            if (collision.collider.gameObject.layer == 8 || collision.collider.gameObject.layer == 9)
            {
                isGrounded = false;
                if (animator.GetBool ("isGrounded"))
                    animator.SetBool ("isGrounded", isGrounded);
            }
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            if (other.gameObject.tag == "Star")
            {
                star.OnNext(Unit.Default);
            }

            if (other.gameObject.tag == "Win")
            {
                Debug.Log ("Win");
                win.OnNext(Unit.Default);
            }

            // A Lose trigger only plays the death, stops Move and sets hasDied, which blocks
            // repeated deaths and further jumps; the lose event itself fires only when Lose is
            // called.
            if (other.gameObject.tag == "Lose" && !hasDied)
            {
                Debug.Log ("Lose");
                animator.SetTrigger ("death");
                GameController.instance.AudioControl.PlaySfx(GameController.instance.AudioControl.die);
                hasDied = true;
                Move s = GetComponent<Move>();
                if (null != s)
                    s.move = false;
            }
        }

        public void Lose()
        {
            lose.OnNext(Unit.Default);
        }
    }
}
