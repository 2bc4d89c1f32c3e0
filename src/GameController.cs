/*
 * Runs the level loop, where each level is a difficulty (a brick index into GameSettings) paired
 * with a castle index into that brick's castle list. Start collects sibling components and scene
 * objects and loads the save, which sets the position from the profile. It then plays the intro
 * cinematic or sets up the level select before OnInitDone enables the difficulty buttons.
 * GetProgression reads the save's per-brick count of castles beaten to decide whether a level is
 * locked, open or beaten. WinLevel, Die and the death coroutines change the position and call
 * UpdateCastle to rebuild the scene, while m_inGameOver blocks re-entry between Die and
 * OnContinue.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Backing field, assigned only through the difficulty setter so that m_brick always matches
    /// it.
    /// </summary>
    int m_difficulty;
    public int difficulty
    {
        get
        {
            return m_difficulty;
        }
        set
        {
            m_difficulty = value;
            // Every change of difficulty reloads m_brick here, so m_brick.castles and startLevel
            // always describe the current brick. An index past the configured bricks makes
            // GameSettings generate one.
            m_brick = m_settings.getBrickData( m_difficulty );
        }
    }
    /// <summary>
    /// Index into m_brick.castles for the current level. Being public, outside writes skip every
    /// unlock check.
    /// </summary>
    public int m_castleType;
    public GameObject m_IntroCinematic;

    PostLevelEventController m_winEvents;
    BackgroundController m_background;
    /// <summary>
    /// Set by Die and cleared by OnContinue. While it is true, WinLevel, Die and the day/night
    /// music handlers do nothing.
    /// </summary>
    bool m_inGameOver = false;
    GameSettings.BrickType m_brick;
    CastleController m_castle;
    CannonController m_cannon;
    GameUI m_ui;
    GameSave m_save;
    /// <summary>
    /// Read from the save on each use, so SetProgression writes are visible at once. It maps a
    /// brick name to the number of that brick's castles beaten.
    /// </summary>
    UnityDictionaryStringInt m_progression { get { return m_save.GetProgression(); } }
    GameSettings m_settings;
    MoneyController m_money;
    VungleController m_vungle;
    CameraDrag m_camera;
    BonusManager m_bonus;
    Princess m_princess;
    UIButton m_decreaseDifficultyButton, m_increaseDifficultyButton;
    UILabel m_levelLabel;
    public UILabel m_timerLabel;
    public WorldMap m_levelSelect;
    public GameObject m_coinSpawn;
    public GameOverPanel m_gameOverScreen;
    public double m_rewardFactor = 10;
    
    void Start()
    {
        Application.targetFrameRate = 30;
        m_settings = this.gameObject.GetComponent<GameSettings>();
        m_save = this.gameObject.GetComponent<GameSave>();
        m_ui = this.gameObject.GetComponent<GameUI>();
        m_money = this.gameObject.GetComponent<MoneyController>();
        m_cannon = this.gameObject.GetComponent<CannonController>();
        m_bonus = this.gameObject.GetComponent<BonusManager>();
        m_vungle = this.gameObject.GetComponent<VungleController>();
        m_winEvents = this.gameObject.GetComponent<PostLevelEventController>();
        // The event is static, so the matching removal in OnDestroy keeps a destroyed controller
        // from receiving ad callbacks.
        VungleController.OnAdvertEnd += OnAdComplete;

        m_castle = Utils.SafeGetComponent<CastleController>( "CastleRoot" );
        m_camera = Utils.SafeGetComponent<CameraDrag>( "Main Camera" );
        m_princess = Utils.SafeGetComponent<Princess>( "Princess" );
        m_background = Utils.SafeGetComponent<BackgroundController>( "Background" );
        
        // Must follow the GetComponent calls, because the difficulty setter uses m_settings. Must
        // precede the level-select setup, which reads m_difficulty.
        Load();

        m_decreaseDifficultyButton = GameObject.Find( "DecreaseDifficultyButton" ).GetComponent<UIButton>();
        m_increaseDifficultyButton = GameObject.Find( "IncreaseDifficultyButton" ).GetComponent<UIButton>();
        m_levelLabel = GameObject.Find( "LevelLabel" ).GetComponent<UILabel>();

        m_levelSelect.OnLevelChanged = SetDifficulty;

        // The intro plays only when a cinematic is assigned and the save lacks the "SeenFtue"
        // flag.
        bool seenFtue = !( m_IntroCinematic != null && !m_save.HasSeenFlag( "SeenFtue" ) );

        if ( !seenFtue )
        {
            m_IntroCinematic.SetActive( true );
            Cinematic.OnComplete += () =>
            {
                m_levelSelect.SetCurrentLevel( m_difficulty, GetMaxDifficultyUnlocked(), () =>
                {
                    m_ui.ShowFTUEPanel( GameUI.FTUE_TYPE.PRINCE );
                    OnInitDone();
                } );
                // The flag is saved only after the cinematic finishes, so quitting during the
                // intro shows it again on the next launch.
                m_save.SetSeenFlag( "SeenFtue", true );
                m_save.Save();
            };
        }
        else
        {
            // On later launches the retention bonus check runs first, with OnInitDone passed as
            // its completion callback.
            m_levelSelect.SetCurrentLevel( m_difficulty, GetMaxDifficultyUnlocked(), () =>
            {
                // all finished!
                this.GetComponent<RetentionBonus>().ConditionallyShowReward( OnInitDone );
            } );
        }

        TimeOfDay.OnDayBreak += OnDayBreak;
        TimeOfDay.OnNightFall += OnNightFall;
    }

    void OnDestroy()
    {
        VungleController.OnAdvertEnd -= OnAdComplete;
        TimeOfDay.OnDayBreak -= OnDayBreak;
        TimeOfDay.OnNightFall -= OnNightFall;
    }

    /// <summary>
    /// Last setup step, reached only through the callbacks in Start; the background is initialised
    /// before the buttons are enabled.
    /// </summary>
    void OnInitDone()
    {
        ResumeDefaultMusic();
        m_background.Init();
        this.UpdateCastle();
        m_increaseDifficultyButton.isEnabled = CanIncreaseDifficulty();
        m_decreaseDifficultyButton.isEnabled = CanDecreaseDifficulty();
    }
    
    //
    // Save Load
    //
    public void Load()
    {
        m_save.Load( "Default", true );
        // Every component on this object with a LoadData method gets the loaded save;
        // DontRequireReceiver skips components that have no such method.
        this.gameObject.BroadcastMessage( "LoadData", m_save, SendMessageOptions.DontRequireReceiver );
        // Assigning through the property also loads m_brick for the saved difficulty.
        difficulty = m_save.GetProfile().m_currentDifficulty;
        m_castleType = m_save.GetProfile().m_currentCastle;
    }
    public void Save()
    {
    }

    //
    // Unlocks / going to next difficulty
    //
    public bool CanIncreaseDifficulty()
    {
        if (m_save.IsEverythingUnlocked())
        {
            return true;
        }

        // On a brick's last castle, the next level is castle 0 of the next difficulty; otherwise
        // it is the next castle of this brick. Any result above 0 (open or beaten) allows moving
        // on. Example: with 4 castles and m_castleType 3, this checks (difficulty+1, 0).
        if ( m_castleType + 1 >= m_brick.castles.Length )
            return GetProgression( difficulty + 1, 0 ) > 0;
        else
            return GetProgression( difficulty, m_castleType + 1 ) > 0;
    }

    public bool CanDecreaseDifficulty()
    {
        // Only the first level, difficulty 0 castle 0, has no level before it.
        return difficulty != 0 || m_castleType != 0;
    }

    /// <summary>
    /// Does no unlock check, so callers decide through CanIncreaseDifficulty first. Passing the
    /// last castle wraps to castle 0 of the next brick.
    /// </summary>
    public void IncreaseDifficulty()
    {
        m_castleType += 1;
        // move to the next brick type
        if ( m_castleType >= m_brick.castles.Length )
        {
            m_castleType = 0;
            difficulty++;
        }
        UpdateCastle();
    }
    public void DecreaseDifficulty()
    {
        m_castleType -= 1;
        if ( m_castleType < 0 )
        {
            // Stepping back from castle 0 lands on the previous brick's last castle. Difficulty
            // changes first so that m_brick.castles.Length below belongs to the new brick. At
            // difficulty 0 the brick stays the same and the position wraps to its last castle.
            if ( difficulty-1 < 0 )
                difficulty = 0;
            else
                difficulty--;
            m_castleType = m_brick.castles.Length-1;
        }
        UpdateCastle();
    }
    public void SetDifficulty( int newDifficulty )
    {
        // A jump from the map lands only on castle 0, and only when that castle is open or beaten;
        // otherwise the call is ignored.
        if ( GetProgression( newDifficulty, 0 ) > 0 )
        {
            difficulty = newDifficulty;
            m_castleType = 0;
            UpdateCastle();
        }
    }
    public int GetLevel()
    {
        // startLevel counts the castles in all earlier bricks, so levels are 1-based: startLevel 6
        // with castle 2 gives level 9.
        return m_brick.startLevel + m_castleType + 1;
    }

    //
    // Win Condition
    //
    public void WinLevel( Vector3 worldPos )
    {
        if ( !m_inGameOver )
        {
            // Recorded before IncreaseDifficulty, so the win and the saved current position refer
            // to the level just played.
            RecordWin( difficulty, m_castleType );

            AudioController.PlaySound( "Win_Level", 0 );
            
            // The reward comes from the level just won; the floating text shows it scaled by the
            // bonus income factor.
            long rewardCoins = GetLevelReward();
            FloatingText.ShowTextAtWorldPos( "+" + MoneyController.FormatNumber( rewardCoins * m_bonus.GetIncomeFactor() ), worldPos );
            m_money.EarnMoney( rewardCoins,true );

            m_save.Save();

            IncreaseDifficulty();

            // Receives the position after advancing, not the level that was beaten.
            m_winEvents.OnBeatLevel( m_difficulty, m_castleType );
        }
    }

    public long GetLevelReward()
    {
        // round(level^1.1 + 1): level 10 gives 12.59 + 1 = 13.59, which rounds to 14 coins. Die
        // takes this same amount.
        return (long)Math.Round( Mathf.Pow( GetLevel(), 1.1f ) + 1 );
    }

    public void UpdateCastle()
    {
        m_princess.Idle();
        m_cannon.Reset();
        m_castle.ClearCastle();

        // For example "level 9" on one line, then the brick name and "Part 3" for castle index 2.
        m_levelLabel.text = "level " + GetLevel() + "\n" + m_brick.name + " Part " + (m_castleType+1);

        m_increaseDifficultyButton.isEnabled = CanIncreaseDifficulty();
        m_decreaseDifficultyButton.isEnabled = CanDecreaseDifficulty();

        m_levelSelect.SetCurrentLevel( m_difficulty, GetMaxDifficultyUnlocked(), () =>
        {
            // Difficulties below 22 get mountains, the remaining configured bricks get the beach,
            // and generated bricks (index of at least GetNumNormalBricks) get the cosmic
            // background.
            if ( m_difficulty < 22 )
            {
                m_background.SetBackground( BackgroundController.BACKGROUND_TYPES.MOUNTAINS );
            }
            else if ( m_difficulty < m_settings.GetNumNormalBricks() )
            {
                m_background.SetBackground( BackgroundController.BACKGROUND_TYPES.BEACH );
            }
            else
            {
                m_background.SetBackground( BackgroundController.BACKGROUND_TYPES.COSMIC );
            }
        } );

        ResumeDefaultMusic();

        // Spawns the prefab in the current castle slot, which may be the brick's challenge castle.
        m_castle.SpawnCastle( m_brick.castles[m_castleType], difficulty );
    }
    /// <summary>
    /// Returns 0 for locked, 1 for open but not beaten, and 2 for beaten. The stored value counts
    /// castles beaten: with 2 stored, castles 0 and 1 give 2, castle 2 gives 1 and castle 3 gives
    /// 0.
    /// </summary>
    int GetProgression( int diff, int castle )
    {
        int retVal = 0;

        GameSettings.BrickType brick = m_settings.getBrickData( diff );

        // A missing brick stays locked even with everything unlocked, because the override below
        // also checks for null.
        if ( brick == null )
        {
            retVal = 0;
        }
        // The game has previous diff bricks recorded.
        else if( m_progression.ContainsKey( brick.name ) )
        {
            int val = m_progression[brick.name];
            // Already beaten
            if ( val > castle )
                retVal = 2;
            // Never beaten before! 
            else if ( val == castle )
                retVal = 1;
            // Hasn't started before
            else
                retVal = 0;
        }
        //The game has no previous data for this brick type
        else
        {
            // This is the first one, so unlock it!
            if ( diff == 0 )
            {
                // Querying an unrecorded brick can write an entry with 0 beaten, which may also
                // raise the saved max level. At difficulty 0 the first castle is always open.
                m_save.SetProgression( diff, brick.name, 0 );
                retVal = castle == 0 ? 1 : 0;
            }
            // If its the first castle, make sure they beat 
            // the last brick type before letting them start.
            else
            {
                // A new brick opens only when the previous brick's count reaches its full castle
                // count, including any challenge castle.
                GameSettings.BrickType prevBrickData = m_settings.getBrickData( diff - 1 );
                string prevBrick = prevBrickData.name;
                if ( m_progression.ContainsKey( prevBrick ) &&
                    m_progression[prevBrick] >= prevBrickData.castles.Length )
                {
                    m_save.SetProgression( diff, brick.name, 0 );
                    retVal = castle == 0 ? 1 : 0;
                }
                else
                {
                    retVal = 0;
                }
            }
        }

        // show all content if this is enabled, this will comp the level for the player
        // player can still play the level as per normal.
        if ( brick != null && m_save.IsEverythingUnlocked() )
            retVal = 2;
        
        return retVal;
    }

    /// <summary>
    /// Starts from the highest brick index written through SetProgression. With everything unlocked
    /// it is raised to at least GetNumNormalBricks, the index of the first generated brick.
    /// </summary>
    public int GetMaxDifficultyUnlocked()
    {
        int retVal = m_save.GetMaxLevelReached();
        
        if( m_save.IsEverythingUnlocked() )
        {
            int everything = m_settings.GetNumNormalBricks();
            if ( retVal < everything )
            {
                retVal = everything;
            }
        }
        
        return retVal;
    }

    /// <summary>
    /// Progress only grows here: the count becomes castle+1 unless it is already higher. For
    /// example, with 3 stored, a win on castle 1 leaves it at 3.
    /// </summary>
    void RecordWin( int diff, int castle )
    {
        string brick = m_settings.getBrickData( diff ).name;
        if ( m_progression.ContainsKey( brick ) )
        {
            if ( m_progression[brick] <= castle )
            {
                m_save.SetProgression( diff, brick, castle+1 );
            }
        }
        else
        {
            m_save.SetProgression( diff, brick, castle+1 );
        }

        m_save.GetProfile().m_currentDifficulty = diff;
        m_save.GetProfile().m_currentCastle = castle;

        WebAPI.UpdateHighScore( "Level", GetLevel() );
        this.gameObject.GetComponent<LeaderboardController>().UpdateLeaderboard( LeaderboardController.LeaderboardTypes.LEVEL_REACHED, GetLevel() );
    }

    // Die callbacks
    public void Die( string body="You Have Died!" )
    {
        if ( !m_inGameOver )
        {
            AudioController.playMusic( "GameOver" );
            m_inGameOver = true;

            m_princess.Defeated();

            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict[ "difficulty" ] = difficulty;
            dict[ "castle" ] = m_castleType;
            Track.Event( "Death", dict );

            // WaitForSeconds counts scaled time, so multiplying by Time.timeScale below keeps the
            // laugh wait near 4 unscaled seconds at the timescale current then.
            Pause.TimeScale = 0.1f;
            int oldCastle = m_castleType;
            // Captured before any reset, so the continue offer can restore this position later.
            int oldProgression = GetProgression( m_difficulty, m_castleType );
            bool showContinueOptions = false;
            // Only on the highest brick reached, and without everything unlocked, does death send
            // the player back to castle 0 and reset that brick's count to 0. On earlier bricks the
            // position and progress are kept.
            if ( GetMaxDifficultyUnlocked() == m_difficulty && !m_save.IsEverythingUnlocked() )
            {
                showContinueOptions = true;
                m_castleType = 0;
                m_save.SetProgression( m_difficulty, m_brick.name, 0 );

                m_save.GetProfile().m_currentDifficulty = m_difficulty;
                m_save.GetProfile().m_currentCastle = m_castleType;
            }

            // money!
            long moneyLost = GetLevelReward();
            string loseCoins = string.Empty;
            // Coins are taken only if SpendMoney returns true; otherwise the game-over screen gets
            // an empty string.
            if ( m_money.SpendMoney( moneyLost ) )
                loseCoins = "- " + moneyLost.ToString() + " coins";
            m_save.Save();

            float laughDelay = 4.0f * Time.timeScale;

            m_camera.PanToPosition( m_cannon.GetCannonPos(), 1.0f, m_camera.m_minSize );

            m_gameOverScreen.StartGameOver( loseCoins );
            GameUI.TweenObjectIn( m_gameOverScreen.GetComponent<UIPanel>() );

            StartCoroutine( DeathStartCoroutine( laughDelay, oldCastle, oldProgression, showContinueOptions ) );
        }
    }

    IEnumerator DeathStartCoroutine( float delay, int oldCastle, int oldProgression, bool showContinueOptions )
    {
        AudioController.PlaySound( "Prince_Laugh", 0 );
        yield return new WaitForSeconds( delay );
        
        Pause.PauseGame( "GameOver" );
        // Continue options appear only when Die actually moved the player back. Buying the pass
        // calls RecordWin(oldCastle - 1), which marks every earlier castle beaten and restores the
        // position. For example, dying on castle 2 stores 2 beaten and resumes at castle 2.
        m_gameOverScreen.ShowButtons( showContinueOptions && m_castleType < oldCastle, ( boughtPass ) =>
        {
            if ( boughtPass )
            {
                RecordWin( m_difficulty, oldCastle - 1 );
                m_castleType = oldCastle;

                m_save.GetProfile().m_currentDifficulty = m_difficulty;
                m_save.GetProfile().m_currentCastle = m_castleType;
            }
            m_save.Save();

            // Runs after the save, whichever choice was made.
            StartCoroutine( DeathEndCoroutine() );
        }, m_brick.name + " Part 1", m_brick.name + " Part " + ( oldCastle + 1 ) );
    }

    IEnumerator DeathEndCoroutine()
    {
        Pause.UnPauseGame( "GameOver" );
        
        m_camera.PanToPosition( new Vector3( 0, 14, -10 ), 1.0f, m_camera.m_minSize );

        GameUI.TweenObjectOut( m_gameOverScreen.GetComponent<UIPanel>() );

        yield return new WaitForSeconds( 0.5f * Time.timeScale );
        
        // Normal speed returns only after the panel has tweened out and the short wait has passed;
        // OnContinue then clears the guard and rebuilds the level.
        Pause.TimeScale = 1.0f;
        ResumeDefaultMusic();
        OnContinue();
        m_castle.VictoryCelebration();
    }

    public void OnContinue()
    {
        m_inGameOver = false;
        UpdateCastle();
    }

    public void ResetGame()
    {
        // The handler receives the popup's OK or Cancel result.
        GenericPopup.OnPopupClosed += OnAcceptResetGame;

        GenericPopup.ShowOkCancelPopup( "Are you Sure?", "Resetting your game will clear all data.\n\nIf you've purchased the Indie Love Bundle, you will be able to reactivate it for free in the shop." );
    }

    void OnAcceptResetGame(bool accepted)
    {
        if ( accepted )
        {
            // Reset before the scene reloads; the next Start loads the cleared profile from disk.
            difficulty = 0;
            m_castleType = 0;
            m_save.ClearSave();
            Application.LoadLevel( Application.loadedLevel );
        }
    }

    public void GrantChestReward( Vector3 worldPos )
    {
        // For example, the default factor 10 at level 7 gives round(70 / 2) = 35 coins.
        long reward = (long)Math.Round( m_rewardFactor * GetLevel() / 2.0f );
        CoinSpawner.SpawnCoins( (int)reward, worldPos );
        FloatingText.ShowTextAtWorldPos( "+" + MoneyController.FormatNumber( reward * m_bonus.GetIncomeFactor() ), worldPos );
        m_money.EarnMoney( reward, true );

        m_save.Save();
    }

    //
    // Cannon
    //
    public void FireSpecialAmmo( string type )
    {
        m_cannon.FireSpecialAmmo( type );
    }
    public Vector3 GetCannonPos()
    {
        return m_cannon.GetCannonPos();
    }

    //
    // Other Unlocks
    //
    public void UnlockEverything()
    {
        // IsEverythingUnlocked reads this flag, which makes GetProgression report every existing
        // brick as beaten and raises the max difficulty.
        m_save.GetProfile().m_everythingUnlocked = true;

        m_bonus.AddBonus( BonusManager.INDIE_LOVE_BUNDLE );

        m_increaseDifficultyButton.isEnabled = CanIncreaseDifficulty();
        m_decreaseDifficultyButton.isEnabled = CanDecreaseDifficulty();
        m_levelSelect.SetCurrentLevel( m_difficulty, GetMaxDifficultyUnlocked(), null );
        
        m_save.Save();
        
        // The shop is refreshed only when its window can be found in the scene.
        GameObject shopObj = GameObject.Find( "ShopWindow" );
        if ( shopObj )
        {
            shopObj.GetComponent<ShopDialog>().UpdateVisibility();
        }
    }

    public void ShowAd()
    {
        GenericPopup.ShowPopup( "Oops!", "Watching ads is not currently supported on this platform" );
    }

    /// <summary>
    /// Called through the static VungleController.OnAdvertEnd event that Start subscribes to.
    /// </summary>
    void OnAdComplete(bool wasWatched)
    {
        var dict = new System.Collections.Generic.Dictionary<string, object>();
        dict[ "completedAd" ] = wasWatched;
        Track.Event( "OnAdWatched", dict );
        if (wasWatched)
        {
            m_bonus.AddBonus( BonusManager.VUNGLE_BONUS );
        }
        else
        {
            GenericPopup.ShowPopup( "Naughty Naughty", "You need to watch the video all the way through to get the bonus!" );
        }
    }

    /// <summary>
    /// Music follows day/night changes unless the game-over music is playing.
    /// </summary>
    void OnDayBreak()
    {
        if ( !m_inGameOver )
        {
            ResumeDefaultMusic();
        }
    }

    void OnNightFall()
    {
        if ( !m_inGameOver )
        {
            ResumeDefaultMusic();
        }
    }

    /// <summary>
    /// Does nothing without a background; night and day tracks exist only for beach and mountains,
    /// and cosmic uses one track for both.
    /// </summary>
    public void ResumeDefaultMusic()
    {
        if ( m_background != null)
        {
            switch( m_background.Current )
            {
                case BackgroundController.BACKGROUND_TYPES.BEACH:
                    if ( TimeOfDay.IsDay )
                    {
                        AudioController.playMusic( "Beach_Day" );
                    }
                    else
                    {
                        AudioController.playMusic( "Beach_Night" );
                    }
                    break;
                case BackgroundController.BACKGROUND_TYPES.MOUNTAINS:
                    if ( TimeOfDay.IsDay )
                    {
                        AudioController.playMusic( "Day" );
                    }
                    else
                    {
                        AudioController.playMusic( "Night" );
                    }
                    break;
                case BackgroundController.BACKGROUND_TYPES.COSMIC:
                    AudioController.playMusic( "Cosmic" );
                    break;
            }
        }
    }
}
