// Stands in for the Unity engine's part: builds the menu and the level from the project's classes, runs the
// frame loop on the stand-in in stubs/, and turns typed commands into input.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Game
{
    /// <summary>
    /// Every ground box is put on this layer, and the foot and movement scripts get the mask 1
    /// &lt;&lt; 8 (256), which selects this layer alone.
    /// </summary>
    const int GroundLayer = 8;
    /// <summary>
    /// Names the key command accepts, in the form Input looks them up: KeyCode names for
    /// GetKeyDown, button names for GetButtonDown and "Mouse" plus the index for
    /// GetMouseButtonDown.
    /// </summary>
    static readonly string[] Keys = { "Escape", "F5", "Jump", "Mouse0", "Mouse1" };
    /// <summary>
    /// An axis value set by the axis command stays in Input until it is set again, since Frame
    /// clears only the pressed keys.
    /// </summary>
    static readonly string[] Axes = { "Horizontal", "Vertical", "Mouse X", "Mouse Y" };

    /// <summary>
    /// Build index of the scene whose objects exist now; Frame compares it with the active scene to
    /// find out whether a script asked for another one.
    /// </summary>
    int scene = -1;
    public Transform player, camera;
    public Animator animator;

    public Game()
    {
        // A fixed step, so each Frame is one sixtieth of a second and a given run of commands
        // gives the same result every time.
        Time.deltaTime = 1f / 60f;
        // Input and SceneManager are static, so without this a second Game, as each test makes,
        // would start with the axes and scene left by the one before; index 0 is the menu.
        Input.axes.Clear();
        SceneManager.LoadScene(0);
        LoadActiveScene();
    }

    // Replaces the loaded scene by the active one, then starts its scripts.
    void LoadActiveScene()
    {
        // Everything is destroyed before the new scene is built, so nothing of the menu reaches
        // the level or the other way round.
        foreach (GameObject gameObject in UnityEngine.Object.FindObjectsOfType<GameObject>())
        {
            UnityEngine.Object.Destroy(gameObject);
        }
        scene = SceneManager.GetActiveScene().buildIndex;
        if (scene == 0)
        {
            new GameObject("Menu").AddComponent<MainMenu>();
        }
        else
        {
            BuildLevel();
        }
        // Start is sent only once the whole scene exists, so each script's Start sees the other
        // objects and the fields BuildLevel set by hand.
        foreach (GameObject gameObject in UnityEngine.Object.FindObjectsOfType<GameObject>())
        {
            gameObject.SendMessage("Start");
        }
    }

    void BuildLevel()
    {
        // Floor and Mud both have their top at y 0; Floor spans z -20 to 8 and Mud z 8 to 208, so
        // walking forward leaves the floor for the mud at z 8.
        Ground("Floor", new Vector3(0f, -0.5f, -6f), new Vector3(40f, 1f, 28f));
        Ground("Mud", new Vector3(0f, -0.5f, 108f), new Vector3(40f, 1f, 200f)).AddComponent<AddVariables>();
        // Under the right foot only, so the two feet stand at different heights.
        Ground("Step", new Vector3(1.03f, 0.05f, 0f), new Vector3(1.94f, 0.1f, 2f));

        player = new GameObject("Player").transform;
        // The controller's box has center 1 and height 2, so its bottom lies at the player's
        // position, which starts 0.1 above the step's top at y 0.1.
        player.localPosition = new Vector3(0f, 0.2f, 0f);
        CharacterController controller = player.gameObject.AddComponent<CharacterController>();
        controller.center = new Vector3(0f, 1f, 0f);

        camera = Child("Camera", player, Vector3.zero);
        camera.gameObject.AddComponent<MouseLook>().playerBody = player;

        Transform model = Child("Model", player, Vector3.zero);
        animator = model.gameObject.AddComponent<Animator>();
        // This order sets the indices that GetLayerIndex returns, 1 for the right hand and 2 for
        // the left, which Status reads by number.
        animator.runtimeAnimatorController.layers = new[] { "Base Layer", "Right Hand Layer", "Left Hand Layer" };
        // Animator.Update copies these into the float parameters of the same names on every pass,
        // so both always read 1.
        animator.runtimeAnimatorController.curves["IKLeftFootWeight"] = 1f;
        animator.runtimeAnimatorController.curves["IKRightFootWeight"] = 1f;
        // GetBoneTransform finds a bone as the descendant of that name, so these names must match
        // HumanBodyBones; the feet stand 0.15 either side of center and the toes 0.15 ahead of
        // them.
        Child("Hips", model, new Vector3(0f, 1f, 0f));
        Child("LeftFoot", model, new Vector3(-0.15f, 0.1f, 0f));
        Child("LeftToes", model, new Vector3(-0.15f, 0.05f, 0.15f));
        Child("RightFoot", model, new Vector3(0.15f, 0.1f, 0f));
        Child("RightToes", model, new Vector3(0.15f, 0.05f, 0.15f));
        IKFootControl feet = model.gameObject.AddComponent<IKFootControl>();
        // The field is set by name, so a name the script lacks makes GetField return null and
        // SetValue then throws.
        Serialize(feet, "groundLayer", (LayerMask)(1 << GroundLayer));
        Serialize(feet, "distanceToGround", 0.05f);
        Serialize(feet, "ankleDimensions", new Vector3(0.05f, 0.05f, 0.05f));
        Serialize(feet, "toesDimensions", new Vector3(0.05f, 0.05f, 0.05f));

        PlayerMovement movement = player.gameObject.AddComponent<PlayerMovement>();
        movement.animator = animator;
        movement.controller = controller;
        Serialize(movement, "groundLayer", (LayerMask)(1 << GroundLayer));
    }

    static GameObject Ground(string name, Vector3 center, Vector3 size)
    {
        // The layer puts the box under the ground mask; the collider's center stays zero, so the
        // box is centered on the transform and size is its full extent.
        GameObject ground = new GameObject(name) { layer = GroundLayer };
        ground.transform.localPosition = center;
        ground.AddComponent<BoxCollider>().size = size;
        return ground;
    }

    static Transform Child(string name, Transform parent, Vector3 localPosition)
    {
        Transform child = new GameObject(name).transform;
        // With worldPositionStays false, the position set next is the child's offset from its
        // parent.
        child.SetParent(parent, false);
        child.localPosition = localPosition;
        return child;
    }

    // As the scene loader does, private [SerializeField] fields are set by name.
    static void Serialize(object script, string field, object value) =>
        script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(script, value);

    // One frame in the engine's order; a scene that was asked for is loaded after it.
    public void Frame()
    {
        // One snapshot serves both loops, so FixedUpdate and Update walk the same list of objects.
        GameObject[] gameObjects = UnityEngine.Object.FindObjectsOfType<GameObject>();
        foreach (GameObject gameObject in gameObjects)
        {
            gameObject.SendMessage("FixedUpdate");
        }
        foreach (GameObject gameObject in gameObjects)
        {
            gameObject.SendMessage("Update");
        }
        // Animators run after every Update, so the IK pass sees where this frame's scripts left
        // the bones.
        foreach (Animator each in UnityEngine.Object.FindObjectsOfType<Animator>())
        {
            each.Update(Time.deltaTime);
        }
        // A key given by the key command is thus down for this one frame only.
        Input.pressed.Clear();
        // A LoadScene call from a script takes effect only here, after the whole frame has run on
        // the old scene.
        if (scene != SceneManager.GetActiveScene().buildIndex)
        {
            LoadActiveScene();
        }
    }

    // Runs one typed command and returns what it printed.
    public string Command(string line)
    {
        // For "axis Mouse X 54" the words are axis, Mouse, X and 54, so argument is "Mouse X 54",
        // axis is "Mouse X" and the value is 54. An empty line gives the verb "" and ends at the
        // help text.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string verb = words.FirstOrDefault() ?? "";
        string argument = string.Join(" ", words.Skip(1));
        // An axis name may hold a space, as "Mouse X" does; its value is the last word.
        string axis = string.Join(" ", words.Skip(1).SkipLast(1));
        // A menu is found only in the menu scene and PlayerMovement only in the level, so each
        // command is accepted only in the scene it belongs to.
        MainMenu menu = UnityEngine.Object.FindObjectsOfType<MainMenu>().FirstOrDefault();
        bool inLevel = UnityEngine.Object.FindObjectsOfType<PlayerMovement>().Any();
        if ((verb == "play" || verb == "quit") && words.Length == 1 && menu != null)
        {
            if (verb == "play")
            {
                menu.PlayGame();
            }
            else
            {
                menu.QuitGame();
            }
            // The frame loads any scene the call asked for, so the status shows the new scene.
            Frame();
        }
        else if (verb == "key" && inLevel && Keys.Contains(argument))
        {
            Input.pressed.Add(argument);
            Frame();
        }
        else if (verb == "axis" && inLevel && Axes.Contains(axis)
            && float.TryParse(words.Last(), NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
        {
            // No frame runs here: the value takes effect at the next run or key command and holds
            // until it is changed.
            Input.axes[axis] = value;
        }
        else if (verb == "run" && int.TryParse(argument, out int frames) && frames >= 0)
        {
            // run 0 runs nothing but still prints the status; a negative or non-numeric count
            // falls through to the help text.
            for (int i = 0; i < frames; i++)
            {
                Frame();
            }
        }
        else
        {
            return $"nothing here for '{line.Trim()}': in the menu play, quit, run N; in the level key NAME, axis NAME VALUE, run N";
        }
        return Status();
    }

    public string Status()
    {
        string cursor = $"cursor {Cursor.lockState} visible {Cursor.visible}";
        // In the menu the player, camera and animator fields are null before the first level or
        // left over from an earlier one, so only the cursor is shown.
        if (scene == 0)
        {
            return $"scene {scene} | {cursor}";
        }
        return $"scene {scene} | player {player.position} yaw {player.rotation.eulerAngles.y:F1}"
            + $" | camera pitch {camera.localRotation.eulerAngles.x:F1} at {camera.localPosition}"
            + $" | walkingSpeed {animator.GetFloat("walkingSpeed"):F2} isOnGround {animator.GetBool("isOnGround")}"
            + $" | hands right {animator.GetLayerWeight(1):F2} left {animator.GetLayerWeight(2):F2}"
            + $" | left foot {animator.GetIKPosition(AvatarIKGoal.LeftFoot)} {animator.GetIKRotation(AvatarIKGoal.LeftFoot).eulerAngles}"
            + $" | right foot {animator.GetIKPosition(AvatarIKGoal.RightFoot)} {animator.GetIKRotation(AvatarIKGoal.RightFoot).eulerAngles}"
            + $" | hips {animator.bodyPosition.y:F2} | {cursor}";
    }

    static void Main()
    {
        bool running = true;
        // The loop ends after the command that quit returns, or when input runs out.
        Application.quitting += () => running = false;
        Game game = new Game();
        Console.WriteLine(game.Status());
        string line;
        while (running && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine(game.Command(line));
        }
    }
}
