/*
 * Plays a letter cutscene with a Spine animation passed in from outside. Show reparents the
 * animation under this panel, plays its clip once, starts the letter music and the delayed
 * subtitles, and tracks "0". When the clip completes, Hide stops the subtitles, restores the map
 * music and the black bar, destroys the panel and tracks "1". Start scales the anchored object to
 * the screen's aspect ratio.
 */
using System.Collections;
using Spine.Unity;
using UnityEngine;
using QuabeRex;

public class Letter : ContentUIBase<Letter>
{
    private float _minScale = 1f;
    [SerializeField] private float _maxScale = 1.2f;
    /// <summary>
    /// The two ratios are 16/9 and 4/3, which map to _minScale and _maxScale.
    /// </summary>
    private float _minRatio = 1.7777778f;
    private float _maxRatio = 1.3333334f;

    [SerializeField] SubtitlePlayer _subtitlePlayer;
    [SerializeField, Tooltip("Lang config key used to retrieve subtitle.")] string _subtitleKey;
    [SerializeField] Transform _spineAnchoredObj;
    [SerializeField] Transform _spineParent;
    [SerializeField] SkeletonAnimation _anim;
    [SerializeField] GameObject[] nodes = null;

    public void Show(SkeletonAnimation anim)
    {
        foreach (var n in nodes)
        {
            n.SetActive(true);
        }

        Destroy(FindObjectOfType<FullScreenFadeIn>().gameObject);
        _anim = anim;
        _anim.transform.SetParent(_spineParent);
        _anim.transform.localPosition = Vector3.zero;
        _anim.transform.localScale = Vector3.one;
        _anim.transform.localRotation = Quaternion.identity;
        _anim.gameObject.SetActive(true);
        // Clearing the tracks before setting a non-looping clip on track 0 makes the clip start
        // fresh.
        _anim.AnimationState.ClearTracks();
        _anim.AnimationState.SetAnimation(0, "animation", false);
        _anim.AnimationState.Complete += Compeleted;

        _subtitlePlayer.Subtitle = LangConfig.Current.GetLangByKey(_subtitleKey);
        SoundManager.Instance.PlayBGMusic("Letter", false);
        BlackBar.Current.Hide();
        SkipButton.Current.Show();

        Tracker.Instance.Track("letter", new string[] { "0" });

        StartCoroutine(PlaySubtitle());
    }

    IEnumerator PlaySubtitle()
    {
        // Subtitles begin 2.3 seconds after Show.
        yield return new WaitForSeconds(2.3f);
        _subtitlePlayer.Play();
    }

    void Compeleted(Spine.TrackEntry trackEntry)
    {
        Hide();
        DestroyObject(_anim.gameObject);
    }

    void Start()
    {
        RefreshRatio();
    }

    void RefreshRatio()
    {
        float ratio = Screen.width * 1.0f / Screen.height;
        // Mathf.Lerp clamps t to 0..1. At 16:9, t is 0 and the scale is 1. At 4:3, t is 1 and the
        // scale is 1.2. Screens wider than 16:9 stay at 1, and screens narrower than 4:3 stay at
        // 1.2.
        float scale = Mathf.Lerp(_minScale, _maxScale, (ratio - _minRatio) /
                                                       (_maxRatio - _minRatio));
        _spineAnchoredObj.localScale = new Vector3(scale, scale, 1f);
    }

    public override void Hide()
    {
        base.Hide();
        _subtitlePlayer.Stop();
        SoundManager.Instance.PlayMapBGM();
        BlackBar.Current.Show();
        // Destroying the panel here means each Letter is shown only once.
        Destroy(gameObject);
        Tracker.Instance.Track("letter", new string[] { "1" });
    }
}
