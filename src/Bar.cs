using UnityEngine;

public class Bar : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	private void OnGUI() {
		GUI.Box(new Rect(10, 10, 100, 90), "Loader Menu");
		
		if (GUI.Button(new Rect(20, 40, 80, 20), "Level 1"))
		{
			Amplitude.Instance.logEvent("tapped");
		}
	}


}
