using UnityEngine;

public class Rotate : MonoBehaviour
{
    public float angleSpeed;

	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Spins about the negative z axis, angleSpeed degrees per second regardless of frame rate.
        transform.Rotate(Vector3.back, angleSpeed * Time.deltaTime);
	}
}
