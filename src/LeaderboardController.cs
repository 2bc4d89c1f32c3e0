/*
 * Submits scores to, and opens the leaderboards of, the Google Play manager singleton.
 */
using UnityEngine;

public class LeaderboardController : MonoBehaviour {

  private const string LEVEL_REACHED_ID = "LEADERBOARD_ID_PLACEHOLDER"; 
  private const string LEVEL_REACHED_NAME = "Highest Level Reached";
  
  public enum LeaderboardTypes
  {
    LEVEL_REACHED,
  }
  
	// Use this for initialization
	void Start () 
  {
	
	}
	
	// Update is called once per frame
	void Update () 
  {
	
	}
  
  /// <summary>
  /// Maps each enum value to its leaderboard id; only LEVEL_REACHED is handled, so other values
  /// submit nothing.
  /// </summary>
  public void UpdateLeaderboard(LeaderboardTypes type, int value)
  {
    switch(type)
    {
      case LeaderboardTypes.LEVEL_REACHED:
        GooglePlayManager.instance.submitScore(LEVEL_REACHED_ID, value);
        break;
    }
  }
  
  /// <summary>
  /// Opens the full leaderboard list, then the board named by LEVEL_REACHED_NAME.
  /// </summary>
  public void ShowUI()
  {
    GooglePlayManager.instance.showLeaderBoardsUI();
    GooglePlayManager.instance.showLeaderBoard(LEVEL_REACHED_NAME);
  }
  
  public void LoadLeaderboards()
  {
    
  }
}
