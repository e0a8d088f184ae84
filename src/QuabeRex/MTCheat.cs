using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using QuabeRex.Utils;
using MTXxtea;

namespace QuabeRex
{
    /// <summary>
    /// Cheat authorisation of this user (UserId) for appId, as the cheat server at baseUrl grants
    /// it. The last grant is kept in a local data file for that user, encrypted as the save data
    /// is. TryLocalGetAuth takes the local grant (none: not authorised), then asks the server; an
    /// answer that differs is saved and told to the listeners. An unreachable server changes
    /// nothing.
    /// </summary>
    public class MTCheat : MonoBehaviour
    {
        private const string LocalDataKey = "YOUR_CHEAT_DATA_KEY";

        public static MTCheat Instance { get; private set; }

        public string baseUrl;
        public string appId;

        private bool _authorized = false;
        private List<MTCheatListener> _listeners = new List<MTCheatListener>();

        public string UserId { get; set; }

        public bool Authorized
        {
            get { return _authorized; }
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
            SetAuthorized(ReadLocalAuth());
            StartCoroutine(RequestAuth());
        }

        public void DeleteLocalDataFile()
        {
            if (File.Exists(LocalDataFile))
            {
                File.Delete(LocalDataFile);
            }
        }

        private bool ReadLocalAuth()
        {
            byte[] data = FileUtil.SafeReadAllBytes(LocalDataFile);
            if (data == null)
            {
                return false;
            }
            MTJSONObject json = MTJSON.Deserialize(MTXXTea.DecryptToString(data, LocalDataKey), true);
            return json != null && json.GetString("userId", null) == UserId && json.GetBool("authorized");
        }

        private IEnumerator RequestAuth()
        {
            WWW www = new WWW(baseUrl + "?appId=" + Uri.EscapeDataString(appId ?? string.Empty)
                              + "&userId=" + Uri.EscapeDataString(UserId ?? string.Empty));
            yield return www;
            MTJSONObject json = null;
            if (string.IsNullOrEmpty(www.error))
            {
                json = MTJSON.Deserialize(www.text, true);
            }
            www.Dispose();
            if (json == null)
            {
                yield break;
            }
            bool authorized = json.GetBool("authorized");
            if (authorized)
            {
                MTJSONObject local = MTJSONObject.CreateDict();
                local.Add("userId", UserId);
                local.Add("authorized", true);
                FileUtil.SafeWriteAllBytes(LocalDataFile, MTXXTea.Encrypt(local.ToString(), LocalDataKey));
            }
            else
            {
                DeleteLocalDataFile();
            }
            SetAuthorized(authorized);
        }

        private void SetAuthorized(bool authorized)
        {
            bool before = _authorized;
            _authorized = authorized;
            if (before != authorized)
            {
                MTCheatListener[] listeners = _listeners.ToArray();
                for (int i = 0; i < listeners.Length; ++i)
                {
                    listeners[i].OnAuthorChanged(before, authorized);
                }
            }
        }
    }
}
