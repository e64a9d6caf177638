/*
 * Holds the flag that Jump and Player clear to halt movement.
 */
using UnityEngine;

public class Move : MonoBehaviour
{
    public bool move = true;
}
