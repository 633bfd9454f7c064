using UnityEngine;

public class ScreenSet : MonoBehaviour {
	// Use this for initialization
	void Start () {
            // Fixes the window at 400 by 640 pixels, not full screen.
            Screen.SetResolution(400, 640, false);
    }
	
}
