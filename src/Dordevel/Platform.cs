/*
 * Parents the player to this object while the two touch, so the player rides along with a moving
 * platform; leaving the contact unparents the player.
 */
using UnityEngine;

namespace Dordevel
{
    public class Platform : MonoBehaviour
    {
        void OnCollisionEnter2D(Collision2D collision)
        {
            if (collision.collider.gameObject.tag == "Player")
                Player.instance.transform.SetParent(transform);
        }

        void OnCollisionExit2D(Collision2D collision)
        {
            if (collision.collider.gameObject.tag == "Player")
                Player.instance.transform.SetParent(null);
        }
    }
}
