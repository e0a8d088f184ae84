// Stand-in for Unity's Application: data folders, platform facts of an online English-language Android player, and Quit.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static bool isPlaying
        {
            get { return true; }
        }

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "game");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(AssetsPath, "StreamingAssets"); }
        }

        internal static string AssetsPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_ASSETS_PATH");
                return string.IsNullOrEmpty(path) ? Path.Combine(AppContext.BaseDirectory, "Assets") : path;
            }
        }

        /// <summary>
        /// Fixed, like identifier, systemLanguage and internetReachability below; Unity reports the
        /// actual device's values.
        /// </summary>
        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.Android; }
        }

        public static string identifier
        {
            get { return "com.example.game"; }
        }

        public static SystemLanguage systemLanguage
        {
            get { return SystemLanguage.English; }
        }

        public static NetworkReachability internetReachability
        {
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        public static void OpenURL(string url)
        {
            // Only logs; Unity opens the URL.
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void Quit()
        {
            // Nothing ends here: Quit only raises QuitRequested for the host, while Unity's Quit
            // closes the player.
            if (EngineLoop.QuitRequested)
                return;
            EngineLoop.QuitRequested = true;
            EngineLoop.SendToAll("OnApplicationQuit");
            PlayerPrefs.Save();
        }
    }
}
