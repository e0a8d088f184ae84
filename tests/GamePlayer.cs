using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as stubs/Player does. Each start runs in a load context of its own, so the game's
// static state begins fresh, as in a new process.
public static class GamePlayer {
    // The BinaryFormatter package goes with the game: its process-wide type-name cache would otherwise
    // hand a start the types of an earlier start's context, and a saved list would read back as empty.
    private static readonly string[] GameAssemblies = { "UnityEngine", "Plugins", "Assembly-CSharp", "Player", "Tests", "System.Runtime.Serialization.Formatters" };

    private class GameContext : AssemblyLoadContext {
        public GameContext() : base("game", true) {
        }

        protected override Assembly Load(AssemblyName name) {
            if (Array.IndexOf(GameAssemblies, name.Name) < 0) {
                return null;
            }
            return LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll"));
        }
    }

    // Runs a static scenario method of the tests in a fresh start of the game.
    public static void Run(Action scenario, string dataPath = null) {
        Run(scenario.Method, null, dataPath);
    }

    // The same, with a value of a system type (the game's types differ from start to start) for the scenario.
    public static void Run<T>(Action<T> scenario, T value, string dataPath = null) {
        Run(scenario.Method, new object[] { value }, dataPath);
    }

    private static void Run(MethodInfo scenario, object[] values, string dataPath) {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath ?? NewDataPath());
        GameContext context = new GameContext();
        try {
            Module tests = context.LoadFromAssemblyName(new AssemblyName("Tests")).ManifestModule;
            using (context.EnterContextualReflection()) {
                tests.ResolveMethod(scenario.MetadataToken).Invoke(null, values);
            }
        } catch (TargetInvocationException e) {
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        } finally {
            context.Unload();
        }
    }

    public static string NewDataPath() {
        string dataPath = Path.Combine(Path.GetTempPath(), "unity-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dataPath);
        return dataPath;
    }

    // Inside a scenario: loads build index 0, as the Player does.
    public static void Start() {
        GameScenes.Declare();
        SceneManager.LoadScene(0);
    }

    // Starts the game and waits until it is launched and the map shows over the saved user.
    public static void Launch() {
        Start();
        string userDb = Path.Combine(Application.persistentDataPath, "user.db");
        Assert.True(RunUntil(() => GameManager.Instance != null && GameManager.Instance.isLaunched && GameManager.Instance.IsActiveMapScene()
            && SceneManager.GetSceneByName("MapScene").isLoaded && !SceneManager.GetSceneByName("LauncherScene").isLoaded && File.Exists(userDb)));
    }

    public static void RunFrames(int count) {
        for (int i = 0; i < count; i++) {
            EngineLoop.RunFrame();
        }
    }

    // Runs frames, letting real time pass for the requests in flight, until the condition holds.
    // Paced frames keep the Player's 30 a second, for waits the game measures on its own clock.
    public static bool RunUntil(Func<bool> condition, int seconds = 30, bool paced = false) {
        Stopwatch clock = Stopwatch.StartNew();
        while (!condition()) {
            if (clock.Elapsed.TotalSeconds > seconds) {
                return false;
            }
            EngineLoop.RunFrame();
            Thread.Sleep(paced ? 1000 / 30 : 1);
        }
        return true;
    }

    // Waits for an object of the type to be there.
    public static T Await<T>() where T : UnityEngine.Object {
        T found = null;
        Assert.True(RunUntil(() => (found = UnityEngine.Object.FindObjectOfType<T>()) != null));
        return found;
    }

    // Waits for the popup to be up.
    public static T Shown<T>() where T : PopupPanel {
        T box = null;
        Assert.True(RunUntil(() => (box = UnityEngine.Object.FindObjectOfType<T>()) != null && box.gameObject.activeSelf && !box.IsShowOrHide()));
        return box;
    }

    // The event system's tap on the object at the path under the holder.
    public static void Tap(Component holder, string path) {
        Tap(holder.gameObject, path);
    }

    public static void Tap(GameObject holder, string path) {
        EventSystem.Tap(holder.transform.Find(path).gameObject);
    }

    // A field, public or private, of the game's object.
    public static object GetField(object target, string name) {
        return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
    }

    public static void SetField(object target, string name, object value) {
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }
}
