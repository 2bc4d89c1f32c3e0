/*
 * Stores player profiles in PlayerPrefs, each one binary-serialized, Base64-encoded and kept under
 * SaveState_ plus the profile name. One profile at a time is held in memory, and Save writes it
 * back under the name it was loaded or created with. The list of profile names exists only in
 * memory and only CreateProfile adds to it. Load reads stored data, while CreateProfile checks
 * that list.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public class SaveBlob : MonoBehaviour
{
	[Serializable]
	public class Profile
	{
    public UnityDictionaryStringBool m_seenFlags = new UnityDictionaryStringBool();
	}

	protected Profile m_profile;
	
  private string m_loadedProfileName = string.Empty;
  
    private List<string> m_profileNames = new List<string>(); //list of the current profiles	

  private static BinaryFormatter s_formatter = new BinaryFormatter();

	public bool IsLoaded()
	{
		return m_profile != null;
	}
	
  /// <summary>
  /// Needs a loaded profile: until Load or CreateProfile succeeds, m_profile is null and this
  /// throws, as does SetSeenFlag.
  /// </summary>
  public bool HasSeenFlag(string flag)
  {
    if (m_profile.m_seenFlags.ContainsKey(flag))
    {
      return m_profile.m_seenFlags[flag];
    }
    
    return false;
  }
  
	public void SetSeenFlag(string flag, bool seen = true)
  {
    m_profile.m_seenFlags[flag] = seen;
  }
  
	//Saves the current profile
  public virtual void Save()
  {
    if (m_profile != null)
    {
      Write(m_loadedProfileName, m_profile);
    }
  }

	//Tries to load the specified profile
  public virtual bool Load(string profileName, bool createIfNew = false)
  {
    // A null name returns false and a stored profile is loaded. A missing or unreadable one is
    // created only when createIfNew is set, and creation fails if the name is already in the
    // in-memory list.
    if (profileName != null)
    {
      Profile profile = Read(profileName);
      if (profile != null)
      {
          m_loadedProfileName = profileName;
          m_profile = profile;
          return true;
      }
      else if (createIfNew)
      {
        return CreateProfile(profileName);
      }
    }
    
    return false;
  }
  
  public IList<string> getProfiles()
  {
    return m_profileNames;
  }
  
	//Attempts to create the specified profile and load it
	//Returns true on success, false on failure
  public bool CreateProfile(string name)
  {
    if (m_profileNames.Contains(name))
    {
      Debug.Log("SaveBlob warning: tried to create new profile where one already exists");
      return false;
    }

		m_profileNames.Add(name);
		// Replaces any profile already held without saving it first.
		m_profile = MakeProfileInstance();
		Write(name, m_profile);
		m_loadedProfileName = name;

    return true;
  }

	/// <summary>
	/// Subclasses override this to create a derived Profile.
	/// </summary>
	protected virtual Profile MakeProfileInstance()
	{
		return new Profile();
	}
  
	//Deletes the specified profile
  public void DeleteProfile(string name)
  {
    if (m_profileNames.Contains(name))
    {
      // Deleting the loaded profile removes its stored data but keeps it in memory, so a later
      // Save writes it back.
      Clear(name);
      m_profileNames.Remove(name);
    }
  }

  protected void Write(string key, Profile obj)
  {
    MemoryStream stream = new MemoryStream();
    // Each call installs a fresh VersionDeserializationBinder on the shared static formatter
    // before using it.
    s_formatter.Binder = new VersionDeserializationBinder();
    s_formatter.Serialize(stream, obj);
    string bytes = System.Convert.ToBase64String(stream.ToArray());
    PlayerPrefs.SetString("SaveState_" + key, bytes);
  }

  protected Profile Read(string prefKey)
  {
    try
    {
      s_formatter.Binder = new VersionDeserializationBinder();
      string bytes = PlayerPrefs.GetString("SaveState_" + prefKey, string.Empty);
      // A missing key gives the empty default, which is reported as null like any other failure.
      if (bytes == string.Empty)
      {
        return null;
      }

      MemoryStream stream = new MemoryStream(System.Convert.FromBase64String(bytes));
      Profile obj = (Profile)s_formatter.Deserialize(stream);

      return obj;
    }
    catch (Exception)
    {
      // Corrupt Base64 or data that fails to deserialize is treated as no profile.
      return null;
    }
  }

  protected void Clear(string key)
  {
    PlayerPrefs.DeleteKey("SaveState_" + key);
  }
}
