/*
 * Plays music and sound effects through a pool of AudioSource components that Init builds on a
 * child object. Slot 0 is the music channel; slots 1 onward are shared by effects, and PlaySfx
 * gives each new effect the first idle one. Two enable flags decide whether an assigned clip
 * actually starts, and two stored volumes are reapplied whenever a clip is assigned. Init must run
 * first, since the other methods index AudioSources directly.
 */
using System.Collections;
using UnityEngine;

public class Audios : MonoBehaviour {
	public AudioClip BGM;
	public AudioClip Button;
	public AudioClip Fail;
	public AudioClip Success;
	public AudioClip Shot;
	public AudioClip CoinGet;
	public AudioClip CoinSet;
	public AudioClip CoinPlace;
	public AudioClip CoinFall;
	/// <summary>
	/// Coin multiplies its own fall volume by this after each collision, so a value below 1 makes
	/// each bounce quieter.
	/// </summary>
	public float coinFallVolumeReduce;
	public AudioClip Unlock;
	public AudioClip PhotoShot;
	public AudioClip EatFruit;
	public AudioClip HeartMove;
	public float HeartUsePitch = 1f;
	
	[Header("Poke")]
	public AudioClip Poke_Watermelon;
	public AudioClip Poke_Orange;
	public AudioClip Poke_Mangosteen;
	public AudioClip Poke_Lemon;
	public AudioClip Poke_Kiwi;
	public AudioClip Poke_Apple;
	
	/// <summary>
	/// Maps the current fruit order onto the six poke clips: orders 0 to 13 are listed, and any
	/// other value falls back to the watermelon clip.
	/// </summary>
	public AudioClip Poke {
		get {
			switch (TechMgr.Datastore.GameDb.nowFruitOrder) {
				case 0:
				case 5:
				case 9:
				case 13:
					return Poke_Watermelon;
				case 1:
					return Poke_Kiwi;
				case 2:
				case 8:
					return Poke_Orange;
				case 3:
				case 11:
				case 12:
					return Poke_Apple;
				case 4:
				case 7:
					return Poke_Mangosteen;
				case 6:
				case 10:
					return Poke_Lemon;

				default:
					return Poke_Watermelon;
			}
		}
	}
	
	[HideInInspector] public AudioSource[]	AudioSources = null;
	private int		m_maxAudioCount = 16;
	private bool	m_sfxEnabled = true;
	private bool	m_bgmEnabled = true;
	private float	m_sfxVolume = 1f;
	private float	m_bgmVolume = 0.6f;
	
	public void Init() {
		GameObject audioSource = new GameObject();
		audioSource.name = "Audio Sources";
		audioSource.transform.SetParent(this.transform, false);
		for (int i = 0; i < m_maxAudioCount; ++i) {
			audioSource.AddComponent<AudioSource>();
		}
		// Reads the new sources back as one array; every method below treats entry 0 as music and
		// the rest as effects.
		AudioSources = audioSource.GetComponents<AudioSource>();
	}
	
	public void PlayBgm(AudioClip audio, bool isLooping = true) {
		AudioSource audioSource = AudioSources[0];
		if (audioSource != null) {
			audioSource.clip = audio;
			audioSource.loop = isLooping;
			audioSource.pitch = 1f;
			audioSource.volume = m_bgmVolume;
			// The clip and settings are stored even while music is disabled, so EnabledBgm(true)
			// can start it later.
			if (m_bgmEnabled) {
				audioSource.Play();
			}
		}
	}
	
	public void PauseBgm() {
		AudioSource audioSource = AudioSources[0];
		if (audioSource != null) {
			audioSource.Pause();
		}
	}
	
	public void ResumeBgm() {
		AudioSource audioSource = AudioSources[0];
		if (audioSource != null) {
			audioSource.Play();
		}
	}
	
	public void StopBgm() {
		AudioSource audioSource = AudioSources[0];
		if (audioSource != null) {
			audioSource.Stop();
		}
	}
	
	public void PlaySfx(AudioClip audio, params object[] options) {
		// Options come as name/value pairs, e.g. PlaySfx(clip, "volume", 0.5f, "pan", -1f); pitch,
		// volume and pan must be float and loop bool, because the unboxing casts below reject
		// other types such as int.
		Hashtable h = Hash(options);
		AudioSource audioSource = GetAvailableSource();
		if (audioSource != null) {
			audioSource.clip = audio;
			// Each option that is not given is reset to its default, because a reused source still
			// holds its previous clip's settings.
			if (h.Contains("pitch")) {
				audioSource.pitch = (float)h["pitch"];
			} else {
				audioSource.pitch = 1f;
			}
			if (h.Contains("volume")) {
				audioSource.volume = (float)h["volume"];
			} else {
				audioSource.volume = m_sfxVolume;
			}
			if (h.Contains("loop")) {
				audioSource.loop = (bool)h["loop"];
			} else {
				audioSource.loop = false;
			}
			if (h.Contains("pan")) {
				audioSource.panStereo = (float)h["pan"];
			} else {
				audioSource.panStereo = 0f;
			}
			if (m_sfxEnabled) {
				audioSource.Play();
			}
		}
	}
	
	public void PauseSfx(AudioClip audio) {
		if (!m_sfxEnabled) return;
		// Finds the first source, music slot included, whose clip is this one; if several copies
		// are playing, only that first source is affected.
		AudioSource audioSource = GetAudioSourceForClip(audio);
		if (audioSource != null) {
			audioSource.Pause();
		}
	}
	
	public void ResumeSfx(AudioClip audio) {
		AudioSource audioSource = GetAudioSourceForClip(audio);
		if (audioSource != null) {
			audioSource.Play();
		}
	}
	
	public void StopSFX(AudioClip audio) {
		AudioSource audioSource = GetAudioSourceForClip(audio);
		if (audioSource != null) {
			audioSource.Stop();
		}
	}
	
	public void StopAllSfx() {
		for (int i = 1; i < AudioSources.Length; ++i) { // 0:BGM channel
			AudioSource audioSource = AudioSources[i];
			audioSource.Stop();
		}
	}
	
	public void PauseAll() {
		for (int i = 0; i < AudioSources.Length; ++i) {
			AudioSource audioSource = AudioSources[i];
			audioSource.Pause();
		}
	}
	
	public void ResumeAll(AudioClip audio) {
		for (int i = 0; i < AudioSources.Length; ++i) {
			AudioSource audioSource = AudioSources[i];
			audioSource.UnPause();
		}
	}
	
	public void StopAll() {
		for (int i = 0; i < AudioSources.Length; ++i) {
			AudioSource audioSource = AudioSources[i];
			audioSource.Stop();
		}
	}
	
	public void SetBGMVolume(float volume) {
		m_bgmVolume = volume;
		AudioSource audioSource = AudioSources[0];
		if (audioSource != null) {
			audioSource.volume = m_bgmVolume;
		}
	}
	
	public void SetSFXVolume(float volume) {
		// Applies the new level to every effect slot at once, including ones mid-clip; later
		// PlaySfx calls use it unless given a volume option.
		m_sfxVolume = volume;
		for (int i = 1; i < AudioSources.Length; ++i) { // 0:BGM channel
			AudioSource audioSource = AudioSources[i];
			if (audioSource != null) {
				audioSource.volume = m_sfxVolume;
			}
		}
	}
	
	public void EnabledBgm(bool isEnabled) {
		// Returns before Init has built the pool, without recording the flag.
		if (AudioSources == null || AudioSources.Length <= 0) {
			return;
		}
		if (isEnabled) {
			m_bgmEnabled = true;
			AudioSource audioSource = AudioSources[0];
			// Disabling calls Stop, so re-enabling plays the stored clip again from its start.
			audioSource.Play();
		} else {
			m_bgmEnabled = false;
			AudioSource audioSource = AudioSources[0];
			audioSource.Stop();
		}
	}
	
	public void EnabledSfx(bool isEnabled) {
		// Enabling starts nothing; only later PlaySfx calls become audible.
		if (isEnabled) {
			m_sfxEnabled = true;
		}
		else {
			m_sfxEnabled = false;
			for (int i = 1; i < AudioSources.Length; ++i) { // 0:BGM channel
				AudioSource audioSource = AudioSources[i];
				audioSource.Stop();
			}
		}
	}
	
	public void EnabledAll(bool isEnabled) {
		EnabledSfx(isEnabled);
		EnabledBgm(isEnabled);
	}
	
	private Hashtable Hash(params object[] args) {
		// Keys sit at even indices with values right after them; an odd count yields null, and a
		// repeated name throws from Hashtable.Add.
		if (args.Length % 2 == 1) {
			return null;
		}
		Hashtable h = new Hashtable();
		for (int i = 0; i < args.Length; i += 2) {
			h.Add(args[i] as string, args[i+1]);
		}
		return h;
	}
	
	public bool isBgmEnabled() {
		return m_bgmEnabled;
	}
	
	public bool isSfxEnabled() {
		return m_sfxEnabled;
	}
	
	/// <summary>
	/// When all fifteen effect slots are busy, slot 1 is reused, which cuts off whatever it was
	/// playing.
	/// </summary>
	private AudioSource GetAvailableSource() {
		for (int i = 1; i < AudioSources.Length; ++i) { // 0:BGM channel
			AudioSource audioSource = AudioSources[i];
			if (!audioSource.isPlaying) {
				return audioSource;
			}
		}
		return AudioSources[1];
	}
	
	private AudioSource GetAudioSourceForClip(AudioClip audio) {
		for (int i = 0; i < AudioSources.Length; ++i) {
			AudioSource audioSource = AudioSources[i];
			if (audioSource.clip == audio) {
				return audioSource;
			}
		}
		return null; // not found
	}
}
