/*
 * Plays looping background music and one-at-a-time sound effects on two AudioSources it adds to
 * its own object, loading clips by name under Audios/ through ResourceManager; each switch decides
 * whether clips play and stops its source when turned off.
 */
using UnityEngine;

/// <summary>
/// 音乐管理：背景音乐与音效
/// </summary>
public class Sound : Singleton<Sound>
{
    private AudioSource bgSource;
    private AudioSource effectSource;
    private bool isEffectPlay = true;
    private bool isBGPlay = true;

    /// <summary>
    /// 音效开关，关闭时停止正在播放的音效
    /// </summary>
    public bool IsEffectPlay
    {
        get { return isEffectPlay; }
        set
        {
            isEffectPlay = value;
            if (!value)
            {
                effectSource.Stop();
            }
        }
    }

    /// <summary>
    /// 背景音乐开关，再次打开时继续播放背景音乐
    /// </summary>
    public bool IsBGPlay
    {
        get { return isBGPlay; }
        set
        {
            isBGPlay = value;
            if (!value)
            {
                bgSource.Stop();
            }
            else if (bgSource.clip != null && !bgSource.isPlaying)
            {
                bgSource.Play();
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // Both sources exist only after Awake, so the switches and play calls must not run before
        // it.
        bgSource = gameObject.AddComponent<AudioSource>();
        bgSource.loop = true;
        effectSource = gameObject.AddComponent<AudioSource>();
    }

    public void PlayBg(string name)
    {
        // The clip is stored even with music off, so turning IsBGPlay on later starts it from the
        // beginning.
        bgSource.clip = Singleton<ResourceManager>.Instance.LoadAudioClip("Audios/" + name);
        if (isBGPlay)
        {
            bgSource.Play();
        }
    }

    public void PlayEffect(string name)
    {
        if (!isEffectPlay)
        {
            return;
        }
        // One source serves all effects, so a new effect cuts off the one still playing.
        effectSource.clip = Singleton<ResourceManager>.Instance.LoadAudioClip("Audios/" + name);
        effectSource.Play();
    }

    public void StopEffect()
    {
        effectSource.Stop();
    }
}
