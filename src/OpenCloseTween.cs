using UnityEngine;

public class OpenCloseTween : MonoBehaviour
{
    // Opens the object when it is closed and closes it when it is open.
    public void OpenCloseObjectAnimation()
    {
        gameObject.SetActive(!gameObject.activeSelf);
    }
}
