using UnityEngine;

public class MouseLook : MonoBehaviour
{
    public float mouseSensitivity = 100f;
    public Transform playerBody;
    float xRotation = 0f;

    private bool footView;
    // Start is called before the first frame update
    void Start()
    {
        // Locks the cursor so mouse movement drives the view.
        Cursor.lockState = CursorLockMode.Locked;
    }

    // Update is called once per frame
    void Update()
    {        
        if (Input.GetKeyDown(KeyCode.F5))
        {
            footView = !footView;
        }
        // Scaled by frame time so turn speed does not depend on frame rate.
        float mouseX = Input.GetAxis("Mouse X") * mouseSensitivity * Time.deltaTime;
        float mouseY = Input.GetAxis("Mouse Y") * mouseSensitivity * Time.deltaTime;

        // Create rotation around x axis
        xRotation -= mouseY;
        // Clamp it so that you cant loopback
        xRotation = Mathf.Clamp(xRotation, -90f, 90f);
        // Since camera is child of the player, we can rotate it by the mouse Y axis input
        if (footView)
        {
            // The alternate view faces sideways, 90 degrees of yaw, from a fixed local offset near
            // the feet.
            transform.localRotation = Quaternion.Euler(xRotation, 90f, 0f);
            transform.localPosition = new Vector3(-0.617f, -0.520f, 0.073f);
        }
        else
        {
            // Default view position relative to the parent.
            transform.localRotation = Quaternion.Euler(xRotation, 0f, 0f);
            transform.localPosition = new Vector3(0.000309845f, 0.05805838f, 0.1304695f);
        }
        // And by the x axis (y axis because camera is child) we rotate the player body
        playerBody.Rotate(Vector3.up * mouseX);
    }
}
