/*
 * Central sound manager reached through static calls that forward to the last instance that ran
 * Awake. init builds a name lookup of effect clips once. Effects then go onto pooled sources on
 * this object, onto a new source on a target object, or onto up to twenty pooled child objects.
 * Each music track gets its own source and is cross-faded by coroutines. Mute states are read from
 * PlayerPrefs and saved back to it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class AudioController : MonoBehaviour
{
	/// <summary>
	/// Cap on pooled PositionedAudio objects; once all of them are playing, further location sounds
	/// are dropped.
	/// </summary>
	private const int NUM_WORLD_SOUNDS = 20;

  public AudioSource m_musicSource;
	public UIButton m_muteButton;
	public UIButton m_musicMuteButton;
	public NamedClip[] m_clips;
	public NamedClip[] m_music;
	public NamedRandomClip[] m_randomClips;
  private string m_currentMusic;
	/// <summary>
	/// Filled from m_clips and m_randomClips; names must be unique across both arrays, because
	/// Dictionary.Add throws on a repeated key.
	/// </summary>
	private Dictionary<string, NamedClip> m_clipMap = new Dictionary<string, NamedClip>();
	private Dictionary<string, AudioSource> m_musicMap = new Dictionary<string, AudioSource>();
	
	private int m_muteSetting = 1; //0 = mute, 1 = on
	private int m_musicSetting = 1; //0 = mute, 1 = on
	
  public float m_musicVolume = 0.5f;
  public float m_effectsVolume = 1.0f;

  /// <summary>
  /// Maps a uniqueGroup to the Time.timeSinceLevelLoad value until which the group is busy.
  /// Example: a 1.5 s clip started at 10 s stores 11.5, so a clip of that group is refused at 11 s
  /// and accepted at 12 s.
  /// </summary>
  private Dictionary<string, float> m_uniqueGroupMap = new Dictionary<string, float>();

  private List<AudioSource> m_sources = new List<AudioSource>();
  private List<GameObject> m_worldSounds = new List<GameObject>();
  private static AudioController s_instance;
  private bool m_init = false;

  /// <summary>
  /// Set on quit or destroy so that late play requests return without touching sources; Awake
  /// clears it.
  /// </summary>
  static private bool s_isShuttingDown = false;	
	
  [Serializable]
  public class NamedClip
  {
    public string name;
    public AudioClip clip;
    public bool loop;
    public float volume = 1.0f;
    [Range(0,255)]
    public int priority = 10;
		public string uniqueGroup = string.Empty;
  }
  
  [Serializable]
  public class NamedRandomClip : NamedClip
  {
    /// <summary>
    /// SetupSource picks one of these at random for each play and ignores the inherited clip field.
    /// </summary>
    public AudioClip[] clips;
  }
  
  void Awake()
  {
    s_instance = this;
    s_isShuttingDown = false;
		m_muteSetting = PlayerPrefs.GetInt("Audio_Mute", 1);
		m_musicSetting = PlayerPrefs.GetInt("Audio_Mute_Music", 1);
		UpdateMute();
		UpdateMuteMusic();
		init();
  }
  
	void Start()
	{
		if (m_musicMuteButton)
		{
			UpdateMuteMusic();
			// Setting Hover then Normal with instant true makes the button show at once the
			// defaultColor the Update calls just assigned.
			m_musicMuteButton.SetState(UIButtonColor.State.Hover, true);
			m_musicMuteButton.SetState(UIButtonColor.State.Normal, true);
		}
		if (m_muteButton)
		{
			UpdateMute();
			m_muteButton.SetState(UIButtonColor.State.Hover, true);
			m_muteButton.SetState(UIButtonColor.State.Normal, true);
		}
	}
	
  private void init()
  {
    if (!m_init)
    {
      m_init = true;

      for (int i = 0; i < m_clips.Length; i++)
      {
        m_clipMap.Add(m_clips[i].name, m_clips[i]);
      }

      for (int i = 0; i < m_randomClips.Length; i++)
      {
        m_clipMap.Add(m_randomClips[i].name, m_randomClips[i]);
      }
			
			for (int i = 0; i < m_music.Length; i++)
			{
				AudioSource source = gameObject.AddComponent<AudioSource>();
				source.loop = m_music[i].loop;
        source.volume = m_musicVolume;
				source.clip = m_music[i].clip;
        source.priority = m_music[i].priority;
				m_musicMap.Add(m_music[i].name, source);
			}
    }
  }

  /// <summary>
  /// The static entry points need an instance that has run Awake; s_instance is null until then.
  /// </summary>
  public static void playMusic(string clipName)
  {
    s_instance.setMusic(clipName);
  }
  
	public static void SetupSoundOnSource(AudioSource source, string name)
	{
		s_instance.init();
	  s_instance.SetupSource(source, name);
	}

  public static void PlaySound(string name, float delayInSeconds = 0.0f)
  {
    s_instance.PlaySoundOnSelf(name, delayInSeconds);
  }
	
	public static void PlaySound(AudioClip clip, float delayInSeconds = 0.0f)
	{
		s_instance.PlaySoundOnSelf(clip, delayInSeconds);
	}
  
  //Returns the audio source so we can stop it if necessary
  //Or we can just keep referencing this object in other scripts
  public static AudioSource AttachSoundToObject(GameObject obj, string name, float delayInSeconds = 0.0f)
  {
    // Each call adds a new AudioSource to obj. The source comes back silent if the name is unknown
    // or its group is busy, and null during shutdown.
    return s_instance.PlaySoundOnObject(name, obj, delayInSeconds);
  }

  public static void PlaySoundEffectAtLocation(Vector3 location, string name, float delayInSeconds = 0.0f)
  {
    s_instance.PlaySoundAtLocation(name, location, delayInSeconds);
  }
	
	
  private void PlaySoundOnSelf(string name, float delayInSeconds)
  {
    if (s_isShuttingDown) {
      return;
    }
    
    init();

    AudioSource source = GetSelfSource();
		if (SetupSource(source, name))
		{
	    // Delays of 0.0001 s or less play at once; longer ones are scheduled on the audio DSP
	    // clock.
	    if (delayInSeconds > 0.0001)
	    {
	      source.PlayScheduled(AudioSettings.dspTime + delayInSeconds);
	    }
	    else
	    {
	      source.Play();
	    }
		}
  }
	
	private void PlaySoundOnSelf(AudioClip clip, float delayInSeconds)
	{
    if (s_isShuttingDown) {
      return;
    }
    
    init();

    AudioSource source = GetSelfSource();

    source.clip = clip;
    source.loop = false;
    source.volume = m_effectsVolume;
    
    if (delayInSeconds > 0.0001)
    {
      source.PlayScheduled(AudioSettings.dspTime + delayInSeconds);
    }
    else
    {
      source.Play();
    }
	}
	
	private AudioSource GetSelfSource()
	{
    AudioSource source = null;
    
    // Reuses the first idle source and adds a new one only when every pooled source is busy.
    foreach (AudioSource it in m_sources)
    {
      if (!it.isPlaying)
      {
        source = it;
        break;
      }
    }
    
    if (source == null)
    {
      source = gameObject.AddComponent<AudioSource>();
      source.volume = m_effectsVolume;
      source.loop = false;
      m_sources.Add(source);
    }
		
		return source;
	}

  private AudioSource PlaySoundOnObject(string name, GameObject obj, float delayInSeconds)
  {
    if (s_isShuttingDown) {
      return null;
    }
    
    init();
    
    AudioSource source = obj.AddComponent<AudioSource>();
    // Linear rolloff: full volume within 10 units, fading to silence at 100.
    source.rolloffMode = AudioRolloffMode.Linear;
    source.maxDistance = 100.0f;
    source.minDistance = 10.0f;
		
    if (SetupSource(source, name))
    {
      if (delayInSeconds > 0.0001)
      {
        source.PlayScheduled(AudioSettings.dspTime + delayInSeconds);
      }
      else
      {
        source.Play();
      }
    }
    
    return source;
  }

  private void PlaySoundAtLocation(string name, Vector3 location, float delayInSeconds)
  {
    if (s_isShuttingDown) {
      return;
    }
    
    init();

    GameObject soundObj = null;
    
    foreach (GameObject it in m_worldSounds)
    {
      if (it != null && !it.audio.isPlaying)
      {
        soundObj = it;
        break;
      }
    }
    
		if (soundObj == null && m_worldSounds.Count < NUM_WORLD_SOUNDS)
    {
      soundObj = new GameObject();
      soundObj.name = "PositionedAudio";
      soundObj.AddComponent<AudioSource>();
      soundObj.audio.rolloffMode = AudioRolloffMode.Linear;
      soundObj.audio.maxDistance = 100.0f;
      soundObj.audio.minDistance = 10.0f;
      soundObj.transform.parent = transform;
      m_worldSounds.Add(soundObj);
    }
    
    // soundObj stays null when the pool is full and every object in it is busy, so the request is
    // dropped.
    if (soundObj != null && SetupSource(soundObj.audio, name))
    {
      if (delayInSeconds > 0.0001)
      {
        soundObj.audio.PlayScheduled(AudioSettings.dspTime + delayInSeconds);
      }
      else
      {
        soundObj.audio.Play();
      }
    }
  }
  
  private bool SetupSource(AudioSource source, string clipName)
  {
    bool ret = false;
    // Unknown names log a warning and return false, and a busy group also returns false; the
    // source is configured only on true.
    if (m_clipMap.ContainsKey(clipName))
    {
      NamedClip clip = m_clipMap[clipName];
      ret = true;
      
      if (clip.uniqueGroup != string.Empty)
      {
        if (m_uniqueGroupMap.ContainsKey(clip.uniqueGroup))
        {
          if (m_uniqueGroupMap[clip.uniqueGroup] > Time.timeSinceLevelLoad)
          {
            ret = false;
          }
        }
      }
      
      if (ret)
      {
        if (clip is NamedRandomClip)
        {
          AudioClip[] clips = (clip as NamedRandomClip).clips;
          // Integer Random.Range excludes its upper bound, so any index from 0 to Length-1 can be
          // chosen.
          source.clip = clips[UnityEngine.Random.Range(0, clips.Length)];
        }
        else
        {
          source.clip = clip.clip;
        }
        
        if (clip.uniqueGroup != string.Empty)
        {
          // Marks the group busy for the length of the clip just chosen, so random clips of
          // different lengths block for their own duration.
          m_uniqueGroupMap[clip.uniqueGroup] = Time.timeSinceLevelLoad + source.clip.length;
        }
        
        source.volume = clip.volume * m_effectsVolume;
        source.priority = clip.priority;
        source.loop = clip.loop;
      }
    }
    else
    {
      Debug.Log("Warning: trying to get sound effect that has not been set: " + clipName);
    }
    
    return ret;
  }
  
	//Set the music track
  //This fades out all other music tracks and fades in the desired one
  //If no track is specified, nothing is played and the current track just fades out
  
  private void setMusic(string clipName, bool force = false)
  {
		init();
		// Requesting the current track again does nothing unless force is set, which
		// UpdateMuteMusic does on unmute.
		if (!force && m_currentMusic == clipName)
		{
			return;
		}
		// Stored before the mute check, so unmuting later starts the track that was requested
		// while muted.
		m_currentMusic = clipName;
		
		if (m_musicSetting == 0)
		{
			return;
		}
		
    foreach (var it in m_musicMap)
    {
      if (it.Key != clipName && it.Value.isPlaying)
      {
				// Other playing tracks fade to zero over 0.5 s; a null name fades all of them and
				// plays nothing.
				StartCoroutine(fadeClip(it.Value, 0.5f, 0.0f));
      }
    }
		
		if (clipName != null)
		{
			if (m_musicMap.ContainsKey(clipName))
	    {
	      AudioSource source = m_musicMap[clipName];
	      source.Play();
	      
	      // Starts silent and fades up to m_musicVolume over 0.5 s.
	      source.volume = 0.0f;
	      StartCoroutine(fadeClip(source, 0.5f, m_musicVolume));
	    }
	    else
	    {
	      Debug.Log("Warning: trying to play music that has not been set: " + clipName);
	    }
		}
  }
  
  IEnumerator fadeClip(AudioSource source, float duration, float endVolume)
  {
    // Real time rather than scaled time, so fades still run while Pause holds Time.timeScale at 0.
    float startTime = Time.realtimeSinceStartup;
    float endTime = startTime + duration;

    float startVolume = source.volume;

    do
    {
      yield return new WaitForEndOfFrame();

      // Lerp clamps its factor at 1. Example: fading from 0 to 0.5, the volume at 0.25 s of 0.5 s
      // is 0.25.
      float vol = Mathf.Lerp(startVolume, endVolume, (Time.realtimeSinceStartup - startTime) / duration);

      source.volume = vol;

    } while (Time.realtimeSinceStartup < endTime);

    // Pauses a source faded to near silence, unless it has become the current track again in the
    // meantime, so switching back mid-fade keeps it playing.
    if (endVolume < 0.01f && !(m_currentMusic != null && m_musicMap.ContainsKey(m_currentMusic) && m_musicMap[m_currentMusic] == source))
      source.Pause();
  }
	
	public void ToggleMuteMusic()
	{
		m_musicSetting = (m_musicSetting + 1) % 2;
		PlayerPrefs.SetInt("Audio_Mute_Music", m_musicSetting);
		UpdateMuteMusic();
	}
	
	public void ToggleMuteAll()
  {
		m_muteSetting = (m_muteSetting + 1) % 2;
		PlayerPrefs.SetInt("Audio_Mute", m_muteSetting);
		UpdateMute();
  }
	
	private void UpdateMute()
	{
		// The listener volume is the setting itself, so 0 silences all audio, music included.
		AudioListener.volume = m_muteSetting;
		if (m_muteButton != null)
		{
			if (m_muteSetting == 0)
			{
				m_muteButton.defaultColor = Color.gray;
			}
			else
			{
				m_muteButton.defaultColor = Color.white;
			}
		}
	}
	
	private void UpdateMuteMusic()
	{
		if (m_musicSetting == 0)
		{
			if (m_musicMuteButton != null)
			{
				m_musicMuteButton.defaultColor = Color.gray;
			}
			// Muting music pauses the playing tracks but keeps m_currentMusic, so unmuting can
			// resume it.
			foreach (var it in m_musicMap)
			{
				if (it.Value.isPlaying)
				{
					it.Value.Pause();
				}
			}	
		}
		else
		{
			if (m_musicMuteButton != null)
			{
				m_musicMuteButton.defaultColor = Color.white;
			}
			// force bypasses the same-track check, so the remembered track restarts with a
			// fade-in.
			setMusic(m_currentMusic, true);
		}
	}

  void OnApplicationQuit()
  {
    s_isShuttingDown = true;
  }
  
  void OnDestroy()
  {
    s_isShuttingDown = true;
  }
}
