/*
 * Moves its object by moveVector per second while move is true.
 */
using UnityEngine;

public class SimpleMove : Move
{
    public Vector3 moveVector;

    void Update()
    {
        if (move)
            transform.position += moveVector * Time.deltaTime;
    }
}
