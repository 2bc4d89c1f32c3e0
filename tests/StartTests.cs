/*
 * Checks the first start of a new save and a later start that continues it. The first test follows
 * the intro cinematic and the setup of level one. The second changes money, cannon, aim assist,
 * sound and ammo, saves, and restarts without deleting the save to see them restored.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void FirstStartPlaysTheIntroPausedThenSetsUpLevelOne()
    {
        Play play = new Play();
        // The save is written as soon as the game first starts, and time is paused while the intro
        // plays.
        Assert.NotEqual("", PlayerPrefs.GetString("SaveState_Default"));
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Play.Playing("Cinematic_Wedding"));
        // After 3.5 s the intro has moved on to its second frame.
        play.Run("wait 3.5");
        Assert.True(Play.Active("Cinematic/Frame2"));
        Assert.False(Play.Active("Cinematic/Frame1"));

        // One Cinematic click leaves the intro up and a second click closes it. The difficulty
        // button clicked meanwhile leaves the level at 1.
        play.Run("click IncreaseDifficultyButton", "click Cinematic");
        Assert.True(Play.Active("Cinematic"));
        play.Run("click Cinematic");
        Assert.False(Play.Active("Cinematic"));
        Assert.True(Play.Active("FtuePrince"));
        Assert.Equal("Chapter 1\n\nVengeance Valley", Play.Text("ChapterLabel"));
        Assert.Equal("level 1\nStraw Part 1", Play.Text("LevelLabel"));
        Assert.True(Play.Active("Mountains"));
        Assert.False(Play.Active("Beach"));
        Assert.True(Play.Active("Castle1(Clone)/Prince"));
        Assert.True(Play.Playing("Day"));
        Assert.True(Play.Save.HasSeenFlag("SeenFtue"));

        // The chapter panel is gone after 3.5 s, and closing the Prince tip unpauses the game.
        play.Run("wait 3.5");
        Assert.False(Play.Active("ChapterPanel"));
        play.Run("click FtuePrince/OkButton");
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void ASecondStartContinuesTheSavedGame()
    {
        Play play = Play.Started();
        Play.Money(5000);
        play.Run("push Prince 0 -6", "wait 1", "click ShopButton", "click MultiButton", "click ShopWindow/CloseButton",
            "click AimAssistButton", "click OptionsButton", "click MuteButton");
        Play.Get<SpecialAmmoController>("GameScripts").AddAmmo("Ice", 3);
        // The save is written explicitly, because Restart keeps the save file, unlike a new Play.
        Play.Save.Save();

        play.Restart();
        Assert.False(Play.Active("Cinematic"));
        // The money, cannon, ice ammo, aim assist, mute and seen tip all come back from the save.
        Assert.Equal(2002, Play.Profile.m_currentMoney);
        Assert.Equal("level 1\nStraw Part 1", Play.Text("LevelLabel"));
        Assert.True(Play.Get<UIButton>("IncreaseDifficultyButton").isEnabled);
        Assert.Equal("Multi", Play.Save.CannonName);
        Assert.Equal("3", Play.Text("IceAmmoLabel"));
        Assert.False(GameUI.AIM_ASSIST);
        Assert.Equal(0f, AudioListener.volume);
        Assert.True(Play.Save.HasSeenFlag("Ftue_Seen_PRINCE"));
    }
}
