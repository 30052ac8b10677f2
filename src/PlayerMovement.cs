using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerMovement : MonoBehaviour
{
    public Animator animator;
    public CharacterController controller;
    public float speed = 12f;
    public float jumpHeight = 4f;
    public float gravity = -9.81f;
    public float groundDistance = 0.5f;
    [SerializeField] LayerMask groundLayer;

    Vector3 velocity;
    float currentSpeed; // Speed for the current terrain
    bool grounded; // Is the player on the ground

    private bool rightHandAiming, leftHandAiming; // Is player aiming
    private float rightHandWieght, leftHandWieght; // Layer weight
    public float hips = 0.5f;

    // Update is called once per frame
    void Update()
    {

        // return to the first scene by pressing 'Esc' button
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // The cursor is released before the menu loads, because MouseLook locked it.
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            SceneManager.LoadScene(0);
        }

        MouseControll(); // Call mouse function
        grounded = isGrounded();

        // Player movement using CharacterController.Move()
        float x = Input.GetAxis("Horizontal"); // Input for x vector
        float z = Input.GetAxis("Vertical");   // Input for z vector
        Vector3 move = transform.right * x + transform.forward * z; // Creating vector for movement

        // Horizontal velocity is rebuilt from input every frame, and only the vertical part
        // carries over.
        velocity.x = move.x;
        velocity.z = move.z;

        // Gravity keeps accumulating in velocity.y until a ground contact resets it.
        velocity.y += gravity * Time.deltaTime; // Adding gravity

        if (move.magnitude == 0) // If player doesn't move speed is 0
        {
            // Eases 5% of the way toward zero each frame, so stopping takes several frames.
            currentSpeed = Mathf.Lerp(currentSpeed, 0f, 0.05f);
        }
        else
        {
            Vector3 point = transform.position + controller.center; // Where the ray starts
            // The ray reaches 0.2 past the bottom of the controller, so ground just below still
            // counts.
            float colliderOffset = (controller.height / 2f) + 0.2f; // Controld ray range
            RaycastHit hit;
            if (Physics.Raycast(point, Vector3.down, out hit, colliderOffset, groundLayer)) // Check if player is on ground and return its hit position for Raycast. modify speed with modifier
            {
                float terrainSpeedModifier = 1f;
                AddVariables walkDebuffComponent = hit.transform.GetComponent<AddVariables>(); // Check if ground has any additional components

                if (walkDebuffComponent != null)
                {
                    terrainSpeedModifier = walkDebuffComponent.walkSpeedModifier; // Update situable speed
                    Debug.Log(walkDebuffComponent.walkSpeedModifier);
                }

                // Speed moves gradually toward the ground's scaled target instead of jumping to
                // it.
                currentSpeed = Mathf.Lerp(currentSpeed, speed * terrainSpeedModifier, 0.05f); //Calculating new terrain speed
            }
            else
            {
                currentSpeed = Mathf.Lerp(currentSpeed, speed, 0.05f);
            }
        }
        // The input direction is turned into a velocity by scaling it with the eased speed.
        velocity.x *= currentSpeed;
        velocity.z *= currentSpeed;

        animator.SetFloat("walkingSpeed", currentSpeed); // Animation match speed
        // Player jump
        if (grounded && Input.GetButtonDown("Jump"))
            velocity.y = Mathf.Sqrt(jumpHeight * -2f * gravity); // Jump height
        // A small constant downward pull keeps the controller pressed to the ground instead of
        // letting the fall speed keep growing.
        if (grounded && velocity.y < -1f)
            velocity.y = -1f;

        // Player movement
        controller.Move(velocity * Time.deltaTime);

        // Checking if player is onGround
        animator.SetBool("isOnGround", grounded);
    }

    void MouseControll() // Hand movement
    {
        // Making right hand down
        if (Input.GetMouseButtonDown(1))
        {
            rightHandAiming = !rightHandAiming;
        }
        // Moves 1% of the way toward the toggled state each frame, so the arm raises or lowers
        // slowly.
        rightHandWieght = Mathf.Lerp(rightHandWieght, BoolToFloat(rightHandAiming), 0.01f);
        animator.SetLayerWeight(animator.GetLayerIndex("Right Hand Layer"), rightHandWieght);

        // Making left hand down
        if (Input.GetMouseButtonDown(0))
        {
            leftHandAiming = !leftHandAiming;
        }
        leftHandWieght = Mathf.Lerp(leftHandWieght, BoolToFloat(leftHandAiming), 0.01f);
        animator.SetLayerWeight(animator.GetLayerIndex("Left Hand Layer"), leftHandWieght);
    }
    private bool isGrounded() // Checking if player is on ground
    {
        Vector3 point = transform.position + controller.center; // Desired position of the sphere
        // The sphere sweeps from the centre to 0.15 below the controller's bottom.
        float colliderOffset = (controller.height / 2f) - controller.radius + 0.15f; // Collider size without the radius

        // With a radius of half the height or more the capsule is only a sphere, which this check cannot
        // use, so it reports not grounded.
        if (controller.radius >= controller.height / 2f)
        {
            Debug.LogError("Controller radius is bigger or equal to half of its height. Radius must be lower for correct ground check.");
            return false;
        }

        RaycastHit hit;
        if (Physics.SphereCast(point, controller.radius, Vector3.down, out hit, colliderOffset, groundLayer))
        {
            return true;
        }
            return false;
    }

    float BoolToFloat(bool value)
    {
        if (value)
        {
            return 1f;
        }
        else
        {
            return 0f;
        }
    }
}
