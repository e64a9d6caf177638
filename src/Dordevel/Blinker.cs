/*
 * Flashes the object's Text three times. Each pass hides it for 0.1 s and shows it for 0.1 s, so a
 * blink lasts 0.6 s and ends visible.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Dordevel
{
    public class Blinker : MonoBehaviour
    {
        public void Blink()
        {
            StartCoroutine(BlinkCoroutine());
        }

        IEnumerator BlinkCoroutine()
        {
            Text text = GetComponent<Text>();
            for (int i = 0; i < 3; i++)
            {
                text.enabled = false;
                yield return new WaitForSeconds(0.1f);
                text.enabled = true;
                yield return new WaitForSeconds(0.1f);
            }
        }
    }
}
