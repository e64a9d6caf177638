using UnityEngine;

namespace Dordevel
{
    public class Run : PlayerAction
    {
        SimpleMove s;
        public Animator animator;
        public float MaxSpeed;
        public float SpeedStep;

        public void SpeedUp()
        {
            // Each tap adds SpeedStep to horizontal speed and resets z to 0; MaxSpeed is not
            // applied.
            s.moveVector = new Vector3(s.moveVector.x + SpeedStep, s.moveVector.y, 0);

            // The animator speed parameter grows by the same step, so animation pace follows
            // movement speed.
            var speed = animator.GetFloat("speed") + SpeedStep;
           
            animator.SetFloat("speed", speed);
        }

        void Start()
        {
            s = GetComponent<SimpleMove>();

            animator = GetComponent<Animator>();

            // Tapping the player triggers SpeedUp.
            playerDownAction = () => { SpeedUp(); };

            animator.SetFloat("speed", 0);
        }
    }
}
