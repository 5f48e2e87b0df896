/*
 * Moves the camera with the mouse: horizontal position sets x, z and field of view, vertical
 * position a small tilt.
 */
using UnityEngine;
using UnityEngine.UI;

public class MousePanZoom : MonoBehaviour {
    public float minCameraX = -11.0f;
    public float maxCameraX = 11.0f;
    public float minCameraZ = -9.0f;
    public float maxCameraZ = -9.2f;
    public float minFOV = 80;
    public float maxFOV = 110;

    public float mouseX;

    private Camera cam;
    private Quaternion startRotation;

    public float fov;

    public float sinx;

    public float x;
    public float z;

    public float factor;

    // Use this for initialization
    void Start () {
        cam = GetComponent<Camera>();
        startRotation = cam.transform.localRotation;
    }
	
	// Update is called once per frame
	void Update () {
        mouseX = Input.mousePosition.x;
        var mouseY = Input.mousePosition.y;

        factor = Mathf.Clamp01(mouseX / Screen.width);
        var factor2 = Mathf.Clamp01(mouseY / Screen.height);

        // Field of view peaks at maxFOV with the mouse centered and falls to minFOV at either
        // edge.
        fov = Mathf.Sin(factor * Mathf.PI) * (maxFOV - minFOV) + minFOV;
        cam.fieldOfView = fov;

        // Eases from 0 to 1 across the screen, so x runs -11, 0, 11 at left, center and right with
        // the defaults.
        sinx = (Mathf.Sin((factor - 0.5f) * Mathf.PI) + 1) / 2.0f;

        x = minCameraX + sinx * (maxCameraX - minCameraX);
        z = Mathf.Sin(factor * Mathf.PI) * (maxCameraZ - minCameraZ) + minCameraZ;

        transform.position = new Vector3(x, transform.position.y, z);
        // Resetting first keeps the tilt from accumulating; the top edge gives 5 degrees.
        transform.localRotation = startRotation;
        transform.Rotate(Vector3.left, 5.0f * factor2);
    }
}
