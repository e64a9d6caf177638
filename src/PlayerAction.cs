/*
 * Base for player abilities: subclasses such as Jump assign the down and up delegates, and ActDown
 * and ActUp skip any delegate left unset.
 */
using UnityEngine;

public class PlayerAction : MonoBehaviour
{
    public System.Action playerDownAction;
    public System.Action playerUpAction;

    public void ActDown()
    {
        if (null != playerDownAction)
            playerDownAction();
    }

    public void ActUp()
    {
        if (null != playerUpAction)
            playerUpAction();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
