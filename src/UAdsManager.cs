/*
 * Keeps one instance across scene loads and shows an ad, if one is ready, start seconds after
 * launch and then every interval seconds.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class UAdsManager : MonoBehaviour {
	float t1;

	public float start = 3;
	public float interval = 60;

	void Awake () {
		if (FindObjectsOfType<UAdsManager>().Length > 1) { Destroy (gameObject); return; }
		DontDestroyOnLoad (gameObject);
	}

	void Update () {
		t1 += Time.deltaTime;
		// Setting start to -1 makes this fire once; resetting t1 makes the interval count from the
		// first ad.
		if (start >= 0 && t1 > start) { start = -1; t1 = 0; ShowAds(); }
		if (t1 > interval) { t1 = 0; ShowAds(); }
	}

	void ShowAds () {
		print ("Show Ad!!!");
		if (Advertisement.IsReady ()) {
			Advertisement.Show ();
		}

	}

}
