/*
 * Drives single game parts through a started game and checks what each leaves behind: active
 * objects, label texts, profile values, log lines, particle counts and analytics queues. Most
 * tests begin from Play.Started, then add parts with Add, which applies settings while the object
 * is inactive so its wake-up code already sees them. Commands go through Play.Run and return the
 * lines they produced, which tests search for log entries. Several tests end by asserting that
 * Engine.Errors is empty, so a part that logs an error fails the test.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PartsTests
{
    // A part added to the running scene as a scene holds it: its settings are in place before it wakes.
    static T Add<T>(string name, Action<T> set = null) where T : Component
    {
        // The object starts inactive so that AddComponent does not run Awake at once. If the
        // object were active, Awake and OnEnable would run before set and would see default
        // settings.
        GameObject go = new GameObject(name);
        go.SetActive(false);
        T part = go.AddComponent<T>();
        if (set != null)
        {
            set(part);
        }
        // Activating the object runs the part's Awake and OnEnable, now with the settings already
        // applied.
        go.SetActive(true);
        return part;
    }

    static UIButton Button(GameObject go, MonoBehaviour target, string method)
    {
        UIButton button = go.AddComponent<UIButton>();
        // The click is routed through an EventDelegate to the method of target with the given
        // name.
        button.onClick.Add(new EventDelegate(target, method));
        return button;
    }

    [Fact]
    public void HelpShowsTheMainTipAndTheFirstIceBrickRunsTheIceTutorialOnce()
    {
        Play play = Play.Started();
        // Help is reached through the Options menu, and its tip stays up until its OK button is
        // clicked.
        play.Run("click OptionsButton", "click HelpButton");
        Assert.True(Play.Active("FtueHelp"));
        play.Run("click FtueHelp/OkButton", "click OptionsButton");
        Assert.False(Play.Active("FtueHelp"));
        // Closing the tip and the menu must leave the game unpaused.
        Assert.Equal(1f, Time.timeScale);

        // The first special type's probability is forced to 1, and the game moves to Wood at
        // difficulty 1. Within 0.1 s this is expected to bring a special brick, which opens the
        // ice tutorial.
        Play.Get<GameSettings>("GameScripts").m_specialTypes[0].probability = 1;
        Play.Save.SetProgression(1, "Wood", 1);
        Play.Controller.SetDifficulty(1);
        play.Run("wait 0.1");
        Assert.True(Play.Active("FtueIce"));
        Assert.Equal(5, Play.Profile.m_currentMoney);
        // The tutorial pauses the game and leaves the player with 5 coins, which its purchase uses
        // up.
        Assert.Equal(0f, Time.timeScale);
        play.Run("click FtueIce/OkButton");
        // Each OK moves the tutorial one step: first the shop opens on its specials tab, then on
        // the ammo tab.
        Assert.True(Play.Active("ShopWindow/SpecialsTab") && Play.Active("FtueIce15"));
        Assert.False(Play.Active("FtueIce"));
        play.Run("click FtueIce15/OkButton");
        Assert.True(Play.Active("ShopWindow/AmmoTab") && Play.Active("FtueIce2"));
        play.Run("click FtueIce2/OkButton");
        // The purchase in this step turns the 5 coins into 10 ice ammo, leaving 0.
        Assert.Equal("10", Play.Text("IceAmmoLabel"));
        Assert.Equal(0, Play.Profile.m_currentMoney);
        Assert.True(Play.Active("FtueIce3"));
        play.Run("click FtueIce3/OkButton");
        Assert.False(Play.Active("ShopWindow") || Play.Active("FtueIce3"));
        Assert.Equal(1f, Time.timeScale);
        // All five tips, the help tip included, are recorded as seen in the save.
        foreach (string tip in new string[] { "DEFAULT", "ICE", "ICE15", "ICE2", "ICE3" })
        {
            Assert.True(Play.Save.HasSeenFlag("Ftue_Seen_" + tip));
        }

        // A further level with special bricks must not run the ice tutorial again, so no FtueIce
        // appears and the money stays at 0.
        play.Run("click IncreaseDifficultyButton", "wait 0.1");
        Assert.Equal("level 6\nWood Part 2", Play.Text("LevelLabel"));
        Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<SpecialOverlay>());
        Assert.False(Play.Active("FtueIce"));
        Assert.Equal(0, Play.Profile.m_currentMoney);
    }

    [Fact]
    public void TheLanguageListOffersTheKnownLanguagesAndSetsThePickedOne()
    {
        Play play = Play.Started();
        play.Run("click OptionsButton");
        UIPopupList list = Play.Get<UIPopupList>("LanguageList");
        // The items appear in this order. Each selection is echoed in the output as the list's
        // full path followed by its value.
        Assert.Equal(new string[] { "English", "Deutsch", "Francais" }, list.items);
        Assert.Contains("UI/TopRightWidget/Options/LanguageList: English", play.Output);
        Assert.Contains("UI/TopRightWidget/Options/LanguageList: Deutsch", play.Run("click Deutsch"));
        Assert.Equal("Deutsch", Localization.language);
        // An item name that is not in the list changes nothing.
        play.Run("click Klingon");
        Assert.Equal("Deutsch", list.value);
        // A popup list cannot be slid, so the host throws ArgumentException.
        Assert.Throws<ArgumentException>(() => play.Run("slide LanguageList 0.5"));
        // The language is set back so that later tests see English text.
        Localization.language = "English";
    }

    [Fact]
    public void ContactOpensAnEscapedMailToSupport()
    {
        Play play = Play.Started();
        List<string> lines = play.Run("click OptionsButton", "click ContactButton");
        // The subject must be one or more words joined by %20 and ending in contact, and the
        // spaces in the body must be escaped as %20.
        Assert.Contains(lines, l => System.Text.RegularExpressions.Regex.IsMatch(l,
            @"^url: mailto:support@studio\.example\?subject=\w+(%20\w+)*%20contact&body=Your%20message%20here$"));
    }

    [Fact]
    public void PlayIsTrackedWithItsPropertiesAndScoresAndTheBoardAreKept()
    {
        Play play = Play.Started();
        ((Dictionary<string, double>)WebAPI.HighScores).Clear();
        // Both score stores are emptied after start so that only this test's submissions are
        // counted.
        GooglePlayManager.instance.scores.Clear();
        // Two pushes, with the bullet tip closed between them, each submit a level high score and
        // a coins high score: level 1 with 2 coins, then level 2 with 5 coins.
        List<string> lines = play.Run("push Prince 0 -6", "wait 1", "click FtueBullet/OkButton", "push Prince 0 -6", "wait 1");
        Assert.Equal(new string[] { "log: High score Level: 1", "log: High score CoinsEarned: 2", "log: High score Level: 2",
            "log: High score CoinsEarned: 5" }, lines.FindAll(l => l.StartsWith("log: High score")));
        Play.Money(40);
        lines = play.Run("click FtueMissile/OkButton", "click ShopButton", "click AmmoTabButton", "click BuyIceButton");
        int playTime = Mathf.RoundToInt(Mathf.Log(Play.Save.GetPlayTime(), 2));
        // The event's values are rounded base-2 logs. moneyLog2 = 5 fits the 40 coins set above
        // (log2 is about 5.3), and totalMoneyLog2 = 2 fits the 5 coins earned (about 2.3). The
        // play time is rounded here in the same way.
        Assert.Contains("log: Amplitude: logEvent BoughtAmmo {ammoType=Ice, moneyLog2=5, timePlayedLog2=" + playTime
            + ", maxBrick=0, totalMoneyLog2=2}", lines);
        double revenue = Amplitude.Instance.revenue;
        // Revenue adds to Amplitude's running total, and user properties are stored by key.
        Track.Revenue(0.99);
        Track.UserProperty("cannon", "Big");
        Assert.Equal(revenue + 0.99, Amplitude.Instance.revenue);
        Assert.Equal("Big", Amplitude.Instance.userProperties["cannon"]);

        GA_Queue.s_queue.Clear();
        // Of the eleven arguments, only the six that are not null reach the queued hashtable: the
        // gender as a char and the numbers as strings.
        new GA_User().NewUser(GA_User.Gender.Female, 1990, 3, "ios1", null, "Android", null, null, null, null, "ad1");
        Hashtable user = GA_Queue.s_queue[0].Key;
        Assert.Equal(GA_Submit.CategoryType.GA_User, GA_Queue.s_queue[0].Value);
        Assert.Equal(new object[] { 'F', "1990", "3", "ios1", "Android", "ad1" }, new object[] { user["gender"], user["birth_year"],
            user["friend_count"], user["ios_id"], user["platform"], user["android_ad_id"] });
        Assert.Equal(6, user.Count);

        play.Run("click ShopWindow/CloseButton", "click OptionsButton");
        // The leaderboard reports the highest level reached, which is 2 after the two pushes.
        Assert.Contains("log: Leaderboard: Highest Level Reached (LEADERBOARD_ID_PLACEHOLDER 2)", play.Run("click LeaderboardButton"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ANewUserWithNothingToSendQueuesNothingButAWarning()
    {
        GA_Queue.s_queue.Clear();
        // Unknown gender, birth year 0 and no friend count leave nothing to send, so only a
        // warning is logged and the queue stays empty.
        new GA_User().NewUser(GA_User.Gender.Unknown, 0, null);
        Assert.Empty(GA_Queue.s_queue);
        Assert.Contains("Warning: GA: No data to send with NewUser event; event will not be added to queue", Engine.Log);
        // A friend count of 0 is still sent while birth year 0 is dropped, which gives exactly two
        // keys.
        new GA_User().NewUser(GA_User.Gender.Male, 0, 0);
        Assert.Equal(new object[] { 'M', "0" }, new object[] { GA_Queue.s_queue[0].Key["gender"], GA_Queue.s_queue[0].Key["friend_count"] });
        Assert.Equal(2, GA_Queue.s_queue[0].Key.Count);
    }

    [Fact]
    public void SmallPartsActivateDisableDestroyAndHashAsTheirCallersAsk()
    {
        Play play = Play.Started();
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MD5Wrapper.Md5Sum("abc"));
        Assert.Equal("Pareticles", Play.Get<Renderer>("Smoke").sortingLayerName);
        GameObject label = GameObject.Find("LevelLabel");
        // Clicking a button activator sets its target's active state. The activator with no target
        // is clicked first and must not fail.
        Add<UIButtonActivate>("HideLabel", b => { b.target = label; b.state = false; });
        Add<UIButtonActivate>("NoTarget");
        play.Run("click NoTarget", "click HideLabel");
        Assert.False(label.activeSelf);

        DisableFunc flash = Add<DisableFunc>("Flash");
        // Disable deactivates the object only after a short delay, not at once.
        flash.Disable();
        Assert.True(flash.gameObject.activeSelf);
        play.Run("wait 0.03");
        Assert.False(flash.gameObject.activeSelf);

        Add<DestroyAfterTime>("Puff", d => d.duration = 0.5f);
        // The second spent with Options open does not count toward the 0.5 s. Puff therefore lives
        // until 0.4 + 0.2 s of play have passed.
        play.Run("wait 0.4", "click OptionsButton", "wait 1", "click OptionsButton");
        Assert.True(Play.Active("Puff"));
        play.Run("wait 0.2");
        Assert.False(Play.Active("Puff"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void WebBuildsAlterTheirWidgetsAndSpriteColourTweensReachEveryTarget()
    {
        Play play = Play.Started();
        // Changes apply only when m_applyInWeb is set: Gone is deactivated, while Kept stays
        // active.
        Assert.False(Add<AlterInWeb>("Gone", a => { a.m_applyInWeb = true; a.m_disable = true; }).gameObject.activeSelf);
        Assert.True(Add<AlterInWeb>("Kept", a => a.m_disable = true).gameObject.activeSelf);
        // The UIWidget is added inside the setup so that AlterInWeb finds it when it wakes.
        UIWidget moved = Add<AlterInWeb>("Moved", a => { a.gameObject.AddComponent<UIWidget>(); a.m_applyInWeb = a.m_alterAnchor = true;
            a.m_leftAnchor = new UIRect.AnchorPoint(0.5f); }).GetComponent<UIWidget>();
        Assert.Equal(0.5f, moved.leftAnchor.relative);
        UIWidget sized = Add<AlterInWeb>("Sized", a => { a.gameObject.AddComponent<UIWidget>(); a.m_applyInWeb = a.m_alterDimension = true;
            // A height of 0 leaves the widget's height as it was, 100 here, while the width
            // becomes 300.
            a.m_width = 300; a.m_height = 0; }).GetComponent<UIWidget>();
        Assert.Equal(new int[] { 300, 100 }, new int[] { sized.width, sized.height });

        // The tween colours whichever of these components the object holds, and each one is read
        // back by its own getter.
        Dictionary<Type, Func<GameObject, Color>> targets = new Dictionary<Type, Func<GameObject, Color>> {
            { typeof(UISprite), g => g.GetComponent<UISprite>().color }, { typeof(SpriteRenderer), g => g.GetComponent<SpriteRenderer>().color },
            { typeof(Renderer), g => g.renderer.material.color }, { typeof(Light), g => g.light.color } };
        foreach (KeyValuePair<Type, Func<GameObject, Color>> target in targets)
        {
            GameObject go = new GameObject(target.Key.Name);
            go.AddComponent(target.Key);
            TweenSpriteColor.Begin(go, 0.5f, new Color(1, 0, 0));
            play.Run("wait 0.25");
            // At 0.25 s into the 0.5 s tween, the green channel is about 0.5, checked to one
            // decimal. After 0.55 s the colour is exactly red.
            Assert.Equal(0.5f, target.Value(go).g, 1);
            play.Run("wait 0.3");
            Assert.Equal(new Color(1, 0, 0), target.Value(go));
        }
        // A zero-length tween to black takes effect at once and switches the light off.
        TweenSpriteColor.Begin(GameObject.Find("Light"), 0, Color.black);
        Assert.False(Play.Get<Light>("Light").enabled);
    }

    [Fact]
    public void AGameOverDialogShowsAndOnContinueHidesAndRestartsThePart()
    {
        Play play = Play.Started();
        // The dialog is built inactive. It has a panel at alpha 0, a show tween from 0 and a hide
        // tween to 0, both disabled until they are started, and a CloseButton child.
        GameOverDialog dialog = Add<GameOverDialog>("GameOverDialog", d =>
        {
            d.gameObject.AddComponent<UIPanel>().alpha = 0;
            TweenAlpha show = d.gameObject.AddComponent<TweenAlpha>();
            TweenAlpha hide = d.gameObject.AddComponent<TweenAlpha>();
            show.from = hide.to = 0;
            show.enabled = hide.enabled = false;
            d.m_showTween = show;
            d.m_hideTween = hide;
            d.m_destroyWhenHidden = true;
            new GameObject("CloseButton").transform.parent = d.transform;
        });
        // The continue button is wired after Add, so its click calls OnContinueClicked on the live
        // dialog.
        Button(new GameObject("ContinueButton"), dialog, "OnContinueClicked").transform.parent = dialog.transform;
        Assert.False(Play.Active("GameOverDialog/CloseButton"));
        dialog.Show();
        // After 1.1 s the show tween has made the panel fully opaque. Prince is pushed in the
        // meantime.
        play.Run("wait 1.1", "push Prince 0 -1");
        Assert.Equal(1f, dialog.GetComponent<UIPanel>().alpha);
        // Continue hides the dialog, which is destroyed once hidden, and restarts the part, so
        // Prince is back at y 8.
        play.Run("click GameOverDialog/ContinueButton", "wait 1.1");
        Assert.False(Play.Active("GameOverDialog"));
        Assert.Equal(8f, GameObject.Find("Prince").transform.position.y);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void LoadLevelShowsTheLoadingPanelAndLoadsTheScene()
    {
        Play play = Play.Started();
        play.Run("click ShopButton", "click ShopWindow/CloseButton");
        GameObject scripts = GameObject.Find("GameScripts");
        // Loading the current scene's name reloads the scene.
        LoadLevel travel = Add<LoadLevel>("Travel", l => l.m_levelName = Engine.SceneName);
        travel.loadLevel();
        // The loading panel appears at once. Within 0.03 s the load is done: Travel and the panel
        // are gone, and GameScripts is a new object.
        Assert.True(Play.Active("LoadingPanel"));
        play.Run("wait 0.03");
        Assert.False(Play.Active("Travel") || Play.Active("LoadingPanel"));
        Assert.NotSame(scripts, GameObject.Find("GameScripts"));
        // The reloaded scene must still work, so an ad and its window are clicked through without
        // errors.
        play.Run("wait 0.1", "click AdButton", "click Window/OkButton", "wait 0.3");
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheAnalyticsDemoStartsAndEndsSessionsAndTheLoaderMenuLogsTaps()
    {
        Play play = Play.Started();
        Amplitude amplitude = Amplitude.Instance;
        // The session is ended first so that the demo's start of a new one can be seen.
        amplitude.endSession();
        Add<AmplitudeDemo>("Demo").gameObject.AddComponent<Bar>();
        Assert.Equal("YOUR_AMPLITUDE_API_KEY", amplitude.apiKey);
        Assert.Contains("log: awake", play.Run("click Level 1"));
        Assert.True(amplitude.sessionRunning);
        // Clicking Level 1 logs awake, starts a session and records tapped as the latest event.
        Assert.Equal("tapped", amplitude.events[amplitude.events.Count - 1].Key);
        // Escape brings up a prompt; accepting it requests quit and ends the session.
        play.Run("key Escape", "click AcceptButton");
        Assert.True(Engine.QuitRequested);
        Assert.False(amplitude.sessionRunning);
    }

    [Fact]
    public void RewardsAndBreaksShowRisingTextsSmokeExplosionsAndCoinBursts()
    {
        Play play = Play.Started();
        ParticleSystem smoke = Play.Get<ParticleSystem>("Smoke");
        // A broken brick puffs 20 smoke particles near x = -20 and plays Poof.
        play.Run("hit Brick1", "wait 0.3");
        Assert.Equal(20, smoke.particleCount);
        Assert.InRange(smoke.lastEmitPosition.x, -21.5f, -18.5f);
        Assert.True(Play.Playing("Poof"));

        // A reward factor of 246 shows +123 and bursts six coins: three copper, two silver and one
        // gold.
        Play.Controller.m_rewardFactor = 246;
        play.Run("hit Chest", "wait 0.3");
        List<string> coins = new List<string>();
        foreach (CoinSpawn coin in UnityEngine.Object.FindObjectsOfType<CoinSpawn>())
        {
            coins.Add(coin.GetComponent<SpriteRenderer>().sprite.name);
        }
        coins.Sort();
        Assert.Equal(new string[] { "coin_copper", "coin_copper", "coin_copper", "coin_gold", "coin_silver", "coin_silver" }, coins);
        UILabel text = Play.Get<UILabel>("FloatingText/FloatingLabel(Clone)");
        Assert.Equal("+123", text.text);
        float y = text.transform.position.y;
        play.Run("wait 0.5");
        // The floating text rises about one unit in 0.5 s.
        Assert.InRange(text.transform.position.y - y, 0.8f, 1.2f);
        // Buying ice removes the earlier text and shows a new one on the buy button, about 30
        // units up in local space.
        play.Run("click ShopButton", "click AmmoTabButton", "click BuyIceButton", "wait 0.5");
        Assert.False(Play.Active("FloatingText/FloatingLabel(Clone)"));
        Assert.InRange(GameObject.Find("BuyIceButton/FloatingLabel(Clone)").transform.localPosition.y, 25, 35);

        play.Run("click ShopWindow/CloseButton");
        // Two level increases bring missiles. The missile tip is closed, and a missile is made to
        // hit the Princess.
        Play.Controller.IncreaseDifficulty();
        Play.Controller.IncreaseDifficulty();
        play.Run("wait 0.1", "click FtueMissile/OkButton", "wait 1", "collide Missile(Clone) Princess");
        Assert.Equal(30, Play.Get<ParticleSystem>("Explosion").particleCount);
        // The explosion emits 30 particles at the hit point, and exactly one explosion sound
        // plays.
        Assert.Equal(new Vector3(24, 1, 0), Play.Get<ParticleSystem>("Explosion").lastEmitPosition);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying && s.clip.name == "Explosion");
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AChestBurstNeverPassesTwentyCoins()
    {
        Play play = Play.Started();
        // The burst is capped: even at a reward factor of 5000, exactly 20 coins appear.
        Play.Controller.m_rewardFactor = 5000;
        play.Run("hit Chest", "wait 0.3");
        Assert.Equal(20, UnityEngine.Object.FindObjectsOfType<CoinSpawn>().Length);
    }
}
