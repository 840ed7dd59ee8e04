/*
 * When ENABLED at Awake, widens the camera on narrower screens so its visible width stays
 * DefaultAspectRatio × DefaultSize; for example, a 4:3 screen gives size 6.67.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraAutoResize : MonoBehaviour {

    private Camera cam;

	public bool ENABLED = false;

	public float DefaultSize = 5;
	
	public float DefaultAspectRatio = 1.7777778f;
	
	void Awake() {
        cam = GetComponent<Camera>();
        if (ENABLED) {
			cam.orthographicSize = (DefaultAspectRatio / ((float)Screen.width / Screen.height)) * DefaultSize;		
		}
	}
	
	
}
