/*
 * Plays whole scenes through Play's command runner and checks daily returns, aiming, firing,
 * upgrades, brick damage, winning, losing and moving between levels. Days are faked by moving
 * lastPlayDate back and saving before a Restart, which reloads the scene from the saved profile;
 * waits, hits and pushes then step the simulation. The class has no Dispose, so tests that check
 * Engine.Errors assert it empty themselves.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class GameplayTests
{
    /// <summary>
    /// Every live Projectile; tests take the last element as the newest shot and compare counts
    /// before and after a wait.
    /// </summary>
    static Projectile[] Balls() { return UnityEngine.Object.FindObjectsOfType<Projectile>(); }
    static bool Enabled(string path) { return Play.Get<UIButton>(path).isEnabled; }

    // Back after a day: the first day's coins; on the third day in a row bubble ammo, picked with the test seed.
    [Fact]
    public void ReturningAfterADayShowsTheDailyBonusAndPaysItOnClose()
    {
        Play play = Play.Started();
        // Moving lastPlayDate 30 h back and saving before Restart makes the reload count as a
        // return on the next day.
        Play.Save.lastPlayDate = DateTime.Now.AddHours(-30).Ticks;
        Play.Save.Save();
        play.Restart();
        Assert.Equal("Thanks for returning! You've come back for 1 days in a row. Here's your reward!", Play.Text("DailyBonusPanel/Body"));
        Assert.Equal(" + 5", Play.Text("DailyBonusPanel/AmountLabel"));
        Assert.Equal("coin_large", Play.Get<UISprite>("DailyBonusPanel/RewardSprite").spriteName);
        // The panel pauses the game; the payout lands once it is closed, as the 5 coins after the
        // wait show.
        Assert.Equal(0f, Time.timeScale);
        play.Run("click DailyBonusPanel/CloseButton", "wait 4");
        Assert.Equal(5, Play.Profile.m_currentMoney);

        // With two days already counted, another return 30 h later makes day three, whose reward
        // is bubble ammo rather than coins.
        Play.Save.daysRetained = 2;
        Play.Save.lastPlayDate = DateTime.Now.AddHours(-30).Ticks;
        Play.Save.Save();
        play.Restart();
        Assert.Equal("bubble_ammo", Play.Get<UISprite>("DailyBonusPanel/RewardSprite").spriteName);
        play.Run("click DailyBonusPanel/CloseButton", "wait 4");
        Assert.False(Play.Active("DailyBonusPanel"));
        Assert.Equal("5", Play.Text("BubbleAmmoLabel"));
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(Engine.Errors);
        // The final restart reloads from the save, showing the ammo was stored and the streak now
        // stands at 3.
        play.Restart();
        Assert.Equal(5, Play.Profile.m_ammo["Bubble"]);
        Assert.Equal(3, Play.Profile.m_daysRetained);
    }

    [Fact]
    public void TheStreakPaysCoinsByTheHighestBrickAndResetsPast48Hours()
    {
        Play play = Play.Started();
        // Highest brick 3 with a 47 h gap: the streak becomes 2 days and pays 40 coins, against 5
        // at brick 0 in the test above.
        Play.Save.SetProgression(3, "Stone", 0);
        Play.Save.daysRetained = 1;
        Play.Save.lastPlayDate = DateTime.Now.AddHours(-47).Ticks;
        Play.Save.Save();
        play.Restart();
        Assert.Contains("back for 2 days", Play.Text("DailyBonusPanel/Body"));
        Assert.Equal(" + 40", Play.Text("DailyBonusPanel/AmountLabel"));
        play.Run("click DailyBonusPanel/CloseButton");
        Assert.Equal(40, Play.Profile.m_currentMoney);

        // A 19 h gap is too short for a new day: no panel, and the streak stays 2.
        Play.Save.lastPlayDate = DateTime.Now.AddHours(-19).Ticks;
        Play.Save.Save();
        play.Restart();
        Assert.False(Play.Active("DailyBonusPanel"));
        Assert.Equal(2, Play.Profile.m_daysRetained);

        // A 49 h gap is past the 48 h window: the streak resets to 0 with no panel and no change
        // to coins.
        Play.Save.lastPlayDate = DateTime.Now.AddHours(-49).Ticks;
        Play.Save.Save();
        play.Restart();
        Assert.False(Play.Active("DailyBonusPanel"));
        Assert.Equal(0, Play.Profile.m_daysRetained);
        Assert.Equal(40, Play.Profile.m_currentMoney);
    }

    [Fact]
    public void SlidingTheAimTurnsTheBarrelAndAimAssistDrawsTheArc()
    {
        Play play = Play.Started();
        BaseCannon cannon = Play.Get<BaseCannon>("Default(Clone)");
        LineRenderer line = cannon.GetComponent<LineRenderer>();
        Assert.True(Play.Active("AimArrow"));
        Assert.True(line.enabled);
        // Aim assist draws the arc as 50 line points, the first one at the cannon's first spawn
        // point.
        Assert.Equal(50, line.positions.Length);

        // The slider maps 0 to 1 linearly onto m_minAngle to m_maxAngle; at 0.8 the barrel's right
        // axis points along (cos a, -sin a), and first use hides the hint arrow and saves a flag.
        play.Run("slide AimSlider 0.8");
        Assert.False(Play.Active("AimArrow"));
        Assert.True(Play.Save.HasSeenFlag("Cannon_Aim_Used"));
        float angle = Mathf.Lerp(cannon.m_minAngle, cannon.m_maxAngle, 0.8f);
        Assert.Equal(new Vector3(Mathf.Cos(angle), -Mathf.Sin(angle), 0), cannon.m_barrel.transform.rotation * Vector3.right);
        Assert.Equal(cannon.m_spawnTransforms[0].position, line.positions[0]);
        Vector3 end = line.positions[49];
        play.Run("slide AimSlider 0");
        angle = cannon.m_minAngle;
        Assert.Equal(new Vector3(Mathf.Cos(angle), -Mathf.Sin(angle), 0), cannon.m_barrel.transform.rotation * Vector3.right);
        Assert.NotEqual(end, line.positions[49]);

        play.Run("click AimAssistButton");
        Assert.False(line.enabled);
        // Default 1 is passed, so reading 0 shows the off state was stored.
        Assert.Equal(0, PlayerPrefs.GetInt("Aim_Assist", 1));
        play.Run("slide AimSlider 0.5");
        // With assist off, later aiming does not turn the arc back on.
        Assert.False(line.enabled);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheCannonFiresEveryRateSecondsOneBallPerSpawnPoint()
    {
        Play play = Play.Started();
        // At full slide the shot goes almost straight up: speed 15 with y above 14.9.
        play.Run("slide AimSlider 1");
        int count = Balls().Length;
        play.Run("wait 2");
        Projectile[] balls = Balls();
        // The base interval of 2 s gives exactly one new ball in a 2 s wait.
        Assert.Equal(count + 1, balls.Length);
        Rigidbody2D ball = balls[balls.Length - 1].rigidbody2D;
        Assert.Equal(15, ball.velocity.magnitude, 3);
        Assert.True(ball.velocity.y > 14.9f);
        Assert.Equal(1, ball.mass);

        Play.Money(3000);
        // 3000 is exactly Multi's price; its three spawn points then add three balls per shot.
        play.Run("click ShopButton", "click MultiButton", "click ShopWindow/CloseButton", "wait 0.1");
        count = Balls().Length;
        play.Run("wait 2");
        Assert.Equal(count + 3, Balls().Length);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void UpgradesShapeTheNextShot()
    {
        Play play = Play.Started();
        Play.Money(5000);
        // One speed and one size level, then ten rate levels: 2 - 10 × 0.075 = 1.25 s between
        // shots.
        play.Run("click UpgradesButton", "click SpeedButton", "click SizeButton");
        for (int i = 0; i < 10; i++)
        {
            play.Run("click RateButton");
        }
        // This click closes the panel, unpausing the game before the wait.
        play.Run("click UpgradesButton", "wait 2");
        Projectile[] balls = Balls();
        Rigidbody2D ball = balls[balls.Length - 1].rigidbody2D;
        // The speed level lifts launch speed from 15 to 16.25; the size level gives mass 1.2 and
        // scale 0.525.
        Assert.Equal(16.25f, ball.velocity.magnitude, 3);
        Assert.Equal(1.2f, ball.mass, 3);
        Assert.Equal(0.525f, ball.transform.localScale.x, 3);
        int count = balls.Length;
        play.Run("wait 5");
        // At 1.25 s per shot, 5 s holds four shots, or five depending on where the wait starts in
        // the cycle.
        Assert.InRange(Balls().Length - count, 4, 5);
    }

    [Fact]
    public void HitsDamageFlashAndBreakBricksButNeverThePrince()
    {
        Play play = Play.Started();
        Brick brick = Play.Get<Brick>("Brick1");
        SpriteRenderer sprite = brick.GetComponent<SpriteRenderer>();
        SpriteRenderer crack = Play.Get<SpriteRenderer>("Brick1/Crack");
        ParticleSystem smoke = Play.Get<ParticleSystem>("Smoke");
        bool broken = false;
        brick.OnBroken += () => broken = true;

        // A hit of 8 leaves 2.5, swaps in the _hit sprites and plays Block_Hit; 0.2 s later the
        // plain damaged sprites return.
        play.Run("hit Brick1 8");
        Assert.Equal(2.5f, brick.m_durability, 3);
        Assert.Equal("Straw_damaged_hit", sprite.sprite.name);
        Assert.Equal("crack_damaged_hit", crack.sprite.name);
        Assert.True(Play.Playing("Block_Hit"));
        play.Run("wait 0.2");
        Assert.Equal("Straw_damaged", sprite.sprite.name);
        Assert.Equal("crack_damaged", crack.sprite.name);

        int puffs = smoke.particleCount;
        // The second hit breaks the brick, but removal is delayed: still there at 0.15 s, gone
        // with OnBroken raised and more smoke by 0.3 s.
        play.Run("hit Brick1 8", "wait 0.15");
        Assert.True(Play.Active("Brick1"));
        Assert.False(broken);
        play.Run("wait 0.15");
        Assert.False(Play.Active("Brick1"));
        Assert.True(broken);
        Assert.True(smoke.particleCount > puffs);

        Brick prince = Play.Get<Brick>("Prince");
        float durability = prince.m_durability;
        // The Prince takes no durability damage; even a hit of 50 only drops the rage bar by 0.1,
        // to 0.9.
        play.Run("hit Prince 50");
        Assert.Equal(0.9f, Play.Get<UISlider>("RageSlider").value, 3);
        Assert.True(Play.Playing("Prince_Hit"));
        play.Run("wait 1");
        Assert.Equal(durability, prince.m_durability);
        Assert.True(Play.Active("Prince"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ASoftTouchDoesNothing()
    {
        Play play = Play.Started();
        Brick brick = Play.Get<Brick>("Brick2");
        // A hit of strength 1 is too soft to count: durability stays 10.5 and the sprite stays
        // undamaged.
        play.Run("hit Brick2 1");
        Assert.Equal(10.5f, brick.m_durability, 3);
        Assert.Equal("Straw", brick.GetComponent<SpriteRenderer>().sprite.name);
    }

    [Fact]
    public void PushingThePrinceDownWinsTheLevel()
    {
        Play play = Play.Started();
        // Run returns the output lines, here holding the floating +2 coin text.
        List<string> lines = play.Run("push Prince 0 -6");
        Assert.Contains("Effects/FloatingText/FloatingLabel(Clone): +2", lines);
        Assert.True(Play.Playing("Win_Level"));
        Assert.Equal(2, Play.Profile.m_currentMoney);
        // The win raises Straw's progression to 1 and the label to level 2; the next castle
        // replaces the old one within 0.1 s.
        Assert.Equal(1, Play.Profile.m_progression["Straw"]);
        Assert.Equal(0, Play.Profile.m_currentCastle);
        Assert.Equal("level 2\nStraw Part 2", Play.Text("LevelLabel"));
        play.Run("wait 0.1");
        Assert.True(Play.Active("Castle2(Clone)/Prince"));
        Assert.False(Play.Active("Castle1(Clone)"));
        Assert.False(Play.Active("UpgradeArrow"));
        Assert.Empty(Engine.Errors);

        play.Restart();
        Assert.Equal(2, Play.Profile.m_currentMoney);
        Assert.Equal(1, Play.Profile.m_progression["Straw"]);
    }

    // Brick 23 (Coral) is the last normal brick; its part 2 holds a Mistress too.
    [Fact]
    public void TheLastNormalBrickLeadsToInfiniBricks()
    {
        Play play = Play.Started();
        // Part index 1 of brick 23 with difficulty 23 and castle 1 is level 72, Coral Part 2.
        Play.Save.SetProgression(23, "Coral", 1);
        Play.Profile.m_currentDifficulty = 23;
        Play.Profile.m_currentCastle = 1;
        Play.Save.Save();
        play.Restart();
        play.Run("wait 4");
        Assert.Equal("level 72\nCoral Part 2", Play.Text("LevelLabel"));
        // Winning Coral Part 2 opens the More Coming Soon popup and moves on to Part 3, level 73.
        play.Run("push Prince 0 -6", "wait 0.5");
        Assert.Equal("More Coming Soon!", Play.Text("GenericPopup/Window/Title"));
        Assert.True(Play.Active("UpgradeArrow"));
        Assert.Equal("level 73\nCoral Part 3", Play.Text("LevelLabel"));

        // Winning Part 3 leaves the normal bricks for InfiniBrick 1, level 74; the Cosmos scenery
        // is in place 3 s later and Coral's progression reads 3.
        play.Run("click GenericPopup/Window/OkButton", "wait 1", "push Prince 0 -6", "wait 1");
        Assert.Equal("level 74\nInfiniBrick 1 Part 1", Play.Text("LevelLabel"));
        Assert.Equal("Chapter Infinity\n\nComeuppance Cosmos", Play.Text("ChapterLabel"));
        play.Run("wait 3");
        Assert.True(Play.Active("Cosmos"));
        Assert.False(Play.Active("Beach"));
        Assert.Equal(3, Play.Profile.m_progression["Coral"]);
        Assert.Empty(Engine.Errors);
    }

    static void WinThenWaitForABullet(Play play)
    {
        // Wins level 1 and waits, so that a Bullet(Clone) exists for the collide command that
        // follows.
        play.Run("push Prince 0 -6", "wait 1", "click FtueBullet/OkButton", "wait 1");
    }

    [Fact]
    public void ABulletReachingThePrincessLosesTheLevel()
    {
        Play play = Play.Started();
        WinThenWaitForABullet(play);
        Play.Money(100);
        // Losing on the newest level: GameOver plays, 2 coins are taken (100 to 98), Straw's
        // progression drops to 0 and time runs at 0.1 while the camera pans.
        play.Run("collide Bullet(Clone) Princess");
        Assert.True(Play.Playing("GameOver"));
        Animator princess = Play.Get<Animator>("Princess");
        Assert.Contains("Defeat", princess.triggers);
        // Cleared so the check after the reset can expect exactly one trigger.
        princess.triggers.Clear();
        Assert.Equal("Death", Amplitude.Instance.events[Amplitude.Instance.events.Count - 1].Key);
        Assert.Equal("- 2 coins", Play.Text("GameOverPanel/CoinLabel"));
        Assert.Equal(98, Play.Profile.m_currentMoney);
        Assert.Equal(0, Play.Profile.m_progression["Straw"]);
        Assert.Equal(0.1f, Time.timeScale);
        Assert.True(Play.Active("GameOverPanel"));
        play.Run("wait 1");
        Assert.True(GameObject.Find("Main Camera").transform.position.x > 5);

        // 4.8 s after the loss the level is back to Straw Part 1, the princess gets Reset, and
        // time and the panel return to normal.
        play.Run("wait 3.8");
        Assert.Equal("level 1\nStraw Part 1", Play.Text("LevelLabel"));
        Assert.Equal(new string[] { "Reset" }, princess.triggers);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Play.Active("GameOverPanel"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void DyingBelowTheHighestBrickKeepsTheProgressAndNoCoinsAreTaken()
    {
        Play play = Play.Started();
        // Wood progression 0 makes brick 1 the highest, so dying on Straw Part 2 is below it.
        Play.Save.SetProgression(1, "Wood", 0);
        WinThenWaitForABullet(play);
        Play.Money(1);
        int deaths = Amplitude.Instance.events.FindAll(e => e.Key == "Death").Count;
        // Two collisions in a row record only one death.
        play.Run("collide Bullet(Clone) Princess", "collide Bullet(Clone) Princess");
        Assert.Equal(deaths + 1, Amplitude.Instance.events.FindAll(e => e.Key == "Death").Count);
        // No coins are taken, the label is empty, and Straw's progression stays 1, so the level
        // after the wait is still Straw Part 2.
        Assert.Equal("", Play.Text("GameOverPanel/CoinLabel"));
        Assert.Equal(1, Play.Profile.m_currentMoney);
        Assert.Equal(1, Play.Profile.m_progression["Straw"]);
        play.Run("wait 5");
        Assert.Equal("level 2\nStraw Part 2", Play.Text("LevelLabel"));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void TheButtonsAndTheMapChooseOnlyUnlockedLevels()
    {
        Play play = Play.Started();
        // On the first level no step either way and no other map level is open.
        Assert.False(Enabled("IncreaseDifficultyButton"));
        Assert.False(Enabled("DecreaseDifficultyButton"));
        Assert.False(Enabled("WorldMap/Level2"));
        play.Run("push Prince 0 -6", "wait 1", "click FtueBullet/OkButton");
        // After the win the new level is the newest, so increase stays off.
        Assert.False(Enabled("IncreaseDifficultyButton"));

        // Stepping down to level 1 enables increase and disables decrease.
        play.Run("click DecreaseDifficultyButton", "wait 0.1");
        Assert.Equal("level 1\nStraw Part 1", Play.Text("LevelLabel"));
        Assert.True(Play.Active("Castle1(Clone)"));
        Assert.True(Enabled("IncreaseDifficultyButton"));
        Assert.False(Enabled("DecreaseDifficultyButton"));
        play.Run("click IncreaseDifficultyButton", "wait 0.1");
        Assert.Equal("level 2\nStraw Part 2", Play.Text("LevelLabel"));
        Assert.True(Play.Active("Castle2(Clone)"));

        // Sand at brick 22 makes WorldMap/Level23 the newest; clicking it jumps to level 68 with
        // the Beach scenery and the marker on that button.
        Play.Save.SetProgression(22, "Sand", 0);
        Play.Save.Save();
        play.Restart();
        play.Run("wait 4", "click WorldMap/Level23", "wait 1");
        Assert.Equal("level 68\nSand Part 1", Play.Text("LevelLabel"));
        Assert.Equal("Chapter 2\n\nBeatdown Beach", Play.Text("ChapterLabel"));
        play.Run("wait 3");
        Assert.True(Play.Active("Beach"));
        Assert.False(Play.Active("Mountains"));
        Assert.Equal(GameObject.Find("WorldMap/Level23").transform.position, GameObject.Find("WorldMap/Marker").transform.position);

        // Wood was never given progression here and Level2 leaves the level unchanged; Level1
        // (Straw) does move back, with the Mountains scenery.
        play.Run("click WorldMap/Level2", "wait 0.1");
        Assert.Equal("level 68\nSand Part 1", Play.Text("LevelLabel"));
        play.Run("click WorldMap/Level1", "wait 4");
        Assert.Equal("level 1\nStraw Part 1", Play.Text("LevelLabel"));
        Assert.True(Play.Active("Mountains"));
        Assert.Empty(Engine.Errors);
    }

    // Straw's fourth part is its challenge level; stepping back from Wood lands there.
    [Fact]
    public void StepsCrossFromBrickToBrick()
    {
        Play play = Play.Started();
        Play.Save.SetProgression(0, "Straw", 4);
        Play.Save.SetProgression(1, "Wood", 0);
        Play.Save.Save();
        play.Restart();
        play.Run("wait 4", "click WorldMap/Level2", "wait 0.1");
        Assert.Equal("level 5\nWood Part 1", Play.Text("LevelLabel"));
        // With Wood at part 0 this is the newest level, so increase is off until stepping down.
        Assert.False(Enabled("IncreaseDifficultyButton"));
        play.Run("click DecreaseDifficultyButton", "wait 0.1");
        Assert.Equal("level 4\nStraw Part 4", Play.Text("LevelLabel"));
        Assert.True(Enabled("IncreaseDifficultyButton"));
        play.Run("click IncreaseDifficultyButton", "wait 0.1");
        Assert.Equal("level 5\nWood Part 1", Play.Text("LevelLabel"));
        Assert.Empty(Engine.Errors);
    }
}
