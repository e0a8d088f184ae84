/*
 * A global toast that shows a message and hides itself after a delay. It registers itself in
 * UIManager's cache on Awake, and Current looks it up there. ShowPrompt cancels any pending hide
 * before showing new text, so a newer prompt gets its full time.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;
using QuabeRex.Utils;

/// <summary>
/// Caching as a global Info holder is what lets Current find this instance from anywhere.
/// </summary>
public class PromptInfo : MonoBehaviour, UICacheInfo
{
    #region UICacheInfo
    UIHolderType UICacheInfo.HolderType()
    {
        return UIHolderType.Info;
    }
    bool UICacheInfo.GlobalCache()
    {
        return true;
    }
    GameObject UICacheInfo.CacheGameObject()
    {
        return gameObject;
    }
    #endregion

    public Text proText;
    public UIElementEffect effect;

    bool _prompting;
    public static PromptInfo Current
    {
        get
        {
            return UIManager.Instance.GetCacheGameObject<PromptInfo>();
        }
    }

    void Awake()
    {
        // If the cache rejects this instance, Awake returns before hiding it and leaves the object
        // as it is.
        if (!UIManager.Instance.AddCacheGameObject<PromptInfo>(this))
        {
            return;
        }
        SetPrompting(false);
    }

    void SetPrompting(bool pro)
    {
        _prompting = pro;
        gameObject.SetActive(_prompting);
    }

    public void ShowPrompt(string notice,float time=1.5f)
    {
        if (_prompting)
        {
            // CancelInvoke removes every pending Invoke on this component, including the earlier
            // PromptFinished.
            CancelInvoke();
        }
        SetPrompting(true);
        proText.text = notice;
        effect.ShowAnim();

        // A time of zero or less leaves the prompt visible until PromptFinished is called.
        if(time>0)
            Invoke("PromptFinished", time);
    }

    public void PromptFinished()
    {
        SetPrompting(false);
    }
}
