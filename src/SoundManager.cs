using UnityEngine;

/// <summary>
/// Music and sound effects. Lives on the persistent object "SoundManager". One music source plays
/// the menu track or a city track (index = StageConfig city index) and restarts it when it ends;
/// a few sfx sources play one-shots. m_MusicEnabled / m_SfxEnabled (set by SettingsMenu) gate playback.
/// </summary>
public class SoundManager : MonoBehaviour
{
	internal static SoundManager Instance { get; private set; }
	internal static AudioSource sfxPlayer;

	public AudioClip m_MenuMusic;
	public AudioClip[] m_CityMusic = new AudioClip[8];

	public AudioSource m_MusicSource;
	public AudioSource[] m_SfxSources = new AudioSource[4];

	internal bool m_MusicEnabled = true;
	internal bool m_SfxEnabled = true;

	private int m_NextSfxSource = 0;

	public void Awake()
	{
		Instance = this;

		if (m_MusicSource == null)
		{
			m_MusicSource = (AudioSource)gameObject.AddComponent(typeof(AudioSource));
		}
		for (int i = 0; i < m_SfxSources.Length; i++)
		{
			if (m_SfxSources[i] == null)
			{
				m_SfxSources[i] = (AudioSource)gameObject.AddComponent(typeof(AudioSource));
			}
		}
		sfxPlayer = m_SfxSources[0];
	}

	public void Update()
	{
		// loops the music, stops it as soon as it gets disabled
		if (!m_MusicEnabled && m_MusicSource.isPlaying)
		{
			m_MusicSource.Stop();
		}
		else if (m_MusicEnabled && m_MusicSource.clip != null && !m_MusicSource.isPlaying)
		{
			m_MusicSource.Play();
		}
	}

	internal void SwitchToMenuMusic()
	{
		PlayMusic(m_MenuMusic);
	}

	/// <summary>
	/// Plays the track of city index; -1 stops the city music.
	/// </summary>
	internal void SwitchToCityMusic(int index)
	{
		PlayMusic(index >= 0 && index < m_CityMusic.Length ? m_CityMusic[index] : null);
	}

	private void PlayMusic(AudioClip clip)
	{
		if (m_MusicSource.clip == clip && m_MusicSource.isPlaying)
		{
			return;
		}
		m_MusicSource.Stop();
		m_MusicSource.clip = clip;
		if (m_MusicEnabled && clip != null)
		{
			m_MusicSource.Play();
		}
	}

	internal void PlaySFX(AudioClip clip, float volume)
	{
		if (!m_SfxEnabled || clip == null)
		{
			return;
		}

		// a free source, else the next one in turn
		AudioSource source = m_SfxSources[m_NextSfxSource];
		foreach (AudioSource s in m_SfxSources)
		{
			if (!s.isPlaying)
			{
				source = s;
				break;
			}
		}
		m_NextSfxSource = (m_NextSfxSource + 1) % m_SfxSources.Length;

		source.clip = clip;
		source.volume = volume;
		source.Play();
	}

	internal void SFXStop()
	{
		foreach (AudioSource source in m_SfxSources)
		{
			source.Stop();
		}
	}

	/// <summary>
	/// Result jingles: the music stops and the jingle plays.
	/// </summary>
	internal void PlayWinSound(AudioClip clip)
	{
		PlayJingle(clip);
	}

	internal void PlayGameOverSound(AudioClip clip)
	{
		PlayJingle(clip);
	}

	private void PlayJingle(AudioClip clip)
	{
		PlayMusic(null);
		PlaySFX(clip, 1.0f);
	}

	/// <summary>
	/// Restarts the music after the app comes back.
	/// </summary>
	internal void Resume()
	{
		if (m_MusicEnabled && m_MusicSource.clip != null && !m_MusicSource.isPlaying)
		{
			m_MusicSource.Play();
		}
	}
}
