/*
 * Charge-and-release jump: holding the input fills a charge from 0 to 1 shown by ProgressSprite,
 * and releasing it applies an upward impulse scaled by MaxJumpForce. Start binds PlayerAction's
 * down and up delegates to ChargeJump and StartJump.
 */
using UnityEngine;

namespace Dordevel
{
    public class Jump : PlayerAction
    {
        Move s;
        public Animator animator;
        public ProgressSprite p;
        public Rigidbody2D b;
        Player player;
        Vector3 moveVector;

        public float MaxJumpForce;
        float jumpForce;
        public float ChargeSpeed;
        public bool jumpCharge;

        public void ChargeJump()
        {
            if (Player.instance.hasDied)
                return;

            // Charging starts only while grounded and halts Move until release.
            if (!player.isGrounded)
                return;
            
            s.move = false;
            animator.SetBool("jump_charge", true);
            p.gameObject.SetActive(true);
            jumpCharge = true;
        }

        public void StartJump()
        {
            // A release without a prior charge does nothing.
            if (Player.instance.hasDied || !jumpCharge)
                return;
            
            s.move = true;
            animator.SetBool("jump_charge", false);
            p.gameObject.SetActive(false);
            jumpCharge = false;
            DoJump(jumpForce * MaxJumpForce);
        }

        public void Update()
        {
            if (jumpCharge)
            {
                // The charge rises by ChargeSpeed per second and is capped at 1: with ChargeSpeed
                // 2, a 0.3-second hold gives 0.6, so with MaxJumpForce 10 the impulse is 6.
                jumpForce = Mathf.Clamp01(jumpForce + ChargeSpeed * Time.deltaTime);
                p.fillAmount = jumpForce;
            }

            animator.SetBool ("isGrounded", player.isGrounded);
        }

        public void DoJump(float force)
        {
            GameController.instance.AudioControl.PlaySfx(GameController.instance.AudioControl.jump);
            
            b.AddForce(Vector2.up * force, ForceMode2D.Impulse);

            // Reset so that the next charge starts from zero.
            jumpForce = 0;
        }

        void Start()
        {
            s = GetComponent<Move>();
            animator = GetComponent<Animator>();
            p = GetComponentInChildren<ProgressSprite>();
            b = GetComponent<Rigidbody2D>();
            player = GetComponent<Player>();

            p.fillAmount = 0;
            p.gameObject.SetActive(false);
            
            playerDownAction = () => 
            {
                ChargeJump();
            };
            playerUpAction = () => 
            {
                StartJump();
            };
        }
    }
}
