using UnityEngine;

/// <summary>
/// Plays the scene's clips by name. Effects of a SoundType play the clip named as the type.
/// Nothing plays while PlayerPrefs "SoundFx" is -1 (set off in the main menu).
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class SoundManager : MonoBehaviour
{
	public enum SoundType
	{
		Reload,
		SuppressionFire,
		Sniper,
		Smoke,
		Molotov,
		Entrench,
		Cammouflage,
		AtGrenade
	}

	public AudioClip[] clips = new AudioClip[0];

	static SoundManager instance;

	public static SoundManager Instance {
		get {
			return instance;
		}
	}

	void Awake() {
		instance = this;
	}

	void OnDestroy() {
		if (instance == this) {
			instance = null;
		}
	}

	bool IsMuted {
		get {
			return PlayerPrefs.GetInt("SoundFx") == -1;
		}
	}

	AudioClip GetClip(string soundName) {
		foreach (AudioClip clip in clips) {
			if (clip != null && clip.name == soundName) return clip;
		}
		return null;
	}

	void Play(AudioSource source, string soundName, bool loop) {
		AudioClip clip = GetClip(soundName);
		if (IsMuted || clip == null) return;
		source.clip = clip;
		source.loop = loop;
		source.Play();
	}

	public void PlaySound(string soundName) {
		Play(audio, soundName, false);
	}

	public void PlayEffect(SoundType type) {
		Play(audio, type.ToString(), false);
	}

	/// <summary>
	/// start true loops the clip on the source's own AudioSource (added if it has none); false stops it.
	/// </summary>
	public void PlaySoundContinously(string soundName, GameObject source, bool start = false) {
		AudioSource sourceAudio = source.audio != null ? source.audio : source.AddComponent<AudioSource>();
		if (start) {
			Play(sourceAudio, soundName, true);
		} else {
			sourceAudio.Stop();
		}
	}
}
