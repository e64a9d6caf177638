using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;

public class IOSOnly : MonoBehaviour {
	void Start () {
		// Deactivates the object and all its children before their first frame.
		this.gameObject.SetActive(false);
	}
}
