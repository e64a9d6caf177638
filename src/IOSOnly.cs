using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;

public class IOSOnly : MonoBehaviour {
	void Start () {
		// Off iOS, deactivates the object and all its children before their first frame.
		if (Application.platform != RuntimePlatform.IPhonePlayer)
			this.gameObject.SetActive(false);
	}
}
