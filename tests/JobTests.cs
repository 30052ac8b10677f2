/*
 * Drives the game through Game.Command, as a user typing would, and checks the player, camera,
 * animator, cursor, scene and console after each job. Play enters the level and runs 30 frames so
 * every job starts with the player standing on the step. Logged redirects one console stream while
 * a list of commands runs and returns what was written there. Game's constructor resets only the
 * axes and the active scene, so the cursor and any quitting handler carry over between tests;
 * MouseTurns... sets the cursor first for that reason.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

// The stand-in's state is static, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each job runs through the scenes and typed commands of example/, the engine's part.
public class JobTests
{
    // Loads the level and lets the player settle on the step, which lies under its right foot.
    static Game Play()
    {
        Game game = new Game();
        game.Command("play");
        game.Command("run 30");
        return game;
    }

    // What the scripts write to the console, or to its error stream, while the commands run.
    static string Logged(bool errors, Game game, params string[] commands)
    {
        // The original stream is put back in finally, so a command that throws cannot leave later
        // tests writing into this log.
        TextWriter original = errors ? Console.Error : Console.Out, log = new StringWriter();
        Action<TextWriter> set = errors ? Console.SetError : Console.SetOut;
        set(log);
        try
        {
            foreach (string command in commands)
            {
                game.Command(command);
            }
        }
        finally
        {
            set(original);
        }
        return log.ToString();
    }

    [Fact]
    public void PlayLoadsTheLevel()
    {
        // play runs one frame itself, and that frame loads the scene the menu asked for, so no run
        // is needed before checking.
        new Game().Command("play");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.Single(Object.FindObjectsOfType<PlayerMovement>());
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        bool quit = false;
        Action handler = () => quit = true;
        // The event is static and outlives the Game, so the handler is removed again before the
        // next test.
        Application.quitting += handler;
        new Game().Command("quit");
        Application.quitting -= handler;
        Assert.True(quit);
    }

    [Fact]
    public void MouseTurnsThePlayerAndPitchesTheCameraUpToNinetyDegrees()
    {
        Cursor.lockState = CursorLockMode.None;
        Game game = Play();
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        // The axis keeps 54 through the run 1 and every later frame; the player goes on turning,
        // but only the camera's pitch is checked after this.
        game.Command("axis Mouse X 54");
        game.Command("run 1");
        Assert.Equal(90f, game.player.rotation.eulerAngles.y, 1);
        game.Command("axis Mouse Y -100");
        game.Command("run 10");
        // After 10 frames of looking down, the pitch holds at the 90 limit however far the mouse
        // moves.
        Assert.Equal(90f, game.camera.localRotation.eulerAngles.x, 1);
        game.Command("axis Mouse Y 100");
        game.Command("run 20");
        // Looking fully up is -90 degrees, which eulerAngles reports as 270 because the stub's
        // Degrees maps angles into 0 to 360: (-90 % 360 + 360) % 360 = 270.
        Assert.Equal(270f, game.camera.localRotation.eulerAngles.x, 1);
    }

    [Fact]
    public void F5SwitchesToTheFootViewAndBack()
    {
        Game game = Play();
        game.Command("key F5");
        // Vector3 equality in the stub compares the floats exactly, so these positions have to
        // match the computed ones bit for bit.
        Assert.Equal(new Vector3(-0.617f, -0.520f, 0.073f), game.camera.localPosition);
        Assert.Equal(90f, game.camera.localRotation.eulerAngles.y, 1);
        game.Command("key F5");
        Assert.Equal(new Vector3(0.000309845f, 0.05805838f, 0.1304695f), game.camera.localPosition);
    }

    [Fact]
    public void WalkingMovesAlongTheForwardAtAnEasedSpeed()
    {
        Game game = Play();
        // One frame at 27 turns the player 45 degrees, half the 90 that 54 gives above, so forward
        // has equal x and z and the two moved components must agree.
        game.Command("axis Mouse X 27");
        game.Command("run 1");
        game.Command("axis Mouse X 0");
        Vector3 start = game.player.position;
        game.Command("axis Vertical 1");
        game.Command("run 1");
        // key and axis commands leave the axis held; one frame of forward input already gives a
        // walking speed of 0.6.
        Assert.Equal(0.6f, game.animator.GetFloat("walkingSpeed"), 4);
        game.Command("run 30");
        Vector3 moved = game.player.position - start;
        Assert.True(moved.z > 0.5f);
        Assert.Equal(moved.z, moved.x, 3);
    }

    [Fact]
    public void MudHalvesTheSpeedAndLogsItsModifier()
    {
        Game game = Play();
        // In 300 frames the player walks from the step past z 8, where the floor ends and the mud
        // begins, so the speed is read on the mud.
        string log = Logged(false, game, "axis Vertical 1", "run 300");
        Assert.Equal(6f, game.animator.GetFloat("walkingSpeed"), 1);
        Assert.Contains("0.5", log);
    }

    [Fact]
    public void JumpLeavesTheGroundAndGravityBringsThePlayerBack()
    {
        Game game = Play();
        float ground = game.player.position.y;
        game.Command("key Jump");
        game.Command("run 10");
        Assert.True(game.player.position.y > ground + 1f);
        Assert.False(game.animator.GetBool("isOnGround"));
        game.Command("run 200");
        Assert.Equal(ground, game.player.position.y, 3);
        Assert.True(game.animator.GetBool("isOnGround"));
    }

    [Fact]
    public void EscapeFreesTheCursorAndReturnsToTheMenu()
    {
        Game game = Play();
        // Hidden first, so the check below shows Escape made the cursor visible rather than
        // finding it still visible from before.
        Cursor.visible = false;
        game.Command("key Escape");
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Assert.Single(Object.FindObjectsOfType<MainMenu>());
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.True(Cursor.visible);
    }

    [Fact]
    public void MouseButtonsRaiseAndLowerEachHandLayer()
    {
        Game game = Play();
        // Program declares the layers in this order, so right is 1 and left is 2.
        int right = game.animator.GetLayerIndex("Right Hand Layer"), left = game.animator.GetLayerIndex("Left Hand Layer");
        game.Command("key Mouse1");
        game.Command("run 100");
        Assert.True(game.animator.GetLayerWeight(right) > 0.6f);
        Assert.Equal(0f, game.animator.GetLayerWeight(left));
        // Each key command runs one frame of its own; the second Mouse1 lowers the right hand
        // before Mouse0 raises the left.
        game.Command("key Mouse1");
        game.Command("key Mouse0");
        game.Command("run 100");
        Assert.True(game.animator.GetLayerWeight(right) < 0.3f);
        Assert.True(game.animator.GetLayerWeight(left) > 0.6f);
    }

    [Fact]
    public void OverTheStepTheFeetStandAtTheirGroundAndTheHipsGoDown()
    {
        Game game = Play();
        Vector3 left = game.animator.GetIKPosition(AvatarIKGoal.LeftFoot), right = game.animator.GetIKPosition(AvatarIKGoal.RightFoot);
        // Only the right foot stands on the step, whose top is 0.1 above the floor, so the IK
        // goals differ by that height.
        Assert.Equal(0.1f, right.y - left.y, 2);
        Assert.True(game.animator.bodyPosition.y < game.animator.GetBoneTransform(HumanBodyBones.Hips).position.y - 0.15f);
    }

    [Fact]
    public void AControllerWhoseRadiusIsHalfItsHeightIsNeverGroundedAndSaysSo()
    {
        Game game = Play();
        // With radius 1 and height 2, the radius equals half the height, the case the movement
        // script reports as an error.
        game.player.GetComponent<CharacterController>().radius = 1f;
        string errors = Logged(true, game, "run 5");
        Assert.False(game.animator.GetBool("isOnGround"));
        Assert.Contains("Controller radius is bigger or equal to half of its height", errors);
    }

    [Fact]
    public void WithoutInputTheSpeedEasesBackTowardZero()
    {
        Game game = Play();
        game.Command("axis Vertical 1");
        game.Command("run 20");
        float walking = game.animator.GetFloat("walkingSpeed");
        game.Command("axis Vertical 0");
        game.Command("run 1");
        Assert.Equal(walking * 0.95f, game.animator.GetFloat("walkingSpeed"), 4);
    }

    [Fact]
    public void WithNoGroundTheFeetAndHipsKeepTheAnimatedPose()
    {
        Game game = Play();
        // This removes the floor, the mud and the step. With nothing to hit, the IK goals keep the
        // bone pose that Animator.Update copied into them.
        foreach (BoxCollider ground in Object.FindObjectsOfType<BoxCollider>())
        {
            Object.Destroy(ground.gameObject);
        }
        game.Command("run 1");
        Assert.Equal(game.animator.GetBoneTransform(HumanBodyBones.LeftFoot).position, game.animator.GetIKPosition(AvatarIKGoal.LeftFoot));
        Assert.Equal(game.animator.GetBoneTransform(HumanBodyBones.Hips).position, game.animator.bodyPosition);
    }

    // A block under the left toes only: the foot tilts toward it within maxAnkleRotation (30), and stays
    // flat when the block is a ledge, its hit line much longer than the foot.
    [Theory]
    [InlineData(0.15f, 330f)]
    [InlineData(0.4f, 0f)]
    public void TheFootTiltsWithTheGroundWithinItsLimits(float height, float pitch)
    {
        Game game = Play();
        GameObject block = new GameObject("Block") { layer = 8 };
        // The block spans z 0.1 to 0.5 at the left foot's x, under the toes at z 0.15 but not the
        // ankle at z 0; 330 is -30 in the 0 to 360 range.
        block.transform.localPosition = new Vector3(-0.15f, height / 2f, 0.3f);
        block.AddComponent<BoxCollider>().size = new Vector3(0.3f, height, 0.4f);
        game.Command("run 40");
        Assert.Equal(pitch, game.animator.GetIKRotation(AvatarIKGoal.LeftFoot).eulerAngles.x, 1);
    }
}
