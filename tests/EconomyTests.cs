/*
 * Drives the scene through Play's scripted commands (clicks, key presses, waits, hits and pushes)
 * and checks coins, labels, cannon fields and saved profile data for upgrades, cannon purchases,
 * special ammo, overlays, rage, bonuses and challenge levels. Each test starts from Play.Started,
 * sets coins with Play.Money and asserts on state after each Run, while Restart shows what
 * survives a reload from the save. Dispose runs after every test, so an error held in
 * Engine.Errors fails the test that left it.
 */
using UnityEngine;
using Xunit;

public class EconomyTests : System.IDisposable
{
    /// <summary>
    /// xUnit calls Dispose after each test on that test's own instance, so an error left in
    /// Engine.Errors fails the test even when all its asserts passed.
    /// </summary>
    public void Dispose()
    {
        Assert.Empty(Engine.Errors);
    }

    static double Coins { get { return Play.Profile.m_currentMoney; } }
    static bool Enabled(string path) { return Play.Get<UIButton>(path).isEnabled; }
    /// <summary>
    /// Takes the first BaseCannon found, so these checks depend on exactly one cannon being in the
    /// scene, including right after a cannon switch.
    /// </summary>
    static BaseCannon Cannon { get { return Object.FindObjectsOfType<BaseCannon>()[0]; } }
    static BonusManager Bonus { get { return Play.Get<BonusManager>("GameScripts"); } }

    [Fact]
    public void UpgradingTheCannonCostsCoinsAndRaisesTheLevel()
    {
        Play play = Play.Started();
        Play.Money(100);
        play.Run("click UpgradesButton");
        // Opening the upgrades panel pauses the game; the second click on UpgradesButton at the
        // end closes it and puts timeScale back to 1.
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("3 To Upgrade", Play.Text("RateLabel"));
        Assert.Equal("75 To Upgrade", Play.Text("IncomeLabel"));
        play.Run("click RateButton", "click IncomeButton");
        // Both upgrades were affordable: 100 - 3 - 75 leaves 22, and each price rises afterwards,
        // 3 to 7 and 75 to 104.
        Assert.Equal(100 - 3 - 75, Coins);
        Assert.Equal("7 To Upgrade", Play.Text("RateLabel"));
        Assert.Equal("104 To Upgrade", Play.Text("IncomeLabel"));
        // One of twenty rate levels fills the bar to 1/20 = 0.05; the spawn interval drops 0.075
        // per level, from 2 to 1.925 s; one income level lifts the income factor to 1.1.
        Assert.Equal(0.05f, Play.Get<UIProgressBar>("RateSlider").value, 4);
        Assert.Equal(1.925f, Cannon.m_spawnFrequency, 4);
        Assert.Equal(1.1f, Bonus.GetIncomeFactor(), 4);
        Assert.True(Play.Save.HasSeenFlag("UpgradedCannon"));
        Assert.Equal(1, Play.Save.GetCannonSave("Default").m_levels["income"]);
        play.Run("click UpgradesButton");
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void AnUnaffordableUpgradeChangesNothingAndAMaxedOneIsDisabled()
    {
        Play play = Play.Started();
        Play.Money(2);
        play.Run("click UpgradesButton", "click RateButton");
        // With 2 coins the 3-coin rate upgrade is refused with no side effects: coins, label,
        // interval and saved level all keep their start values.
        Assert.Equal(2, Coins);
        Assert.Equal("3 To Upgrade", Play.Text("RateLabel"));
        Assert.Equal(2f, Cannon.m_spawnFrequency);
        Assert.Equal(0, Play.Save.GetCannonSave("Default").m_levels["rate"]);

        Play.Money(100000);
        // 21 clicks against a cap of 20: the last lands on a disabled button and leaves the level
        // at 20.
        for (int i = 0; i < 21; i++)
        {
            play.Run("click RateButton");
        }
        Assert.Equal(20, Play.Save.GetCannonSave("Default").m_levels["rate"]);
        Assert.Equal("Maxed", Play.Text("RateLabel"));
        Assert.False(Enabled("RateButton"));
        Assert.Equal(1f, Play.Get<UIProgressBar>("RateSlider").value);
        // Twenty levels at 0.075 each take the interval from 2 to 2 - 1.5 = 0.5 s, and the bar
        // reads full.
        Assert.Equal(0.5f, Cannon.m_spawnFrequency);
    }

    [Fact]
    public void CannonsAreBoughtOnceThenSwitchedForFreeAndSaved()
    {
        Play play = Play.Started();
        Play.Money(3500);
        play.Run("click ShopButton");
        Assert.Equal("3000", Play.Text("MultiButton/Container/CostLabel"));
        play.Run("click MultiButton");
        // 3500 - 3000 for the Multi cannon leaves 500; Multi becomes current with three spawn
        // points, and its shop button turns off once owned.
        Assert.Equal(500, Coins);
        Assert.Equal("Multi", Play.Save.CannonName);
        Assert.Equal(3, Cannon.m_spawnTransforms.Length);
        Assert.Equal("Unlocked", Play.Text("MultiButton/Container/CostLabel"));
        Assert.False(Enabled("MultiButton"));

        // The rate upgrade is bought while Multi is current, so it costs 3 (497 left) and is saved
        // under Multi; switching to Default shows Default's own level-0 price again.
        play.Run("click ShopWindow/CloseButton", "click UpgradesButton", "click RateButton", "click DefaultCannonButton");
        Assert.Equal(497, Coins);
        Assert.Equal("Default", Cannon.m_name);
        Assert.Equal("3 To Upgrade", Play.Text("RateLabel"));
        Assert.True(Enabled("MultiCannonButton"));
        Assert.False(Enabled("BigCannonButton"));
        play.Run("click SpeedButton");

        // After the restart the save keeps Default as current and each cannon's own levels; coins
        // fall from 497 to 490 across the speed click and the switch back to Multi.
        play.Restart();
        Assert.Equal("Default", Play.Save.CannonName);
        Assert.Equal(1, Play.Save.GetCannonSave("Default").m_levels["speed"]);
        Assert.Equal(1, Play.Save.GetCannonSave("Multi").m_levels["rate"]);
        play.Run("click UpgradesButton", "click MultiCannonButton");
        Assert.Equal("Multi", Cannon.m_name);
        Assert.Equal(490, Coins);
    }

    [Fact]
    public void GatlingIsNeverSoldAndBigNeedsTheCoins()
    {
        Play play = Play.Started();
        Play.Money(2999);
        play.Run("click ShopButton", "click BigButton", "click GatlingButton");
        // Coins stay 2999: Big is refused for lack of coins and Gatling is not for sale, so
        // Default stays current and no popup opens.
        Assert.Equal(2999, Coins);
        Assert.Equal("Default", Play.Save.CannonName);
        Assert.Equal("Not Available", Play.Text("GatlingButton/Container/GatlingCostLabel"));
        Assert.False(Enabled("GatlingButton"));
        Assert.False(Play.Active("GenericPopup"));

        // An earlier attempted purchase re-enables the button; it still sells nothing here.
        PlayerPrefs.SetInt("IAP_owned_gatling_gun", 1);
        // The shop is closed and reopened so its labels show the flag just stored in PlayerPrefs.
        play.Run("click ShopWindow/CloseButton", "click ShopButton");
        Assert.Equal("Activate?", Play.Text("GatlingButton/Container/GatlingCostLabel"));
        play.Run("click GatlingButton");
        Assert.Equal("In App Purchases aren't supported on this platform yet.", Play.Text("GenericPopup/Window/TextBox"));
        Assert.Equal("Default", Play.Save.CannonName);
        Assert.Null(Play.Save.GetCannonSave("Gatling"));
    }

    [Fact]
    public void SpecialAmmoIsBoughtSelectedAndFired()
    {
        Play play = Play.Started();
        Play.Money(12);
        play.Run("click ShopButton", "click AmmoTabButton", "click BuyIceButton", "click BuyIceButton");
        // Two ice packs at 5 coins each leave 2 of 12 and give 2 × 10 = 20 ammo; with 2 coins left
        // the buy button turns off.
        Assert.Equal(2, Coins);
        Assert.Equal("20", Play.Text("IceAmmoLabel"));
        Assert.False(Enabled("BuyIceButton"));
        play.Run("click RageTabButton");
        // The rage and specials tabs offer nothing to buy in this setup: labels read Not Available
        // and the buttons stay off.
        Assert.Equal("Not Available", Play.Text("OneHit10Label"));
        Assert.False(Enabled("BuyOneHit100Button"));
        play.Run("click SpecialsTabButton");
        Assert.Equal("Not Available", Play.Text("FundersUnlockLabel"));
        Assert.False(Enabled("FundersUnlockButton"));

        // Alpha1 selects ice; Space and the Fire button each fire one ice ball, 20 - 2 = 18, and
        // the current-ammo label follows the selected type.
        play.Run("click ShopWindow/CloseButton", "key Alpha1", "key Space", "click FireButton");
        Assert.Equal("18", Play.Text("CurrentAmmoLabel"));
        Assert.Equal("18", Play.Text("IceAmmoLabel"));
        Assert.True(Play.Active("IceProjectile(Clone)"));
        // Alpha2 selects bubble, of which there is none, so the current count reads 0 and firing
        // is disabled.
        play.Run("key Alpha2");
        Assert.Equal("0", Play.Text("CurrentAmmoLabel"));
        Assert.False(Enabled("FireButton"));

        // The restart shows the ice count is saved in the profile, not only held in the label.
        play.Restart();
        Assert.Equal("18", Play.Text("IceAmmoLabel"));
    }

    [Fact]
    public void AmmoIsNotSpentWhilePausedOrEmpty()
    {
        Play play = Play.Started();
        Play.Get<SpecialAmmoController>("GameScripts").AddAmmo("Ice", 1);
        // Space with the shop open fires nothing because the game is paused, so the single ice
        // ball is still there.
        play.Run("click ShopButton", "key Space");
        Assert.Equal("1", Play.Text("IceAmmoLabel"));
        // The first Space after closing fires it; the second finds none and the count stays 0, in
        // the label and in the profile.
        play.Run("click ShopWindow/CloseButton", "key Space", "key Space");
        Assert.Equal("0", Play.Text("IceAmmoLabel"));
        Assert.Equal(0, Play.Profile.m_ammo["Ice"]);
        Assert.False(Enabled("FireButton"));
        Assert.False(Enabled("IceAmmoButton"));
    }

    [Fact]
    public void AnOverlayBlocksHitsUntilItsProjectileBreaksIt()
    {
        Play play = Play.Started();
        // Probability 1 on the first special type together with difficulty 1 puts an overlay on
        // Brick1; the wait runs the level past its start and the click closes the bullet tutorial
        // popup.
        Play.Get<GameSettings>("GameScripts").m_specialTypes[0].probability = 1;
        Play.Save.SetProgression(0, "Straw", 4);
        Play.Controller.SetDifficulty(1);
        play.Run("wait 0.5", "click FtueBullet/OkButton");
        Brick brick = Play.Get<Brick>("Brick1");
        float full = brick.m_durability;
        Assert.True(Play.Active("Brick1/IceOverlay(Clone)"));
        Assert.True(brick.rigidbody2D.isKinematic);

        // While the overlay holds, a hit leaves durability full and plays the blocked sound, and
        // the brick stays kinematic.
        play.Run("hit Brick1");
        Assert.Equal(full, brick.m_durability);
        Assert.True(Play.Playing("Ice_Blocked"));
        SpecialAmmoController ammo = Play.Get<SpecialAmmoController>("GameScripts");
        ammo.AddAmmo("Bubble", 1);
        // A bubble ball fired at the ice overlay leaves it in place.
        play.Run("key Alpha2", "key Space", "wait 0.1", "hit Brick1/IceOverlay(Clone)");
        Assert.True(Play.Active("Brick1/IceOverlay(Clone)"));

        // 5 coins buy exactly one ice pack; that ice ball breaks the overlay and the brick can
        // move again.
        Play.Money(5);
        play.Run("click ShopButton", "click AmmoTabButton", "click BuyIceButton", "click ShopWindow/CloseButton");
        play.Run("key Alpha1", "key Space", "wait 0.1", "hit Brick1/IceOverlay(Clone)");
        Assert.False(Play.Active("Brick1/IceOverlay(Clone)"));
        Assert.True(Play.Playing("Ice_Break"));
        Assert.False(brick.rigidbody2D.isKinematic);
        // With the overlay gone, a hit of strength 5 lowers durability by 5.
        play.Run("hit Brick1 5", "wait 0.2");
        Assert.Equal(full - 5, brick.m_durability, 3);

        // OneHit is sold for real money only: granted here in test code.
        ammo.AddAmmo("OneHit", 1);
        // A single OneHit ball removes Brick2 within 0.3 s of its hit.
        play.Run("click OneHitAmmoButton", "key Space", "wait 0.1", "hit Brick2", "wait 0.3");
        Assert.False(Play.Active("Brick2"));
    }

    [Fact]
    public void NoOverlayBeforeTheEarliestDifficulty()
    {
        Play play = Play.Started();
        foreach (GameSettings.SpecialSettings special in Play.Get<GameSettings>("GameScripts").m_specialTypes)
        {
            special.probability = 1;
        }
        // Every special type is forced to probability 1, yet at the starting difficulty
        // UpdateCastle adds no overlay and the brick stays dynamic.
        Play.Controller.UpdateCastle();
        play.Run("wait 0.5");
        Assert.True(Play.Active("Brick1"));
        Assert.Empty(Object.FindObjectsOfType<SpecialOverlay>());
        Assert.False(Play.Get<Brick>("Brick1").rigidbody2D.isKinematic);
    }

    [Fact]
    public void HittingThePrinceFillsRageThatPowersUpTheCannon()
    {
        Play play = Play.Started();
        for (int i = 0; i < 9; i++)
        {
            // The rage bar counts down from 1: each Prince hit takes 0.1, so nine hits leave 0.1
            // and the button is still off.
            play.Run("hit Prince");
        }
        Assert.Equal(0.1f, Play.Get<UISlider>("RageSlider").value, 4);
        Assert.False(Enabled("RageButton"));
        // The click while disabled does nothing; the tenth hit empties the bar, enables the button
        // and starts its tween.
        play.Run("click RageButton", "hit Prince");
        Assert.Equal(0f, Play.Get<UISlider>("RageSlider").value);
        Assert.True(Enabled("RageButton"));
        Assert.True(Play.Get<TweenRotation>("RageButton").enabled);

        // This click starts rage: the tween stops, shots come every 0.1 s instead of 2 at scale
        // 0.75 instead of 0.5, and each ball weighs 4 and flies at 15 × 1.1 = 16.5.
        play.Run("click RageButton", "hit Prince", "hit Prince");
        Assert.True(Play.Playing("Rage_Start"));
        Assert.True(Play.Active("Main Camera/RageAnim(Clone)"));
        Assert.False(Play.Get<TweenRotation>("RageButton").enabled);
        Assert.Equal(0.1f, Cannon.m_spawnFrequency);
        Assert.Equal(0.75f, Cannon.m_spawnScale.x);
        Projectile[] balls = Object.FindObjectsOfType<Projectile>();
        Assert.Equal(4f, balls[balls.Length - 1].rigidbody2D.mass);
        Assert.Equal(15 * 1.1f, balls[balls.Length - 1].rigidbody2D.velocity.magnitude, 3);
        // During rage the bar refills: about half after 2 s, full after 4.1 s in all, when the
        // cannon is back to 2 s and 0.5.
        play.Run("wait 2");
        Assert.InRange(Play.Get<UISlider>("RageSlider").value, 0.4f, 0.6f);

        play.Run("wait 2.1");
        Assert.False(Play.Active("Main Camera/RageAnim(Clone)"));
        Assert.Equal(1f, Play.Get<UISlider>("RageSlider").value);
        Assert.False(Enabled("RageButton"));
        Assert.Equal(2f, Cannon.m_spawnFrequency);
        Assert.Equal(0.5f, Cannon.m_spawnScale.x);
    }

    [Fact]
    public void BonusesScaleEarningsAndPricesAndTimedOnesExpire()
    {
        Play play = Play.Started();
        // Both bonuses end 65 s of play time from now; after 1.1 s the label shows the Vungle
        // bonus as 50% with 01:04 left.
        Play.Profile.m_bonusEndTimes["Retired Bonus"] = Play.Save.GetPlayTime() + 65;
        Play.Profile.m_bonusEndTimes[BonusManager.VUNGLE_BONUS] = Play.Save.GetPlayTime() + 65;
        play.Run("wait 1.1");
        Assert.Equal("50% Bonus!\n01:04", Play.Text("BonusLabel"));
        play.Run("push Prince 0 -6", "wait 1", "click FtueBullet/OkButton");
        // The first win pays 2 coins, times 1.5 for the bonus, giving 3.
        Assert.Equal(2 * 1.5, Coins);

        // Past its end time the bonus is dropped from the profile, its label hides and the income
        // factor returns to 1.
        play.Run("wait 65");
        Assert.False(Play.Active("BonusLabel"));
        Assert.Equal(1f, Bonus.GetIncomeFactor());
        Assert.False(Play.Profile.m_bonusEndTimes.ContainsKey(BonusManager.VUNGLE_BONUS));

        // The discount the funders' bundle gives (test code only: nothing here sells it).
        Bonus.AddBonus(BonusManager.INDIE_LOVE_BUNDLE);
        Play.Money(10);
        play.Run("click UpgradesButton", "click SizeButton");
        // The bundle cuts prices to a quarter: the 17-coin size upgrade costs 4.25, leaving 10 -
        // 4.25 = 5.75.
        Assert.Equal(10 - 17 * 0.25, Coins);
    }

    // Brick 0's part 4, its challenge; no random overlay on the next brick (its ice tip pays 5 coins).
    static Play ChallengeLevel()
    {
        Play play = Play.Started();
        Play.Get<GameSettings>("GameScripts").m_specialTypes[0].probability = 0;
        Play.Save.SetProgression(0, "Straw", 3);
        // Castle type 3 on part index 3 of brick 0 loads Straw Part 4, the challenge castle, once
        // UpdateCastle runs.
        Play.Controller.m_castleType = 3;
        Play.Controller.UpdateCastle();
        return play;
    }

    [Fact]
    public void AChallengeLevelIsWonByKillsThenItsChestsAreBroken()
    {
        Play play = ChallengeLevel();
        play.Run("wait 0.1");
        Assert.Equal("level 4\nStraw Part 4", Play.Text("LevelLabel"));
        Assert.Equal("Survive for 01:00\nOr\nDestroy 2 enemies", Play.Text("ChallengeStart/Label"));
        // During the challenge intro the game is paused and the enemy spawner is not yet active.
        Assert.Equal(0f, Time.timeScale);
        Assert.False(Play.Active("BulletSpawner1"));
        Assert.True(Play.Playing("Challenge"));

        // After the intro and the tutorial popup, 2 s of play leave 60 - 2 = 58 s on the timer.
        play.Run("wait 5.5", "click FtueBullet/OkButton", "wait 2");
        Assert.False(Play.Active("ChallengeStart"));
        Assert.Equal("00:58", Play.Text("TimerLabel"));
        // Destroying both spawners meets the two-kill goal before time runs out; the castle is
        // removed and the challenge saved as seen.
        play.Run("hit BulletSpawner1", "wait 0.5", "hit BulletSpawner2", "wait 0.5");
        Assert.True(Play.Active("ChallengeWon"));
        Assert.False(Play.Active("TimerLabel"));
        Assert.False(Play.Active("Challenge1(Clone)/Castle"));
        Assert.True(Play.Save.HasSeenFlag("challenge_Challenge1(Clone)"));

        // Chest1 pays 20 and spawns coins but the level stays; Chest2 pays 20 more plus 6, and
        // only then does play move to Wood Part 1.
        play.Run("hit Chest1", "wait 0.5");
        Assert.Equal(20, Coins);
        Assert.NotEmpty(Object.FindObjectsOfType<CoinSpawn>());
        Assert.Equal("level 4\nStraw Part 4", Play.Text("LevelLabel"));
        play.Run("hit Chest2", "wait 0.5");
        Assert.Equal(20 + 20 + 6, Coins);
        Assert.Equal("level 5\nWood Part 1", Play.Text("LevelLabel"));
        // Wood Part 1 is the newest level reached, so there is nothing above it to step to.
        Assert.False(Enabled("IncreaseDifficultyButton"));
    }

    [Fact]
    public void SurvivingWinsAChallengeAndOnceSeenItIsANormalCastle()
    {
        Play play = ChallengeLevel();
        // 61 s of play outlasts the 60 s goal, which also wins and leaves the reward chests in
        // place.
        play.Run("wait 5.6", "click FtueBullet/OkButton", "wait 61");
        Assert.True(Play.Active("ChallengeWon"));
        Assert.True(Play.Active("Challenge1(Clone)/Reward/Chest1"));

        // With the challenge flag saved, reloading the same castle skips the intro: spawners start
        // at once, no reward appears and the game runs unpaused.
        Play.Controller.UpdateCastle();
        play.Run("wait 0.1");
        Assert.False(Play.Active("ChallengeStart"));
        Assert.True(Play.Active("BulletSpawner1"));
        Assert.False(Play.Active("Challenge1(Clone)/Reward"));
        Assert.Equal(1f, Time.timeScale);
        // Surviving 61 s wins this normal castle too, pays 6 coins and moves to Wood Part 1.
        play.Run("wait 61");
        Assert.Equal("level 5\nWood Part 1", Play.Text("LevelLabel"));
        Assert.Equal(6, Coins);
    }
}
