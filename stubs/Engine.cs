// Stands in for the Unity engine: input, cursor, time, console, application and scene loading. The engine's
// part in example/ sets the input state before each frame and releases the pressed keys after it.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("example")]

namespace UnityEngine
{
    public enum KeyCode { Escape, F5 }

    public enum CursorLockMode { None, Locked }

    public static class Input
    {
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        // Keys and buttons pressed this frame, by name: "Escape", "Jump", "Mouse0".
        internal static readonly HashSet<string> pressed = new HashSet<string>();

        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0f;
        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key.ToString());
        public static bool GetButtonDown(string buttonName) => pressed.Contains(buttonName);
        public static bool GetMouseButtonDown(int button) => pressed.Contains("Mouse" + button);
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);

        // There is no renderer to draw on.
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public static class Application
    {
        public static event Action quitting;

        public static void Quit() => quitting?.Invoke();
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        static int active;

        public static Scene GetActiveScene() => new Scene { buildIndex = active };
        public static void LoadScene(int sceneBuildIndex) => active = sceneBuildIndex;
    }
}
