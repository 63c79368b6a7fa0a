/*
 * Keeps the main camera across scene loads, orthographic, and rendering only the UI layer.
 */
using UnityEngine;

public class UICamera : MonoBehaviour {
    Camera cam;
	// Use this for initialization
	void Start () {
        DontDestroyOnLoad(this.gameObject);
        cam = Camera.main;
        cam.orthographic = true;
        cam.cullingMask = LayerMask.GetMask(new string[1]{"UI"});
	}
}
