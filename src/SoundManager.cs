/*
 * Serves sound effects and background music through one lazily created manager that persists
 * across scenes. Every effect call builds a clip name and reaches PlaySound, which checks the
 * sound switch and then loads and caches the clip through LoadClip. Music calls go through
 * PlayBGMusic, which records the name, loop flag and stopped state. The music switch, StopBGMusic
 * and ResumeBGMusic change only _musicStopped. Binding to the user settings and to scene loads
 * happens in Awake and is undone in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using QuabeRex;

/// <summary>
/// Plays the game's background music and sound effects. Clips load from Resources: effects from
/// "Sounds/" + name, music from "Sounds/Music/" + name; each named effect method plays the clip of
/// its own name (a parameter, where there is one, is appended). The engine here has no audio
/// output, so the manager keeps which music it plays and whether it runs. The sound and music
/// switches follow the user's settings as UserModel reports them through ModelBinder; with sound
/// off effects are skipped, with music off the music stays stopped. A loaded Level or Map scene
/// starts its music.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public enum CandelabraSoundType
    {
        Fire,
        LitFirstOrSecondCandle,
        LitThirdCandle
    }

    private const string SoundPath = "Sounds/";
    private const string MusicPath = "Sounds/Music/";
    private const string MapMusic = "Map";
    private const string LevelMusic = "Level";

    private static SoundManager _instance;

    /// <summary>
    /// Caches clips by full resource path. A missing clip is stored as null, and such an entry is
    /// looked up again on the next request.
    /// </summary>
    private readonly Dictionary<string, AudioClip> _clips = new Dictionary<string, AudioClip>();
    private bool _soundEnabled = true;
    private bool _musicEnabled = true;
    private string _musicName;
    /// <summary>
    /// Together with _musicName, this lets PlayBGMusic recognise a request for the music already in
    /// place.
    /// </summary>
    private bool _musicLoop;
    /// <summary>
    /// True when music should be silent, either through StopBGMusic or because the music switch is
    /// off.
    /// </summary>
    private bool _musicStopped;

    public static SoundManager Instance
    {
        get
        {
            // The first access creates the manager, so effect and music calls work without any
            // set-up call.
            if (_instance == null)
            {
                InitInstance();
            }
            return _instance;
        }
    }

    public static void InitInstance()
    {
        if (_instance != null)
        {
            return;
        }
        GameObject go = new GameObject("SoundManager");
        // Keeps the manager and its bindings alive across scene loads, so only one instance
        // exists.
        DontDestroyOnLoad(go);
        // AddComponent runs Awake at once, so the bindings are in place before _instance is set.
        _instance = go.AddComponent<SoundManager>();
    }

    private void Awake()
    {
        ModelBinder.BindProp(ModelPropKey.UserSound.ToString(), OnSoundSwitched);
        ModelBinder.BindProp(ModelPropKey.UserMusic.ToString(), OnMusicSwitched);
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnDestroy()
    {
        ModelBinder.UnbindProp(ModelPropKey.UserSound.ToString(), OnSoundSwitched);
        ModelBinder.UnbindProp(ModelPropKey.UserMusic.ToString(), OnMusicSwitched);
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    private void OnSoundSwitched(object enabled)
    {
        _soundEnabled = (bool)enabled;
    }

    private void OnMusicSwitched(object enabled)
    {
        _musicEnabled = (bool)enabled;
        // Turning music on clears the stopped state, even if StopBGMusic was called earlier.
        // Turning it off stops the music.
        _musicStopped = !_musicEnabled;
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        SceneType type;
        // Only scenes whose name matches a SceneType member reach OnSceneSwitched. Other scenes
        // leave the music unchanged.
        if (Enum.TryParse(scene.name, out type))
        {
            OnSceneSwitched(type);
        }
    }

    public void OnSceneSwitched(SceneType type)
    {
        if (type == SceneType.LevelScene)
        {
            PlayBGMusic(LevelMusic, true);
        }
        else if (type == SceneType.MapScene)
        {
            PlayMapBGM();
        }
    }

    #region Music

    /// <summary>
    /// Asking for the music that is already running leaves it running.
    /// </summary>
    public void PlayBGMusic(string name, bool loop)
    {
        // For example, loading the Map scene twice calls PlayBGMusic("Map", true) twice, and the
        // second call returns here. If the music is stopped, the same request goes on, reloads the
        // clip from the cache, and recomputes the stopped state.
        if (name == _musicName && loop == _musicLoop && !_musicStopped)
        {
            return;
        }
        _musicName = name;
        LoadClip(MusicPath + name);
        _musicLoop = loop;
        // A new track starts stopped whenever the music switch is off.
        _musicStopped = !_musicEnabled;
    }

    public void StopBGMusic()
    {
        _musicStopped = true;
    }

    public void ResumeBGMusic()
    {
        // Resuming has no effect while the music switch is off.
        _musicStopped = !_musicEnabled;
    }

    public void PlayMapBGM()
    {
        PlayBGMusic(MapMusic, true);
    }

    public void PlaySocialBGM()
    {
        PlayBGMusic("Social", true);
    }

    public void PlayLevelContinue()
    {
        PlayBGMusic(LevelMusic, true);
    }

    public void PlayJammingTimeBGM()
    {
        PlayBGMusic("JammingTime", true);
    }

    public void PlayAdd5MovesBGM()
    {
        PlayBGMusic("Add5Moves", true);
    }

    public void PlayLevelWinBGM()
    {
        // The win and fail tracks pass loop false, so asking again for the same non-looping track
        // still returns early.
        PlayBGMusic("LevelWin", false);
    }

    public void PlayLevelFailBGM()
    {
        PlayBGMusic("LevelFail", false);
    }

    #endregion

    #region Sound effects

    public void PlaySound(string name, float delay)
    {
        if (delay > 0f)
        {
            // The delayed sound checks the sound switch when the delay ends, not when it was asked
            // for. The coroutine runs on this manager's GameObject.
            StartCoroutine(PlaySoundLater(name, delay));
        }
        else
        {
            PlaySound(name);
        }
    }

    public void PlayAnimStateSoundEffect(string name)
    {
        PlaySound(name);
    }

    public void PlayCandelabraSound(CandelabraSoundType type)
    {
        // The enum name is appended, so Fire loads "Sounds/CandelabraFire".
        PlaySound("Candelabra" + type);
    }

    public void PlayTapOnElementSound(ElementType type)
    {
        PlaySound("Tap" + type);
    }

    public void RainbowBombBoomStep(string step)
    {
        PlaySound("RainbowBomb" + step);
    }

    public void Combo(string comboName)
    {
        PlaySound("Combo_" + comboName);
    }

    public void WindowOpen(int index)
    {
        PlaySound("WindowOpen" + index);
    }

    public void WindowClose(int index)
    {
        PlaySound("WindowClose" + index);
    }

    public void ElimElement()
    {
        PlaySound("ElimElement");
    }

    /// <summary>
    /// The clip for a match of count pieces.
    /// </summary>
    public void ElimElement(int count)
    {
        // For example, ElimElement(4) loads "Sounds/ElimElement4". Each count needs its own clip.
        PlaySound("ElimElement" + count);
    }

    public void ElimMiceBox()
    {
        PlaySound("ElimMiceBox");
    }

    public void ElimMiceBox(int hp)
    {
        PlaySound("ElimMiceBox" + hp);
    }

    public void ElimAntiqueBox(int hp)
    {
        PlaySound("ElimAntiqueBox" + hp);
    }

    public void StoneElim(int hp)
    {
        PlaySound("StoneElim" + hp);
    }

    public void AddFiveStep() { PlaySound("AddFiveStep"); }
    public void BreakHoneyJar() { PlaySound("BreakHoneyJar"); }
    public void BreakPretzel() { PlaySound("BreakPretzel"); }
    public void ButtonOff() { PlaySound("ButtonOff"); }
    public void ButtonOn() { PlaySound("ButtonOn"); }
    public void CollectBubble() { PlaySound("CollectBubble"); }
    public void CollectToy() { PlaySound("CollectToy"); }
    public void CreateColorBomb() { PlaySound("CreateColorBomb"); }
    public void CreateCrossBomb() { PlaySound("CreateCrossBomb"); }
    public void CreateQuadBomb() { PlaySound("CreateQuadBomb"); }
    public void CreateSquareBomb() { PlaySound("CreateSquareBomb"); }
    public void CreateStripedBomb() { PlaySound("CreateStripedBomb"); }
    public void DyeRugTakeEffect() { PlaySound("DyeRugTakeEffect"); }
    public void ElimAddStep() { PlaySound("ElimAddStep"); }
    public void ElimBook() { PlaySound("ElimBook"); }
    public void ElimButton() { PlaySound("ElimButton"); }
    public void ElimCotton() { PlaySound("ElimCotton"); }
    public void ElimJelly() { PlaySound("ElimJelly"); }
    public void ElimMonster() { PlaySound("ElimMonster"); }
    public void ElimTeaCup() { PlaySound("ElimTeaCup"); }
    public void GainCoins() { PlaySound("GainCoins"); }
    public void GainLife() { PlaySound("GainLife"); }
    public void GainStar() { PlaySound("GainStar"); }
    public void Hammering() { PlaySound("Hammering"); }
    public void JamJarEruption() { PlaySound("JamJarEruption"); }
    public void JamJarGrowUp() { PlaySound("JamJarGrowUp"); }
    public void MapLevelButtonOn() { PlaySound("MapLevelButtonOn"); }
    public void MonsterDizzy() { PlaySound("MonsterDizzy"); }
    public void MonsterRevive() { PlaySound("MonsterRevive"); }
    public void MoveHit() { PlaySound("MoveHit"); }
    public void OpenDailyChest() { PlaySound("OpenDailyChest"); }
    public void OpenGiftBox() { PlaySound("OpenGiftBox"); }
    public void PlayPurchaseCoins() { PlaySound("PurchaseCoins"); }
    public void PopcornBucketEruption() { PlaySound("PopcornBucketEruption"); }
    public void PopcornBucketGrowUp() { PlaySound("PopcornBucketGrowUp"); }
    public void PopupWindowDown() { PlaySound("PopupWindowDown"); }
    public void PopupWindowUp() { PlaySound("PopupWindowUp"); }
    public void PropButtonSelect() { PlaySound("PropButtonSelect"); }
    public void SpendCoins() { PlaySound("SpendCoins"); }
    public void SprawJam() { PlaySound("SprawJam"); }
    public void SwapAction() { PlaySound("SwapAction"); }
    public void SwapFail() { PlaySound("SwapFail"); }
    public void TargetCompleted() { PlaySound("TargetCompleted"); }
    public void WallPaperTransition() { PlaySound("WallPaperTransition"); }
    public void YouDidIt() { PlaySound("YouDidIt"); }

    #endregion

    private IEnumerator PlaySoundLater(string name, float delay)
    {
        yield return new WaitForSeconds(delay);
        PlaySound(name);
    }

    private void PlaySound(string name)
    {
        // With sound off, nothing is loaded. An empty or null name is skipped as well.
        if (!_soundEnabled || string.IsNullOrEmpty(name))
        {
            return;
        }
        LoadClip(SoundPath + name);
    }

    private AudioClip LoadClip(string path)
    {
        AudioClip clip;
        // A cached non-null clip is returned directly. A missing entry or a cached null triggers a
        // load from Resources.
        if (!_clips.TryGetValue(path, out clip) || clip == null)
        {
            clip = Resources.Load<AudioClip>(path);
            if (clip == null)
            {
                // A clip that is never found is logged again on each request, because its null
                // cache entry does not stop the retry.
                MTDebug.LogError("SoundManager: no clip " + path);
            }
            _clips[path] = clip;
        }
        return clip;
    }
}
