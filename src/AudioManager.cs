using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stand-in for the game's audio: no sound device is driven. It logs the sounds and music it would
/// play, keeps the loaded music tracks, and keeps the mute setting (in PlayerPrefs, where the
/// settings read it). Nothing is logged as played while muted.
/// </summary>
public class AudioManager
{
	private static Log log = Log.GetLog(typeof(AudioManager).FullName);

	private static AudioManager instance;
	public static AudioManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new AudioManager();
			}
			return instance;
		}
	}

	private bool muted;
	private bool introPlaying = false;
	private Dictionary<PelranoAudioTracks, AudioClip> loadedTracks = new Dictionary<PelranoAudioTracks, AudioClip>();
	private List<PelranoAudioTracks> playingTracks = new List<PelranoAudioTracks>();

	private AudioManager()
	{
		muted = PlayerPrefs.GetInt(UserManager.AudioMuteSetting, 0) > 0;
	}

	public static void PlayInGameAudio(SoundFXID sound)
	{
		if (!Instance.muted)
		{
			log.Info("Sound: " + sound);
		}
	}

	public static void SetGlobalMute(bool mute)
	{
		Instance.muted = mute;
		PlayerPrefs.SetInt(UserManager.AudioMuteSetting, mute ? 1 : 0);
		log.Info(mute ? "Audio muted" : "Audio on");
	}

	public void PlayIntroAudio(bool restart)
	{
		if (introPlaying && !restart)
		{
			return;
		}
		introPlaying = true;
		if (!muted)
		{
			log.Info("Music: " + PelranoAudioTracks.Intro);
		}
	}

	public void StopIntroAudio()
	{
		if (introPlaying)
		{
			introPlaying = false;
			log.Trace("Music stopped: " + PelranoAudioTracks.Intro);
		}
	}

	public void FadeOutAllMusic()
	{
		foreach (PelranoAudioTracks track in playingTracks)
		{
			log.Trace("Music faded out: " + track);
		}
		playingTracks.Clear();
	}

	public bool IsAudioLoaded(PelranoAudioTracks track)
	{
		return loadedTracks.ContainsKey(track);
	}

	/// <summary>
	/// An ambient track of the current sphere starts playing as soon as it is loaded.
	/// </summary>
	public void FinishLoading(PelranoAudioTracks track, PelranoAudioTrackLogic track_logic, AssetBundle asset_bundle, AudioClip audio_clip, bool current_sphere)
	{
		loadedTracks[track] = audio_clip;
		if (current_sphere && track_logic == PelranoAudioTrackLogic.Ambient && !playingTracks.Contains(track))
		{
			playingTracks.Add(track);
			if (!muted)
			{
				log.Info("Music: " + track);
			}
		}
	}
}
