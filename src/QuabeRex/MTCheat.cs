using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace QuabeRex
{
    /// <summary>
    /// Cheat authorisation of this user (UserId) for appId. Only the cheat server at baseUrl can
    /// grant it, and no grant can be had or checked in this build, so Authorized stays false and
    /// the listeners hear of no change.
    /// </summary>
    public class MTCheat : MonoBehaviour
    {
        public static MTCheat Instance { get; private set; }

        public string baseUrl;
        public string appId;

        private List<MTCheatListener> _listeners = new List<MTCheatListener>();

        public string UserId { get; set; }

        public bool Authorized
        {
            get { return false; }
        }

        private string LocalDataFile
        {
            get { return Application.persistentDataPath + "/cheat.db"; }
        }

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        public void AddListener(MTCheatListener listener)
        {
            if (!_listeners.Contains(listener))
            {
                _listeners.Add(listener);
            }
        }

        public void TryLocalGetAuth()
        {
            Debug.Log("[MTCheat] no cheat authorisation for user " + UserId + " of app " + appId);
        }

        public void DeleteLocalDataFile()
        {
            if (File.Exists(LocalDataFile))
            {
                File.Delete(LocalDataFile);
            }
        }
    }
}
