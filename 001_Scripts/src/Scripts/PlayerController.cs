/*
 * Drives a networked player. It reads keys each frame, then moves and turns the rigidbody in
 * physics steps relative to the camera, and then places an orbit camera with collision pull-in.
 * Components in Disable are switched off on copies that are not the local player. When Health
 * reaches zero, the player respawns at a spawn point whose team matches the player's team, which
 * also sets the torso colour.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Unity.Netcode;

public enum TeamColours
{
    Default,
    Red,
    Blue,
    Green, 
    Yellow
}

public class PlayerController : NetworkBehaviour
{
    //Network Variable
    public NetworkVariable<float> Health = new();
    public float MaxHealth = 100;
    public Material TorsoMaterial;
    public Slider HealthGUI;
    /// <summary>
    /// Local z offset of the camera behind its pivot; scrolling keeps it between -15 and 0.
    /// </summary>
    public float CameraZoom = -7.5f;

    //movement
    public float Movespeed = 7;
    public float TurnSpeed = 15;
    public float sensitivity = 5;

    //GUI
    public NetworkVariable<NetVarString> Username = new NetworkVariable<NetVarString>(new NetVarString { var = "" });
    public Text NameGUI;
    public TeamColours PlayerTeam;

    //Camera
    public Transform CameraFollowTansform;
    public Transform CameraObject;
    public Transform CameraObjectPivot;

    //Objects
    public Rigidbody rb;
    private InputField InputMessage;
    public Animator animator;
    public LayerMask CameraCollideLayers;
    public Behaviour[] Disable;
    /// <summary>
    /// Recomputed each physics step by the downward sphere cast in Movement; jumping is allowed
    /// only while it is true.
    /// </summary>
    public bool IsGrounded;

    //local variavbles
    private float lookAngle;
    private float pivotAngle;
    private float horizontal;
    private float vertical;
    private Vector3 moveDir;
    private Vector3 cameraVectorPos;

    private void Start()
    {
        NetworkDisable();

        // Needs a scene object tagged ChatInput; movement keys are ignored while that field has
        // focus.
        InputMessage = GameObject.FindGameObjectWithTag("ChatInput").GetComponent<InputField>();
    }

    public void Damage(float amount)
    {
        // ImpactExplode calls this only on the server, where the NetworkVariable write is allowed.
        Health.Value -= amount;

        UpdateHealthGUI();
        if (Health.Value <= 0)
            Respawn();
    }

    //Enable or disable game objects if the current client is not the local version
    // ie. don't let client control another clients character
    private void NetworkDisable()
    {
        if (!IsLocalPlayer)
        {
            for (int i = 0; i < Disable.Length; i++)
            {
                Disable[i].enabled = false;
            }
        }
    }

    private void Awake()
    {
        // Locks the cursor for every copy; LateUpdate frees it for the local player unless the
        // right mouse button is held.
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        if (IsLocalPlayer)
            HealthGUI.maxValue = MaxHealth;

        Respawn();
    }

    private void UpdateHealthGUI()
    {
        HealthGUI.value = Health.Value;
    }

    private void Update()
    {
        GetInputs();

        if ((horizontal >0 || horizontal <0|| vertical > 0 || vertical < 0) )
        {
            animator.SetBool("Walking", true);
        }
        else
        { 
            animator.SetBool("Walking", false);
        }
    }

    private void FixedUpdate()
    {
        Movement();
        Rotation();
    }

    private void LateUpdate()
    {
        CameraFollowTarget();

        if (IsLocalPlayer)
        {
            if (Input.GetMouseButton(1))
            {
                RotateCamera();
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
            }
            else
            {
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
            }
        }
        HandleCameraCollisions();
    }

    private void Respawn()
    {
        UpdateShirtColour();

        //spawn the player at their teams spawn point
        if (IsServer)
            Health.Value = MaxHealth;
        UpdateHealthGUI();


        GameObject[] SpawnPoints = GameObject.FindGameObjectsWithTag("Spawn");

        // FindGameObjectsWithTag returns an empty array when nothing matches. Every object tagged
        // Spawn must carry a SpawnPoint component.
        if (SpawnPoints != null)
        {
            foreach (GameObject spawner in SpawnPoints)
            {
                TeamColours spawnerTeam = spawner.GetComponent<SpawnPoint>().Team;
                if (spawnerTeam == PlayerTeam)
                {
                    // The first matching spawner wins, and the player is placed one unit off on x
                    // and z and a quarter unit up.
                    transform.position = spawner.transform.position + new Vector3(1, 0.25f, 1);
                    return;
                }
            }
        }

        transform.position = Vector3.zero;
    }

    private void UpdateShirtColour()
    {
        // Sets the shirt colour based in the Team Enum
        switch (PlayerTeam)
        {
            case TeamColours.Default:
                TorsoMaterial.color = new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f));
                break;
            case TeamColours.Red:
                TorsoMaterial.color = new Color(1, 0, 0);
                break;
            case TeamColours.Blue:
                TorsoMaterial.color = new Color(0, 0, 1);
                break;
            case TeamColours.Green:
                TorsoMaterial.color = new Color(0, 1, 0);
                break;
            case TeamColours.Yellow:
                TorsoMaterial.color = new Color(1, 1, 0);
                break;

            default:
                break;
        }
    }

    //movement physics
    private void Movement()
    {
        // Input is relative to the camera view. Normalising before clearing y shrinks speed when
        // the camera is pitched: at 45 degrees, forward input gives 7 × 0.707 ≈ 4.95.
        moveDir = CameraObject.forward * vertical;
        moveDir += CameraObject.right * horizontal;

        moveDir.Normalize();
        moveDir.y = 0;
        moveDir *= Movespeed;

        RaycastHit hit;
        Vector3 origin = transform.position;
        //ground check
        if (IsGrounded == false)
        {
            // Inside FixedUpdate, deltaTime is the fixed step, so this gives about -0.196 at 0.02
            // s rather than an accumulating fall.
            moveDir.y = -9.807f * Time.deltaTime;

        }
        if (Physics.SphereCast(origin, 0.2f, -Vector3.up, out hit))
            IsGrounded = false;
        else
            IsGrounded = true;

        // Assigning velocity outright replaces, every step, any momentum from explosions or jump
        // forces.
        rb.velocity = moveDir;
    }

    //used to spin the player in the direction of travel
    private void Rotation()
    {
        Vector3 targetDir = CameraObject.forward * vertical;
        targetDir += CameraObject.right * horizontal;

        targetDir.Normalize();
        targetDir.y = 0;

        // With no input the character keeps its current facing, so LookRotation never gets a zero
        // vector.
        if (targetDir == Vector3.zero)
            targetDir = transform.forward;

        // Each step covers TurnSpeed × step time of the remaining angle, for example 15 × 0.02 =
        // 0.3.
        Quaternion targetRotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(targetDir), TurnSpeed * Time.deltaTime);

        transform.rotation = targetRotation;
    }

    //Camera control
    private void CameraFollowTarget()
    {
        CameraObjectPivot.position = CameraFollowTansform.position;
    }

    private void RotateCamera()
    {
        lookAngle += Input.GetAxis("Mouse X") * sensitivity;
        pivotAngle -= Input.GetAxis("Mouse Y") * sensitivity;
        // Pitch is limited to straight up or down; yaw accumulates without any limit.
        pivotAngle = Mathf.Clamp(pivotAngle, -90f, 90f);

        Vector3 rotation = Vector3.zero;
        rotation.y = lookAngle;
        rotation.x = pivotAngle;

        Quaternion targetRotation = Quaternion.Euler(rotation);
        CameraObjectPivot.localRotation = targetRotation;

    }

    //keeps the camera from going inside other objects
    private void HandleCameraCollisions()
    {
        float targetPosition = CameraZoom;
        RaycastHit hit;
        Vector3 direction = CameraObject.position - CameraObjectPivot.position;
        direction.Normalize();

        // Casts from the pivot toward the camera, up to the zoom length, on CameraCollideLayers. A
        // hit pulls the target in to 0.2 short of the hit point.
        if (Physics.SphereCast(CameraObjectPivot.transform.position, 0.2f, direction, out hit, Mathf.Abs(targetPosition), CameraCollideLayers))
        {
            float distance = Vector3.Distance(CameraObjectPivot.position, hit.point);
            targetPosition = -(distance - 0.2f);
        }

        if (Mathf.Abs(targetPosition) < 0.2f)
        {
            // Very short targets flip in front of the pivot: for example, -0.1 becomes 0.3, and 0
            // becomes 0.2.
            targetPosition = -(targetPosition - 0.2f);
        }

        // Moves 20% of the way to the target each frame; x and y of cameraVectorPos stay zero.
        cameraVectorPos.z = Mathf.Lerp(CameraObject.localPosition.z, targetPosition, 0.2f);
        CameraObject.localPosition = cameraVectorPos;
    }

    //Getting keyboard inputs
    private void GetInputs()
    {

        if (!InputMessage.isFocused)
        {
            horizontal = Input.GetAxisRaw("Horizontal");
            vertical = Input.GetAxisRaw("Vertical");

            // H respawns the local player, and 9 and 0 switch the team to Red or Blue and respawn.
            if (Input.GetKeyDown(KeyCode.H) && IsLocalPlayer)
                Respawn();

            if (Input.GetKey(KeyCode.Space) && IsGrounded)
            {
                rb.AddForce(new Vector3(0, 5, 0));
            }

            if (Input.GetKeyDown(KeyCode.Alpha9) && IsLocalPlayer)
            {
                PlayerTeam = TeamColours.Red;
                Respawn();
            }

            if (Input.GetKeyDown(KeyCode.Alpha0) && IsLocalPlayer)
            {
                PlayerTeam = TeamColours.Blue;
                Respawn();
            }
        }

        // Scroll is read even while the chat field has focus, and it is scaled by four before
        // clamping.
        float mouseInp = Input.GetAxisRaw("Mouse ScrollWheel") * 4f;

        if (IsLocalPlayer)
        {
            CameraZoom += mouseInp;
            CameraZoom = Mathf.Clamp(CameraZoom, -15, 0);
        }
    }
}
