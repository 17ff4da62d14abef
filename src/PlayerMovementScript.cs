using UnityEngine;

// For Rigidbody-controlled movement,
// you will need to rewrite large areas of the code. 

// Requires a CharacterController Component attached.
[RequireComponent(typeof(CharacterController))]
public class PlayerMovementScript : MonoBehaviour
{
    public Camera playerCamera;

    public float walkSpeed = 6f;
    public float runSpeed = 12f;
    public float jumpPower = 3f;
    public float gravity = 15f;

    public float lookSpeed = 2f;
    public float lookXLimit = 45f;

    public float defaultHeight = 1.5f;
    public float crouchHeight = 1.5f;
    public float crouchSpeed = 1f;

    private Vector3 moveDirection = Vector3.zero;
    private float rotationX = 0;

    private float defaultScale = 1.45f;
    private float crouchScale = 0.725f;

    private bool canMove = true;

    // The speeds set at start, put back after crouching
    private float defaultWalkSpeed, defaultRunSpeed;

    // Getting a reference to the attached CharacterController
    private CharacterController characterController;

    public GameObject character;

    private void Start()
    {
        characterController = GetComponent<CharacterController>();
        characterController.center = new Vector3(0f, 0.9f, 0f);
        characterController.radius = 0.45f;
        characterController.stepOffset = 0.5f;
        defaultWalkSpeed = walkSpeed;
        defaultRunSpeed = runSpeed;

        // Locking a players cursor inside of the game
        // view, and making it so the default mouse cursor
        // is no longer visible.
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    void Update()
    {
        // Receiving input from player for forward and backward movement
        Vector3 forward = transform.TransformDirection(Vector3.forward);
        Vector3 right = transform.TransformDirection(Vector3.right);
        // Getting input from player for run
        // Determining movement speed
        var isRunning = Input.GetKey(KeyCode.LeftShift);

        // Adjusting movement speed based on running or walking
        float curSpeedX = canMove ? (isRunning ? runSpeed : walkSpeed) * Input.GetAxis("Vertical") : 0;
        // Each axis is scaled on its own. Full forward plus full strafe at a run speed of 12 gives
        // about 17 units/s.
        float curSpeedY = canMove ? (isRunning ? runSpeed : walkSpeed) * Input.GetAxis("Horizontal") : 0;
        // Only the horizontal part is rebuilt from input each frame. The vertical speed carries
        // over so gravity can build up across frames.
        float movementDirectionY = moveDirection.y;
        moveDirection = (forward * curSpeedX) + (right * curSpeedY);

        // Handling jump input

        if (Input.GetButton("Jump") && canMove && characterController.isGrounded)
        {
            moveDirection.y = jumpPower;
        }
        else
        {
            // Keeps last frame's vertical speed. After 1 s in the air with gravity 15, it has
            // dropped by 15 from its starting value.
            moveDirection.y = movementDirectionY;
        }

        // Apply gravity force to player
        if (!characterController.isGrounded)
        {
            moveDirection.y -= gravity * Time.deltaTime;
        }

        // Handling player crouch

        if (Input.GetKey(KeyCode.R) && canMove)
        {
            characterController.height = crouchHeight;
            // Crouching slows both speeds to crouchSpeed; standing puts back the ones set at start.
            walkSpeed = crouchSpeed;
            runSpeed = crouchSpeed;

            // crouchScale is half of defaultScale. With both heights at 1.5, crouching changes
            // speed and model size but not collider height.
            character.transform.localScale = new Vector3(crouchScale, crouchScale, crouchScale);
        }
        else
        {
            characterController.height = defaultHeight;
            walkSpeed = defaultWalkSpeed;
            runSpeed = defaultRunSpeed;

            character.transform.localScale = new Vector3(defaultScale, defaultScale, defaultScale);
        }

        // Move the character controller
        characterController.Move(moveDirection * Time.deltaTime);

        // Player and Camera rotation
        if (canMove)
        {
            rotationX += -Input.GetAxis("Mouse Y") * lookSpeed;
            // Only pitch is clamped, to ±lookXLimit on the camera. Yaw turns the whole body
            // without limit.
            rotationX = Mathf.Clamp(rotationX, -lookXLimit, lookXLimit);
            playerCamera.transform.localRotation = Quaternion.Euler(rotationX, 0, 0);
            transform.rotation *= Quaternion.Euler(0, Input.GetAxis("Mouse X") * lookSpeed, 0);
        }
    }
}
