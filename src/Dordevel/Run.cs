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
            // Each tap adds SpeedStep to horizontal speed, up to MaxSpeed, and resets z to 0.
            s.moveVector = new Vector3(Mathf.Min(s.moveVector.x + SpeedStep, MaxSpeed), s.moveVector.y, 0);

            // The animator speed parameter follows movement speed.
            animator.SetFloat("speed", s.moveVector.x);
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
