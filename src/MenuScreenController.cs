using UnityEngine;
using UnityEngine.UI;
using Dordevel;

/// <summary>
/// Has no behaviour of its own.
/// </summary>
public class MenuScreenController : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        
    }
    
    // Update is called once per frame
    void Update()
    {
        
    }
}
