/*
 * Loads a scene asynchronously when the player enters this trigger or loadLevel is called. It can
 * ask for confirmation first, and it shows a loading screen through the GameUI on the GameScripts
 * object.
 */
using UnityEngine;
using System.Collections;

public class LoadLevel : MonoBehaviour
{
  private GameUI m_gui;
	public string m_levelName = "dark_deception_hub";
	public string m_friendlyName = "the Ballroom";
	public bool m_checkForConfirmation = true;
	public Texture m_loadingBackground;
	
	void OnTriggerEnter( Collider other )
	{
		// Only colliders tagged Player start travel.
		if( other.tag == "Player" )
		{
			// The GameUI is looked up on first use and cached; a scene without a GameScripts
			// object makes this lookup throw.
			if( m_gui == null)
			{
				m_gui = GameObject.Find("GameScripts").GetComponent<GameUI>();
			}
			
			if (m_checkForConfirmation)
			{
				m_gui.showConfirmation("Travel to " + m_friendlyName, onConfirm);
			}
			else
			{
				LoadLevelAsync(m_levelName);
			}
		}
	}
	
	/// <summary>
	/// Called by the confirmation prompt; declining leaves the player in the current scene.
	/// </summary>
	void onConfirm(bool confirmed)
	{
		if (confirmed)
		{
			LoadLevelAsync(m_levelName);
		}
	}
	
  protected void LoadLevelAsync(string levelName)
  {
    if (m_gui == null)
    {
      m_gui = GameObject.Find("GameScripts").GetComponent<GameUI>();
    }
    m_gui.showLoading("Loading...", m_loadingBackground);
    StartCoroutine(AsyncLoadHelper(levelName));
  }
  
  protected IEnumerator AsyncLoadHelper(string levelName)
  {
    AsyncOperation async = Application.LoadLevelAsync(levelName);
    yield return async;
    Debug.Log(levelName + " has been loaded");
  }
  
	public void loadLevel()
	{
		LoadLevelAsync(m_levelName);
	}
}
