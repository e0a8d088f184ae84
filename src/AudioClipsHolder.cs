using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class allow user to get the AudioClips easily.
/// Select it in inspector and drag AudioClips to the holder.
/// Then get it simply by AudioClipsHolder.TryGetAudioClip(...).
/// </summary>
public class AudioClipsHolder : MonoBehaviour
{
    [HideInInspector]
    public Dictionary<string, AudioClip> audioPool = null;

    public List<AudioClip> soundList = new List<AudioClip>();

    void Start()
    {
        // The pool is built in Start, or by TryGetAudioClip if it is called before Start runs.
        this.audioPool = new Dictionary<string, AudioClip>();

        for (int i = 0; i < this.soundList.Count; i++)
        {
            if (this.soundList[i] != null)
            {
                // Clips are keyed by name, so two clips with the same name make Add throw. Null
                // slots in the list are skipped.
                this.audioPool.Add(this.soundList[i].name, this.soundList[i]);
            }
        }
    }
    /// <summary>
    /// Get the AudioClip by the name.
    /// </summary>
    /// <param name="name">the name of the AudioClip.</param>
    /// <returns>AudioClip or null</returns>
    public AudioClip TryGetAudioClip(string name)
    {
        AudioClip resultClip;
        if (this.audioPool == null)
        {
            this.Start();
        }

        if (this.audioPool.TryGetValue(name, out resultClip))
        {
            return resultClip;
        }

        return null;
    }
}
