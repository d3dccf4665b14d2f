using System.Collections;
using UnityEngine;

/// <summary>
/// 音频管理类
/// </summary>
public class AudioManager : MonoBehaviour
{
    // 实例
    public static AudioManager Instance
    {
        get;
        private set;
    }

    [Header("背景音乐")]
    // The song's time is the game's clock.
    public AudioSource BGMAudioSource;

    [Header("音效")]
    public AudioSource SFXAudioSource;

    private void Awake()
    {
        Instance = this;
    }

    public void TriggerSFX(AudioClip clip)
    {
        SFXAudioSource.PlayOneShot(clip);
    }

    /// <summary>
    /// 按击打偏差播放音效
    /// </summary>
    /// <param name="clip"></param>
    /// <param name="biasTime"></param>
    public void TriggerSFX(AudioClip clip, float biasTime)
    {
        // An early press (negative bias) holds its sound back until the beat; a late one plays at
        // once.
        if (biasTime < 0)
        {
            StartCoroutine(TriggerSFXDelayed(clip, -biasTime));
        }
        else
        {
            TriggerSFX(clip);
        }
    }

    private IEnumerator TriggerSFXDelayed(AudioClip clip, float delay)
    {
        yield return new WaitForSeconds(delay);
        TriggerSFX(clip);
    }

    public void AdjustBGMVolume(float volume)
    {
        BGMAudioSource.volume = volume;
    }

    public void AdjustSFXVolume(float volume)
    {
        SFXAudioSource.volume = volume;
    }
}
