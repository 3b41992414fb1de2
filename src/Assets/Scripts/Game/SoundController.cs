using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays sounds by name (clips under Resources/Sounds) through the game's Audios, grouped by sound type,
/// and can stop the oldest sound still held in a group.
/// </summary>
public class SoundController : Singleton<SoundController>
{
    public static int bonusSoundType = 0;
    public static int actionSoundType = 1;
    public static int noLoopSoundType = 2;

    private readonly Dictionary<string, AudioClip> _clips = new Dictionary<string, AudioClip>();
    private readonly List<AudioClip>[] _playingClips = { new List<AudioClip>(), new List<AudioClip>(), new List<AudioClip>() };

    public void PlayActionSound(string soundName)
    {
        Play(actionSoundType, soundName);
    }

    public void PlayBonusSound(string soundName)
    {
        Play(bonusSoundType, soundName);
    }

    public void DestroyFirstAudioChild(int soundType)
    {
        List<AudioClip> playing = _playingClips[soundType];
        if (playing.Count == 0)
        {
            return;
        }
        Singleton<GameMgr>.Instance.Audios.StopSFX(playing[0]);
        playing.RemoveAt(0);
    }

    private void Play(int soundType, string soundName)
    {
        AudioClip clip;
        if (!_clips.TryGetValue(soundName, out clip))
        {
            clip = Resources.Load<AudioClip>("Sounds/" + soundName);
            _clips[soundName] = clip;
        }
        _playingClips[soundType].Add(clip);
        Singleton<GameMgr>.Instance.Audios.PlaySfx(clip);
    }
}
