/*
 * Cycles a hazard: it stays in its current state for OnTime, then hides the sprite and the
 * collider for OffTime, then re-enables both with a sound, and repeats forever.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dordevel
{
    public class Laser : MonoBehaviour
    {
        public float OnTime;
        public float OffTime;

        SpriteRenderer r;
        Collider2D c;

        void Start()
        {
            c = GetComponent<Collider2D>();
            r = GetComponent<SpriteRenderer>();

            StartCoroutine (LaserCoroutine ());
        }

        IEnumerator LaserCoroutine ()
        {
            while (true)
            {
                yield return new WaitForSeconds (OnTime);

                // Disabling the collider as well as the renderer means nothing collides with the
                // laser while it is hidden.
                c.enabled = false;
                r.enabled = false;

                yield return new WaitForSeconds (OffTime);

                c.enabled = true;
                r.enabled = true;

                GameController.instance.AudioControl.PlaySfx(GameController.instance.AudioControl.laser);
            }
        }
    }
}
