/*
 * Initializes the Amplitude singleton with logging on in Awake, which Unity runs before Start, so
 * the user id is set after init; focus changes start or end a session.
 */
using UnityEngine;

public class AmplitudeDemo : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		Debug.Log ("awake");
		Amplitude amplitude = Amplitude.Instance;
		amplitude.logging = true;
		amplitude.init("YOUR_AMPLITUDE_API_KEY");
	}

	void Start()
	{
		Amplitude amplitude = Amplitude.Instance;
		amplitude.setUserId("unity_plugin");
	}

	// Update is called once per frame
	void Update () {
		
	}
	
	public void OnApplicationFocus(bool focus)
	{
		if (focus) {
			Amplitude.Instance.startSession();
		} else {
			Amplitude.Instance.endSession();
		}
	}
}
