/*
 * Moves the Platform child back and forth along the line from the StartPos child to the EndPos
 * child at MoveSpeed. It waits StartTimeout before the first move, and at each end it pauses for
 * Timeout seconds and plays a sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dordevel
{
    public class MovingPlatform : MonoBehaviour
    {
        Transform start;
        Transform end;
        Transform platform;
        Transform player;
        public float MoveSpeed;
        public float Timeout;
        public float StartTimeout;
        int speed_mod = 1;

        void Start()
        {
            start = transform.FindChild ("StartPos");
            end = transform.FindChild ("EndPos");
            platform = transform.FindChild ("Platform");

            platform.position = start.position;

            StartCoroutine (MovePlatform());
        }

        IEnumerator MovePlatform()
        {
            yield return new WaitForSeconds (StartTimeout);

            while (true)
            {
                if (speed_mod > 0)
                {
                    // A negative dot product means the platform has passed EndPos in the direction
                    // of travel; it pauses there, then reverses.
                    if (Vector3.Dot (platform.position - end.position, start.position - end.position) < 0)
                    {
                        yield return new WaitForSeconds (Timeout);
                        speed_mod = -1;
                        GameController.instance.AudioControl.PlaySfx(GameController.instance.AudioControl.platform);
                    }
                }
                else
                {
                    if (Vector3.Dot (platform.position - start.position, end.position - start.position) < 0)
                    {
                        yield return new WaitForSeconds (Timeout);
                        GameController.instance.AudioControl.PlaySfx(GameController.instance.AudioControl.platform);
                        speed_mod = 1;
                    }
                }

                // Moves every frame, including the frame right after a pause; speed_mod sets the
                // direction, with +1 heading toward EndPos.
                platform.position += (end.position - start.position).normalized * MoveSpeed * speed_mod * Time.deltaTime;

                yield return null;
            }
        }
    }
}
