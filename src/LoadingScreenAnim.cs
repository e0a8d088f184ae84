using UnityEngine;
using Spine;
using Spine.Unity;

/// <summary>
/// The loading screen's animated wallpaper (the "LoadingAnim" prefab that LoadingTips drives):
/// the background skeleton plays its show or hide animation and reports the end of each through
/// the callbacks; MidPic are the pictures shown over it. Skin 0 is the default wallpaper, the
/// others are the ones LoadingTips picks from.
/// </summary>
public class LoadingScreenAnim : MonoBehaviour
{
    public SkeletonGraphic background;
    public SkeletonGraphic[] MidPic;
    public string[] skins = { "default" };
    public string showAnimName = "in";
    public string hideAnimName = "out";

    private Spine.AnimationState.TrackEntryDelegate _showFinish;
    private Spine.AnimationState.TrackEntryDelegate _hideFinish;

    void Awake()
    {
        background.AnimationState.Complete += OnAnimComplete;
    }

    void OnDestroy()
    {
        if (background != null)
        {
            background.AnimationState.Complete -= OnAnimComplete;
        }
    }

    public void SetCallback(Spine.AnimationState.TrackEntryDelegate showFinish, Spine.AnimationState.TrackEntryDelegate hideFinish)
    {
        _showFinish = showFinish;
        _hideFinish = hideFinish;
    }

    public int GetSkinCount()
    {
        return skins.Length;
    }

    /// <summary>
    /// An index outside the skins (LoadingTips passes -1 when no skin was picked) shows skin 0.
    /// </summary>
    public void SetSkin(int index)
    {
        if (index < 0 || index >= skins.Length)
        {
            index = 0;
        }
        background.Skeleton.SetSkin(skins[index]);
        background.Skeleton.SetToSetupPose();
    }

    public void Play(bool show)
    {
        background.AnimationState.SetAnimation(0, show ? showAnimName : hideAnimName, false);
    }

    void OnAnimComplete(TrackEntry entry)
    {
        Spine.AnimationState.TrackEntryDelegate callback = null;
        if (entry.Animation.Name == showAnimName)
        {
            callback = _showFinish;
        }
        else if (entry.Animation.Name == hideAnimName)
        {
            callback = _hideFinish;
        }
        if (callback != null)
        {
            callback(entry);
        }
    }
}
