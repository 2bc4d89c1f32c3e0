/*
 * Wraps the Amplitude analytics SDK behind static calls. Awake initialises the SDK and finds the
 * GameSave on the GameScripts object, and focus changes start and end sessions. Each event is
 * tagged with coarse progress figures from that save.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class Track : MonoBehaviour
{
  private static Track s_instance;
  private static GameSave s_save;
  private static Dictionary<string, object> m_userProps = new Dictionary<string, object>();

  void Awake()
  {
    // A second Track only logs a warning and then takes over the static instance.
    if (s_instance != null)
    {
      Debug.Log("Warning! multiple Track objects in the scene");
    }
    
    s_instance = this;
    
    Amplitude amp = Amplitude.Instance;
    amp.logging = true;
    amp.init("AMPLITUDE_API_KEY_PLACEHOLDER");
     
    s_save = Utils.SafeGetComponent<GameSave>("GameScripts");
  }
  
  void Start()
  {
    Amplitude amp = Amplitude.Instance;
    amp.setUserId("unity_plugin");
  }
  
  public void OnApplicationFocus(bool focus) 
  {
    if (focus)
    {
      Amplitude.Instance.startSession();
    }
    else
    {
      Amplitude.Instance.endSession();
    }
  }

  public static void Revenue(double value)
  {
    Amplitude.Instance.logRevenue(value);
  }

  public static void Event(string value, IDictionary<string, object> properties = null)
  {
    if (properties == null)
    {
      properties = new Dictionary<string, object>();
    }
    
    // Without a GameSave, only the caller's properties are sent; a dictionary passed in is
    // modified in place.
    if (s_save != null)
    {
      // Amounts are bucketed by rounded base-2 logarithm: 1000 money gives log2 ≈ 9.97 and is sent
      // as 10. Max with 1 maps zero or negative amounts to 0.
      properties["moneyLog2"] = (long)(System.Math.Round(System.Math.Log(System.Math.Max(1, s_save.GetProfile().m_currentMoney), 2)));
      properties["timePlayedLog2"] = Mathf.RoundToInt(Mathf.Log(System.Math.Max(1f, s_save.GetPlayTime()), 2));
      properties["maxBrick"] = s_save.GetMaxLevelReached();
      properties["totalMoneyLog2"] = (long)(System.Math.Round(System.Math.Log(System.Math.Max(1, s_save.GetProfile().m_totalMoneyEarned), 2)));
    }
    
    Amplitude.Instance.logEvent(value, properties);
  }

  public static void UserProperty(string key, object value)
  {
    // User properties accumulate, and the whole collected set is sent on each call.
    m_userProps[key] = value;
    Amplitude.Instance.setUserProperties(m_userProps);
  }
}
