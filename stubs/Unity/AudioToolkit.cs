// Stand-in for the ClockStone Audio Toolkit (AudioController, AudioObject, AudioItem): no audio items ship, so nothing plays; category volumes are kept.
using System.Collections.Generic;
using UnityEngine;

public class AudioSubItem
{
    public AudioClip Clip;
}

public class AudioItem
{
    public AudioSubItem[] subItems = new AudioSubItem[0];
}

public class AudioObject : MonoBehaviour
{
    public string audioID { get; internal set; }
    public float audioTime { get; set; }

    public bool IsPlaying() => false;

    public void FadeOut(float fadeOutLength, float startToFadeTime = 0f)
    {
    }
}

// The stand-in needs no scene instance: its static calls work at once.
public class AudioController : MonoBehaviour
{
    static readonly Dictionary<string, float> categoryVolumes = new Dictionary<string, float>();

    public static bool DoesInstanceExist() => true;

    public static AudioItem GetAudioItem(string audioID) => null;

    public static AudioObject Play(string audioID, float volume = 1f, float delay = 0f, float startTime = 0f) => null;

    public static AudioObject PlayMusic(string audioID, float volume = 1f, float delay = 0f, float startTime = 0f) => null;

    public static AudioObject PlayAfter(string audioID, AudioObject playingAudio, double deltaDspTime = 0, float volume = 1f, float startTime = 0f) => null;

    public static AudioObject GetCurrentMusic() => null;

    public static bool IsPlaying(string audioID) => false;

    public static bool Stop(string audioID, float fadeOutLength = 0f) => false;

    public static void StopAll(float fadeOutLength = 0f)
    {
    }

    public static void StopCategory(string categoryName, float fadeOut = 0f)
    {
    }

    public static float GetCategoryVolume(string name) => categoryVolumes.TryGetValue(name, out float v) ? v : 1f;

    public static void SetCategoryVolume(string name, float volume) => categoryVolumes[name] = volume;
}
