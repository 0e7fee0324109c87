using System;
using System.Collections;
using System.Collections.Generic;
using GarnoNo;
using UnityEngine;

/// <summary>
/// Plays the game's sounds from a scene object: one clip per AudioTypes on an effects source, and
/// the tire screech on a looping source that fades in and out.
/// </summary>
public class SoundManager : MonoSingleton<SoundManager>
{
    [Serializable]
    public class SoundClip
    {
        public AudioTypes Type;
        public AudioClip Clip;
    }

    public List<SoundClip> Clips;
    public AudioClip TireScreechClip;

    private AudioSource effectSource;
    private AudioSource tireSource;
    private Coroutine tireFade;

    private void Awake()
    {
        effectSource = gameObject.AddComponent<AudioSource>();
        tireSource = gameObject.AddComponent<AudioSource>();
        tireSource.loop = true;
    }

    public static void PlaySound(AudioTypes type)
    {
        SoundClip sound = Instance.Clips.Find(s => s.Type == type);
        if (sound != null)
        {
            Instance.effectSource.clip = sound.Clip;
            Instance.effectSource.Play();
        }
    }

    public static void PlayTireScreech(float fade)
    {
        Instance.tireSource.clip = Instance.TireScreechClip;
        if (!Instance.tireSource.isPlaying)
        {
            Instance.tireSource.volume = 0f;
            Instance.tireSource.Play();
        }
        Instance.FadeTire(1f, fade, false);
    }

    public static void StopTireScreech(float fade)
    {
        Instance.FadeTire(0f, fade, true);
    }

    private void FadeTire(float to, float time, bool stopAtEnd)
    {
        if (tireFade != null)
        {
            StopCoroutine(tireFade);
        }
        tireFade = StartCoroutine(FadeRoutine(to, time, stopAtEnd));
    }

    /// <summary>
    /// Unscaled time, so the fade also ends while the tutorial holds time still.
    /// </summary>
    private IEnumerator FadeRoutine(float to, float time, bool stopAtEnd)
    {
        float from = tireSource.volume;
        for (float t = 0f; t < time; t += Time.unscaledDeltaTime)
        {
            tireSource.volume = Mathf.Lerp(from, to, t / time);
            yield return null;
        }
        tireSource.volume = to;
        if (stopAtEnd)
        {
            tireSource.Stop();
        }
        tireFade = null;
    }
}
