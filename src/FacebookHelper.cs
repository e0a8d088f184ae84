using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Facebook.Unity;
using QuabeRex;
using QuabeRex.Utils;
using UnityEngine;

/// <summary>
/// The game's side of Facebook, added and set up by GameManager. Signing in makes the Facebook id
/// the user's fbId (the id the game server keeps the cloud save under), reads the user's Facebook
/// friends for the game server, and reports the change through ModelPropKey.FacebookLoginLogout
/// (true or false). It also sends requests and invites, uploads shared pictures, and downloads head
/// pictures (reported through ModelPropKey.Picture with the Facebook id), which it keeps in memory
/// (at most picTempMaxCount) and on disk (at most localCachePicMaxCount), downloading at most
/// picMaxDownloadCount at once.
/// </summary>
public class FacebookHelper : Singleton<FacebookHelper>
{
    public enum CheckFaceBookType
    {
        No,
        Yes
    }

    private static readonly string[] ReadPermissions = { "public_profile", "user_friends" };
    private static readonly string[] PublishPermissions = { "publish_actions" };

    public bool active;
    public string appId;
    public string nameSpaceName;
    public string appUrlLink;
    public int localCachePicMaxCount;
    public int picTempMaxCount;
    public int picMaxDownloadCount;

    private string _currFacebookId = string.Empty;
    private HashSet<string> _fbIdList;
    private Dictionary<string, Sprite> _pictures = new Dictionary<string, Sprite>();
    private List<string> _pictureOrder = new List<string>();
    private List<string> _pictureQueue = new List<string>();
    private HashSet<string> _downloadingPictures = new HashSet<string>();

    /// <summary>
    /// True once a login has been taken in (the user's fbId set) while the SDK still holds it.
    /// </summary>
    public bool IsLoggedIn
    {
        get { return !string.IsNullOrEmpty(_currFacebookId) && FB.IsLoggedIn; }
    }

    public string CurrFacebookId
    {
        get { return _currFacebookId; }
    }

    /// <summary>
    /// The Facebook ids of the user's Facebook friends; null until they have been read after a login.
    /// </summary>
    public HashSet<string> fbIdList
    {
        get { return _fbIdList; }
    }

    /// <summary>
    /// Starts the SDK for the user just loaded; a user still signed in to Facebook is logged in again.
    /// </summary>
    public void InitUserInfo()
    {
        if (!active)
        {
            return;
        }
        if (FB.IsInitialized)
        {
            OnInitComplete();
        }
        else
        {
            FB.Init(appId, onInitComplete: OnInitComplete);
        }
    }

    private void OnInitComplete()
    {
        if (FB.IsLoggedIn)
        {
            OnLoggedIn();
        }
    }

    /// <summary>
    /// Asks for the read permissions (profile and friends), or with readPermission false for the
    /// permission to publish, which sharing a picture needs.
    /// </summary>
    public void LogIn(SocialTrackSource source, bool readPermission)
    {
        if (!active)
        {
            ModelBinder.OnPropChanged(ModelPropKey.FacebookLoginLogout.ToString(), false);
            return;
        }
        Tracker.Instance.StartFbLogin(source, FBLoginTrackAction.BeginLogin);
        if (FB.IsInitialized)
        {
            LogInWithPermissions(readPermission);
        }
        else
        {
            FB.Init(appId, onInitComplete: () => LogInWithPermissions(readPermission));
        }
    }

    private void LogInWithPermissions(bool readPermission)
    {
        if (readPermission)
        {
            FB.LogInWithReadPermissions(ReadPermissions, OnLogInResult);
        }
        else
        {
            FB.LogInWithPublishPermissions(PublishPermissions, OnLogInResult);
        }
    }

    private void OnLogInResult(ILoginResult result)
    {
        if (FB.IsLoggedIn)
        {
            OnLoggedIn();
        }
        else
        {
            ModelBinder.OnPropChanged(ModelPropKey.FacebookLoginLogout.ToString(), false);
        }
    }

    /// <summary>
    /// A user signed in with another id first queues its data for the server under its old id.
    /// </summary>
    private void OnLoggedIn()
    {
        UserModel user = GameManager.Instance.User;
        _currFacebookId = AccessToken.CurrentAccessToken.UserId;
        if (user.fbId != _currFacebookId)
        {
            GameServerHelper.Instance.AddOfflineSyncUser(user);
            user.fbId = _currFacebookId;
            user.ChangeUID();
        }
        user.LoginPlatform = PlatformType.Facebook;
        ModelBinder.OnPropChanged(ModelPropKey.FacebookLoginLogout.ToString(), true);
        FB.API("me?fields=id,name", HttpMethod.GET, OnUserInfoResult);
        FB.API("me/friends?fields=id", HttpMethod.GET, OnFriendsResult);
        CheckDownloadPicture();
    }

    private void OnUserInfoResult(IGraphResult result)
    {
        MTJSONObject json = ReadResult(result);
        if (json == null || !IsLoggedIn)
        {
            return;
        }
        UserModel user = GameManager.Instance.User;
        user.FbName = json.GetString("name", string.Empty);
        MTJSONObject info = MTJSONObject.CreateDict();
        info.Add("devId", user.devId);
        info.Add("fbId", user.fbId);
        info.Add("fbName", user.FbName);
        GameServerHelper.Instance.UploadCurrFacebookInfo(info.ToString());
    }

    private void OnFriendsResult(IGraphResult result)
    {
        MTJSONObject json = ReadResult(result);
        if (json == null || !IsLoggedIn)
        {
            return;
        }
        HashSet<string> ids = new HashSet<string>();
        MTJSONObject friends = json.Get("data");
        if (friends != null && friends.list != null)
        {
            foreach (MTJSONObject friend in friends.list)
            {
                ids.Add(friend.GetString("id", string.Empty));
            }
        }
        _fbIdList = ids;
        GameManager.Instance.User.UpdateFriendsFbTag();
        GameServerHelper.Instance.SyncFbFriends(ids);
    }

    /// <summary>
    /// The user goes back to its device id; its data is first queued for the server under the
    /// Facebook id.
    /// </summary>
    public void LogOut(FBLogoutSource source)
    {
        FB.LogOut();
        _currFacebookId = string.Empty;
        _fbIdList = null;
        UserModel user = GameManager.Instance.User;
        GameServerHelper.Instance.AddOfflineSyncUser(user);
        user.fbId = string.Empty;
        user.LoginPlatform = PlatformType.None;
        user.ChangeUID();
        ModelBinder.OnPropChanged(ModelPropKey.FacebookLoginLogout.ToString(), false);
    }

    public CheckFaceBookType IsFaceBookFriend(string fbId)
    {
        if (_fbIdList != null && !string.IsNullOrEmpty(fbId) && _fbIdList.Contains(fbId))
        {
            return CheckFaceBookType.Yes;
        }
        return CheckFaceBookType.No;
    }

    /// <summary>
    /// Opens Facebook's invite for the game's app link.
    /// </summary>
    public void InviteFriends(SocialTrackSource source)
    {
        if (IsLoggedIn)
        {
            FB.Mobile.AppInvite(new Uri(appUrlLink));
        }
    }

    /// <summary>
    /// Invites Facebook friends who don't play yet with an app request; callBack gets whether it was sent.
    /// </summary>
    public void InviteByRequest(Action<bool> callBack)
    {
        LangConfig lang = LangConfig.Current;
        FB.AppRequest(lang.GetLangByKey("FB.invite.Description"), null, new List<object> { "app_non_users" }, null, null,
            string.Empty, lang.GetLangByKey("FB.invite.Title"), result => callBack(Succeeded(result)));
    }

    /// <summary>
    /// Sends an app request carrying selector (e.g. "SendEnergy-None") to those of the friends (user
    /// ids) who are on Facebook; callBack gets whether it was sent, true when none of them is.
    /// </summary>
    public void RequestFriends(List<string> uids, string selector, Action<bool> callBack)
    {
        UserModel user = GameManager.Instance.User;
        List<string> to = new List<string>();
        foreach (string uid in uids)
        {
            FriendModel friend = user.GetFriendModel(uid);
            if (friend != null && !string.IsNullOrEmpty(friend.FbId))
            {
                to.Add(friend.FbId);
            }
        }
        if (to.Count == 0)
        {
            callBack(true);
            return;
        }
        LangConfig lang = LangConfig.Current;
        FB.AppRequest(lang.GetLangByKey("FB.request." + selector), to, null, null, null, selector,
            lang.GetLangByKey("FB.request.Title"), result => callBack(Succeeded(result)));
    }

    /// <summary>
    /// Posts the picture to the user's Facebook photos with title as its message; callBack gets the
    /// photo's address, or null when it failed.
    /// </summary>
    public void UpLoadImage(byte[] image, SocialTrackSource source, string title, Action<string> callBack)
    {
        if (!IsLoggedIn)
        {
            callBack(null);
            return;
        }
        WWWForm form = new WWWForm();
        form.AddBinaryData("image", image);
        form.AddField("message", title);
        FB.API("me/photos", HttpMethod.POST, result =>
        {
            MTJSONObject json = ReadResult(result);
            string id = json == null ? string.Empty : json.GetString("id", string.Empty);
            callBack(string.IsNullOrEmpty(id) ? null : "https://www.facebook.com/photo.php?fbid=" + id);
        }, form);
    }

    public void TrackPay(float price, string currency)
    {
        if (FB.IsInitialized)
        {
            FB.LogPurchase(price, currency);
        }
    }

    public void TrackPassLevel(int level)
    {
        if (FB.IsInitialized)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters[AppEventParameterName.Level] = level.ToString();
            FB.LogAppEvent(AppEventName.AchievedLevel, null, parameters);
        }
    }

    public Sprite GetUserFacebookHeadImg()
    {
        return GetPictureById(_currFacebookId);
    }

    /// <summary>
    /// The picture from memory or disk; one that isn't there is downloaded (when signed in), and null
    /// is returned until it arrives.
    /// </summary>
    public Sprite GetPictureById(string id)
    {
        if (string.IsNullOrEmpty(id))
        {
            return null;
        }
        Sprite sprite;
        if (_pictures.TryGetValue(id, out sprite))
        {
            return sprite;
        }
        byte[] bytes = FileUtil.SafeReadAllBytes(PicturePath(id));
        if (bytes != null)
        {
            Texture2D texture = new Texture2D(2, 2);
            if (texture.LoadImage(bytes))
            {
                sprite = CreateSprite(texture);
                KeepPicture(id, sprite);
                return sprite;
            }
        }
        DownloadPicture(id);
        return null;
    }

    /// <summary>
    /// Downloads the pictures of the user and its friends that are missing.
    /// </summary>
    public void CheckDownloadPicture()
    {
        if (!IsLoggedIn)
        {
            return;
        }
        GetPictureById(_currFacebookId);
        foreach (FriendModel friend in GameManager.Instance.User.sortedFriend)
        {
            GetPictureById(friend.FbId);
        }
    }

    private void DownloadPicture(string id)
    {
        if (!IsLoggedIn || _pictureQueue.Contains(id) || _downloadingPictures.Contains(id))
        {
            return;
        }
        _pictureQueue.Add(id);
        StartPictureDownloads();
    }

    private void StartPictureDownloads()
    {
        while (_pictureQueue.Count > 0 && _downloadingPictures.Count < picMaxDownloadCount)
        {
            string id = _pictureQueue[0];
            _pictureQueue.RemoveAt(0);
            _downloadingPictures.Add(id);
            FB.API(id + "/picture?type=square", HttpMethod.GET, result => OnPictureResult(id, result));
        }
    }

    private void OnPictureResult(string id, IGraphResult result)
    {
        _downloadingPictures.Remove(id);
        if (Succeeded(result) && result.Texture != null)
        {
            SavePicture(id, result.Texture.EncodeToPNG());
            KeepPicture(id, CreateSprite(result.Texture));
            ModelBinder.OnPropChanged(ModelPropKey.Picture.ToString(), id);
        }
        StartPictureDownloads();
    }

    private void KeepPicture(string id, Sprite sprite)
    {
        _pictures[id] = sprite;
        _pictureOrder.Remove(id);
        _pictureOrder.Add(id);
        while (_pictureOrder.Count > picTempMaxCount)
        {
            _pictures.Remove(_pictureOrder[0]);
            _pictureOrder.RemoveAt(0);
        }
    }

    private void SavePicture(string id, byte[] bytes)
    {
        if (bytes == null || bytes.Length == 0)
        {
            return;
        }
        string path = PicturePath(id);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        FileUtil.SafeWriteAllBytes(path, bytes);
        FileInfo[] files = new DirectoryInfo(Path.GetDirectoryName(path)).GetFiles("*.png");
        foreach (FileInfo file in files.OrderByDescending(f => f.LastWriteTimeUtc).Skip(localCachePicMaxCount))
        {
            file.Delete();
        }
    }

    private static string PicturePath(string id)
    {
        return Application.persistentDataPath + "/FacebookPictures/" + id + ".png";
    }

    private static Sprite CreateSprite(Texture2D texture)
    {
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }

    private static bool Succeeded(IResult result)
    {
        return string.IsNullOrEmpty(result.Error) && !result.Cancelled;
    }

    private static MTJSONObject ReadResult(IResult result)
    {
        if (!Succeeded(result))
        {
            MTDebug.LogError("FacebookHelper: " + result.Error);
            return null;
        }
        return MTJSON.Deserialize(result.RawResult, true);
    }
}
