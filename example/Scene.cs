/*
 * Builds the whole game world in code before the first frame. Build puts every game script on one
 * object, then sets up the camera, the Princess, scenery and effects, the UI root, the settings
 * and their prefabs, the audio clips, the HUD and shop, and the popup panels. Helpers make named
 * children, physics bodies, NGUI buttons wired to a method name, inactive panels and tip panels.
 * Prefab hands a template to the engine. The static s_ui must be assigned before BuildHud,
 * BuildPanels or Tip run, because they parent their objects under it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Builds the game's scene in code, as Unity would load it: the objects the scripts look up by name,
// their inspector settings, the prefabs and the button wiring. Art is a blank placeholder.
public static class Scene
{
    /// <summary>
    /// One brick type and one world-map level button per name, 24 in all. Index 0 also carries the
    /// challenge level.
    /// </summary>
    static readonly string[] BRICK_NAMES = { "Straw", "Wood", "Clay", "Stone", "Brick", "Marble", "Granite", "Iron",
        "Bronze", "Steel", "Silver", "Gold", "Jade", "Ruby", "Sapphire", "Emerald", "Crystal", "Diamond", "Obsidian",
        "Mithril", "Adamant", "Star", "Sand", "Coral" };
    /// <summary>
    /// Indexed in step with the earliest and costs arrays in BuildSettings. Each name also produces
    /// clips, an overlay, a projectile, a HUD button and a label.
    /// </summary>
    static readonly string[] SPECIALS = { "Ice", "Bubble", "Armor", "Rainbow", "OneHit" };
    /// <summary>
    /// Each name becomes a one-second clip.
    /// </summary>
    static readonly string[] SOUNDS = { "Win_Level", "Prince_Laugh", "Purchase", "Chest_Break", "Block_Hit", "Prince_Hit",
        "Prince_Scream", "Prince_Idle", "Princess_Yell", "Mistress_Hit", "Mistress_Yell", "CreepBat", "Knight_Walk_Day",
        "Knight_Walk_Night", "Knight_Attack_Day", "Knight_Attack_Night", "Knight_Death_Day", "Knight_Death_Night",
        "Explosion", "Bullet_Hit", "Rage_Start" };
    /// <summary>
    /// Each name becomes a sixty-second looping clip.
    /// </summary>
    static readonly string[] MUSIC = { "Day", "Night", "Beach_Day", "Beach_Night", "Cosmic", "GameOver", "Challenge",
        "Cinematic_Wedding", "Cinematic_Rage" };

    /// <summary>
    /// Parent of every HUD widget and panel; Build sets it before BuildHud and BuildPanels run.
    /// </summary>
    static GameObject s_ui;

    public static void Build()
    {
        // Every game script lives on one object; the references kept here are wired into the UI
        // further down.
        GameObject scripts = new GameObject("GameScripts");
        GameSettings settings = scripts.AddComponent<GameSettings>();
        scripts.AddComponent<GameSave>();
        AudioController audio = scripts.AddComponent<AudioController>();
        scripts.AddComponent<Track>();
        scripts.AddComponent<TimeOfDay>();
        BonusManager bonus = scripts.AddComponent<BonusManager>();
        MoneyController money = scripts.AddComponent<MoneyController>();
        GameUI ui = scripts.AddComponent<GameUI>();
        CannonController cannon = scripts.AddComponent<CannonController>();
        SpecialAmmoController ammo = scripts.AddComponent<SpecialAmmoController>();
        RetentionBonus retention = scripts.AddComponent<RetentionBonus>();
        scripts.AddComponent<PostLevelEventController>();
        scripts.AddComponent<VungleController>();
        RageController rage = scripts.AddComponent<RageController>();
        GameController controller = scripts.AddComponent<GameController>();
        LeaderboardController leaderboard = scripts.AddComponent<LeaderboardController>();
        scripts.AddComponent<AndroidInputController>();
        scripts.AddComponent<AndroidIAPController>();

        GameObject camera = new GameObject("Main Camera");
        // The orthographic camera starts at (0, 14) with a half-height of 16, and dragging is
        // limited to x in [-45, 45] and y in [-2, 40].
        camera.transform.position = new Vector3(0, 14, -10);
        camera.AddComponent<Camera>().orthographicSize = 16;
        CameraDrag drag = camera.AddComponent<CameraDrag>();
        drag.m_xMin = -45;
        drag.m_xMax = 45;
        drag.m_yMin = -2;
        drag.m_yMax = 40;

        GameObject castleRoot = new GameObject("CastleRoot");
        castleRoot.transform.position = new Vector3(-20, 0, 0);
        castleRoot.AddComponent<CastleController>();

        // The Princess is a physics body at world (24, 1), tagged Player.
        GameObject princess = Body("Princess", null, 24, 1);
        princess.tag = "Player";
        // The Princess's animator controller: she starts idle; a victory clip ends back in idle.
        Animator animator = princess.AddComponent<Animator>();
        // Each transition maps a trigger name to the state it leads to.
        animator.state = "Princess_Idle";
        animator.transitions["Defeat"] = "Princess_Defeat";
        animator.transitions["Reset"] = "Princess_Idle";
        animator.transitions["Victory"] = "Princess_Idle";
        Princess princessScript = princess.AddComponent<Princess>();
        princessScript.m_dozeTime = 0.45f;
        princessScript.m_sleepTime = 0.55f;
        princessScript.m_wakeTime = 0.95f;

        BuildBackground();
        BuildEffects();

        // The UI root must exist before BuildHud and BuildPanels parent their widgets to it.
        s_ui = new GameObject("UI");
        BuildSettings(settings, bonus, retention);
        BuildAudio(audio);
        // The shop comes back from BuildHud because BuildPanels wires three tutorial tips to shop
        // methods.
        ShopDialog shop = BuildHud(ui, controller, cannon, ammo, rage, drag, money, audio, leaderboard);
        BuildPanels(ui, controller, shop);
        rage.m_rageAnimPrefab = Prefab(new GameObject("RageAnim"));
        rage.m_rageStartSound = "Rage_Start";
    }

    //
    // Helpers
    //
    static GameObject Node(string name, GameObject parent, bool active = true)
    {
        // The parent is set before activation, so a child built with active false stays inactive
        // and GameObject.Find cannot reach it.
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.parent = parent.transform;
        }
        go.SetActive(active);
        return go;
    }

    static GameObject Prefab(GameObject go)
    {
        // Callers store whatever Engine.MakePrefab returns, not the object they passed in.
        return Engine.MakePrefab(go);
    }

    static Sprite Art(string name)
    {
        // A blank 1×1 texture; only the name distinguishes one sprite from another.
        Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        sprite.name = name;
        return sprite;
    }

    static GameObject Body(string name, GameObject parent, float x, float y)
    {
        GameObject go = Node(name, parent);
        // The position is local to the parent, or the world position when there is no parent.
        go.transform.localPosition = new Vector3(x, y, 0);
        go.AddComponent<SpriteRenderer>().sprite = Art(name);
        // Every body gets a Rigidbody2D and a BoxCollider2D, so collision handlers and velocity
        // reads have something to work with.
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<BoxCollider2D>();
        return go;
    }

    static Brick AddBrick(string name, GameObject parent, float x, float y)
    {
        return Body(name, parent, x, y).AddComponent<Brick>();
    }

    static UILabel Label(string name, GameObject parent, string text = "", bool active = true)
    {
        UILabel label = Node(name, parent, active).AddComponent<UILabel>();
        label.text = text;
        return label;
    }

    static UIButton Button(string name, GameObject parent, MonoBehaviour target, string method)
    {
        GameObject go = Node(name, parent);
        go.AddComponent<UISprite>();
        UIButton button = go.AddComponent<UIButton>();
        // A null target leaves the button with no click handler, as with the world-map level
        // buttons and the upgrade buttons.
        if (target != null)
        {
            button.onClick.Add(new EventDelegate(target, method));
        }
        return button;
    }

    /// <summary>
    /// Panels start inactive unless the caller asks otherwise.
    /// </summary>
    static GameObject Panel(string name, GameObject parent, bool active = false)
    {
        GameObject go = Node(name, parent, active);
        go.AddComponent<UIPanel>();
        return go;
    }

    static GameObject Tip(string name, MonoBehaviour target, string method)
    {
        // A tip is a panel under s_ui, inactive by default, whose OkButton calls the given method
        // on the target.
        GameObject panel = Panel(name, s_ui);
        Button("OkButton", panel, target, method);
        return panel;
    }

    static T Widget<T>(string name, GameObject parent, bool active = true) where T : Component
    {
        return Node(name, parent, active).AddComponent<T>();
    }

    static UpgradeSpawner.UpgradeSettings Upgrade(string name, int maxLevel, float start, float end, int levelAdjust = 0)
    {
        UpgradeSpawner.UpgradeSettings upgrade = new UpgradeSpawner.UpgradeSettings();
        // The display name is the same as the internal name; levelAdjust defaults to 0.
        upgrade.name = name;
        upgrade.FriendlyName = name;
        upgrade.maxLevel = maxLevel;
        upgrade.m_startingValue = start;
        upgrade.m_endingValue = end;
        upgrade.m_levelAdjust = levelAdjust;
        return upgrade;
    }

    static AudioController.NamedClip Clip(string name, float length, bool loop = false, string uniqueGroup = "")
    {
        AudioController.NamedClip clip = new AudioController.NamedClip();
        clip.name = name;
        // Mono audio at 44100 Hz: 0.3 s gives 13230 samples and 60 s gives 2646000.
        clip.clip = AudioClip.Create(name, (int)(length * 44100), 1, 44100, false);
        clip.loop = loop;
        clip.uniqueGroup = uniqueGroup;
        return clip;
    }

    static Gradient Colors(Color from, Color to)
    {
        Gradient gradient = new Gradient();
        // Two keys: the from color at time 0 and the to color at time 1.
        gradient.colorKeys = new GradientColorKey[] { new GradientColorKey(from, 0), new GradientColorKey(to, 1) };
        return gradient;
    }

    //
    // Scenery and effects
    //
    static void BuildBackground()
    {
        GameObject background = new GameObject("Background");
        BackgroundController controller = background.AddComponent<BackgroundController>();
        // All three backdrops sit at local (0, 10); only Mountains stays active.
        controller.m_mountainBack = Body("Mountains", background, 0, 10);
        controller.m_beachBack = Body("Beach", background, 0, 10);
        controller.m_cosmicBack = Body("Cosmos", background, 0, 10);
        controller.m_beachBack.SetActive(false);
        controller.m_cosmicBack.SetActive(false);

        GameObject clouds = Node("Clouds", background);
        controller.m_clouds = clouds;
        clouds.AddComponent<ParallaxLayer>().m_factor = 0.25f;
        Node("container", clouds);
        CloudBucket bucket = clouds.AddComponent<CloudBucket>();
        // The cloud template is built at the root, with a child "bottom" sprite, and then becomes
        // the bucket's only prefab.
        GameObject cloud = Node("Cloud", null);
        cloud.AddComponent<SpriteRenderer>();
        cloud.AddComponent<Cloud>();
        Node("bottom", cloud).AddComponent<SpriteRenderer>();
        bucket.m_cloudPrefabs = new GameObject[] { Prefab(cloud) };
        bucket.m_topColor = Colors(Color.white, new Color(0.3f, 0.3f, 0.5f));
        bucket.m_bottomColor = Colors(Color.gray, new Color(0.2f, 0.2f, 0.4f));
        bucket.m_height = 10;
        bucket.m_speed = 2;
        // Clouds travel across x from -60 to 60 at height 10.
        bucket.m_xStart = -60;
        bucket.m_xEnd = 60;

        GameObject sky = Node("Sky", background);
        sky.AddComponent<SpriteRenderer>();
        sky.AddComponent<TimeBasedGradient>().m_colorGradient = Colors(new Color(0.5f, 0.8f, 1f), new Color(0.1f, 0.1f, 0.3f));

        ChildTargetList lights = Node("SkyLights", background).AddComponent<ChildTargetList>();
        List<UITweener> tweens = new List<UITweener>();
        foreach (string name in new string[] { "Sun", "Stars" })
        {
            // Sun and Stars each loop from white to clear, and their tweens are stored in that
            // order.
            GameObject light = Node(name, lights.gameObject);
            light.AddComponent<SpriteRenderer>();
            TweenSpriteColor tween = light.AddComponent<TweenSpriteColor>();
            tween.style = UITweener.Style.Loop;
            tween.from = Color.white;
            tween.to = Color.clear;
            tweens.Add(tween);
        }
        lights.m_tweens = tweens.ToArray();
    }

    static void BuildEffects()
    {
        GameObject effects = new GameObject("Effects");
        GameObject smoke = Node("Smoke", effects);
        smoke.AddComponent<ParticleSystem>();
        smoke.AddComponent<Renderer>();
        smoke.AddComponent<ParticleLayerFix>();
        smoke.AddComponent<SmokeParticles>();
        GameObject explosion = Node("Explosion", effects);
        explosion.AddComponent<ParticleSystem>();
        explosion.AddComponent<ExplosionEffect>();

        // The coin template is a root-level body with its own CoinSpawn; the spawner allows at
        // most 30 coins and spawns from its own transform.
        GameObject coin = Body("Coin", null, 0, 0);
        coin.AddComponent<CoinSpawn>();
        CoinSpawner coins = Node("Coins", effects).AddComponent<CoinSpawner>();
        coins.m_spawnPrefab = Prefab(coin);
        coins.m_maxSpawns = 30;
        coins.m_spawnSpeed = 10;
        coins.m_spawnTransform = coins.transform;
        coins.m_copperSprite = Art("coin_copper");
        coins.m_silverSprite = Art("coin_silver");
        coins.m_goldSprite = Art("coin_gold");

        FloatingText text = Node("FloatingText", effects).AddComponent<FloatingText>();
        // The floating-text template is a root-level label with no parent.
        text.m_textPrefab = Prefab(Label("FloatingLabel", null).gameObject);
    }

    static void BuildAudio(AudioController audio)
    {
        List<AudioController.NamedClip> clips = new List<AudioController.NamedClip>();
        // 21 sound clips, then two per special (a 1 s "_Break" and a 0.5 s "_Blocked"), then two
        // grouped clips: 33 in all. The special clip names match destroySound and blockedSound in
        // BuildSettings.
        foreach (string name in SOUNDS)
        {
            clips.Add(Clip(name, 1));
        }
        foreach (string name in SPECIALS)
        {
            clips.Add(Clip(name + "_Break", 1));
            clips.Add(Clip(name + "_Blocked", 0.5f));
        }
        clips.Add(Clip("Poof", 0.5f, false, "poof"));
        clips.Add(Clip("Coin_Bounce", 0.3f, false, "coin"));
        audio.m_clips = clips.ToArray();
        List<AudioController.NamedClip> music = new List<AudioController.NamedClip>();
        foreach (string name in MUSIC)
        {
            music.Add(Clip(name, 60, true));
        }
        audio.m_music = music.ToArray();
        // An empty array rather than null, so there are no random clips to iterate.
        audio.m_randomClips = new AudioController.NamedRandomClip[0];
    }

    //
    // Settings and prefabs
    //
    static void BuildSettings(GameSettings settings, BonusManager bonus, RetentionBonus retention)
    {
        settings.m_minInfiniCastle = 0;
        // Seven castle prefabs; index i comes from Castle(i) and is named "Castle" + (i + 1).
        settings.m_castleTypes = new GameObject[7];
        for (int i = 0; i < settings.m_castleTypes.Length; i++)
        {
            settings.m_castleTypes[i] = Castle(i);
        }
        settings.m_brickTypes = new GameSettings.BrickType[BRICK_NAMES.Length];
        for (int i = 0; i < BRICK_NAMES.Length; i++)
        {
            GameSettings.BrickType brick = new GameSettings.BrickType();
            brick.name = BRICK_NAMES[i];
            // Each brick type gets four sprites: the name itself, then the name with "_damaged",
            // "_hit" and "_damaged_hit".
            brick.sprite = Art(brick.name);
            brick.damageSprite = Art(brick.name + "_damaged");
            brick.hitSprite = Art(brick.name + "_hit");
            brick.damageHitSprite = Art(brick.name + "_damaged_hit");
            settings.m_brickTypes[i] = brick;
        }
        // Only Straw, index 0, gets a challenge level.
        settings.m_brickTypes[0].challengeLevel = Challenge();

        settings.m_enemySettings = new GameSettings.EnemySettings[3];
        string[] enemies = { "Bullet", "Missile", "Knight" };
        for (int i = 0; i < enemies.Length; i++)
        {
            settings.m_enemySettings[i] = new GameSettings.EnemySettings();
            settings.m_enemySettings[i].name = enemies[i];
            // Rate starts at 6 + 2i and ends at 1 + i, so Bullet goes 6→1, Missile 8→2 and Knight
            // 10→3. Speed (8→20) and mass (1→5) are the same for all three, each over 30 levels.
            settings.m_enemySettings[i].data = new UpgradeSpawner.UpgradeSettings[] { Upgrade("rate", 30, 6 + 2 * i, 1 + i),
                Upgrade("speed", 30, 8, 20), Upgrade("mass", 30, 1, 5) };
        }

        string[] cannons = { CannonController.DEFAULT_CANNON, CannonController.MULTI_CANNON, CannonController.GATLING_CANNON, CannonController.BIG_CANNON };
        settings.m_cannonTypes = new GameSettings.CannonSettings[cannons.Length];
        for (int i = 0; i < cannons.Length; i++)
        {
            settings.m_cannonTypes[i] = new GameSettings.CannonSettings();
            settings.m_cannonTypes[i].name = cannons[i];
            // Each cannon type gets its own prefab, built from its name.
            settings.m_cannonTypes[i].prefab = Cannon(cannons[i]);
        }

        // Read by special index: Ice 1/5, Bubble 3/20, Armor 5/40, Rainbow 8/80, OneHit 1000/1000.
        // Both arrays need at least SPECIALS.Length entries.
        int[] earliest = { 1, 3, 5, 8, 1000 };
        int[] costs = { 5, 20, 40, 80, 1000 };
        settings.m_specialTypes = new GameSettings.SpecialSettings[SPECIALS.Length];
        for (int i = 0; i < SPECIALS.Length; i++)
        {
            GameSettings.SpecialSettings special = new GameSettings.SpecialSettings();
            special.name = SPECIALS[i];
            special.earliestDifficulty = earliest[i];
            special.probability = 0.05f;
            special.costPer10 = costs[i];
            special.destroySound = special.name + "_Break";
            special.blockedSound = special.name + "_Blocked";
            // The overlay template is built at the root with a collider and becomes a prefab; its
            // hit sound is the special's blocked clip.
            GameObject overlay = Node(special.name + "Overlay", null);
            overlay.AddComponent<SpriteRenderer>();
            overlay.AddComponent<BoxCollider2D>();
            SpecialOverlay overlayScript = overlay.AddComponent<SpecialOverlay>();
            overlayScript.m_type = special.name;
            overlayScript.m_normalHitSound = special.blockedSound;
            special.specialOverlay = Prefab(overlay);
            Projectile projectile = Ball(special.name + "Projectile");
            projectile.m_type = special.name;
            // Only the OneHit projectile ignores durability.
            projectile.m_ignoreDurability = special.name == "OneHit";
            special.specialProjectile = Prefab(projectile.gameObject);
            settings.m_specialTypes[i] = special;
        }

        // Three income bonuses: a 0.25 Discount with duration -1, a 1.5 IncomeBonus for 600, and a
        // factor of 1 with duration -1.
        bonus.IncomeBonusTypes = new BonusManager.IncomeBonus[] { Bonus(BonusManager.INDIE_LOVE_BUNDLE, "Discount", 0.25f, -1),
            Bonus(BonusManager.VUNGLE_BONUS, "IncomeBonus", 1.5f, 600), Bonus(BonusManager.CANNON_BONUS, "IncomeBonus", 1, -1) };

        // Day 1 gives coins; day 2 gives coins and ice ammo; day 3 gives bubble ammo and coins.
        retention.m_day1Rewards = new RetentionBonus.Reward[] { Reward(RetentionBonus.RewardTypes.COINS, 5, "coin_large") };
        retention.m_day2Rewards = new RetentionBonus.Reward[] { Reward(RetentionBonus.RewardTypes.COINS, 10, "coin_large"),
            Reward(RetentionBonus.RewardTypes.ICE_AMMO, 5, "ice_ammo") };
        retention.m_day3Rewards = new RetentionBonus.Reward[] { Reward(RetentionBonus.RewardTypes.BUBBLE_AMMO, 5, "bubble_ammo"),
            Reward(RetentionBonus.RewardTypes.COINS, 20, "coin_large") };
    }

    static BonusManager.IncomeBonus Bonus(string name, string effect, float factor, float duration)
    {
        BonusManager.IncomeBonus bonus = new BonusManager.IncomeBonus();
        bonus.name = name;
        bonus.effect = effect;
        bonus.bonusFactor = factor;
        bonus.duration = duration;
        return bonus;
    }

    static RetentionBonus.Reward Reward(RetentionBonus.RewardTypes type, int amount, string sprite)
    {
        RetentionBonus.Reward reward = new RetentionBonus.Reward();
        reward.type = type;
        reward.amount = amount;
        reward.uiSprite = sprite;
        return reward;
    }

    static Projectile Ball(string name)
    {
        GameObject ball = Body(name, null, 0, 0);
        // Projectiles are bodies tagged Projectile; Host.Hit finds them through the Projectile
        // component.
        ball.tag = "Projectile";
        return ball.AddComponent<Projectile>();
    }

    static GameObject Cannon(string name)
    {
        GameObject root = Node(name, null);
        root.AddComponent<LineRenderer>();
        BaseCannon cannon = root.AddComponent<BaseCannon>();
        cannon.m_barrel = Node("Barrel", root);
        cannon.m_maxSpawns = 20;
        // MULTI_CANNON gets three spawn points under the barrel, at local (-2, 0), (-2, 1) and
        // (-2, 2); every other cannon gets one.
        int points = name == CannonController.MULTI_CANNON ? 3 : 1;
        cannon.m_spawnTransforms = new Transform[points];
        for (int i = 0; i < points; i++)
        {
            GameObject point = Node("SpawnPoint" + (i + 1), cannon.m_barrel);
            point.transform.localPosition = new Vector3(-2, i, 0);
            cannon.m_spawnTransforms[i] = point.transform;
        }
        // Rate upgrades end at a quarter of the start: Gatling 0.5→0.125, others 2→0.5. Size goes
        // from mass to five times mass, so the big cannon goes 3→15. Speed runs 15→40 and income
        // 1→3.
        float rate = name == CannonController.GATLING_CANNON ? 0.5f : 2;
        float mass = name == CannonController.BIG_CANNON ? 3 : 1;
        cannon.m_upgrades = new UpgradeSpawner.UpgradeSettings[] { Upgrade(BaseCannon.PROP_RATE, 20, rate, rate / 4),
            Upgrade(BaseCannon.PROP_SIZE, 20, mass, mass * 5, 2), Upgrade(BaseCannon.PROP_SPEED, 20, 15, 40, 1),
            Upgrade(BaseCannon.PROP_INCOME, 20, 1, 3, 5) };
        // Each cannon prefab carries its own Cannonball prefab.
        cannon.m_spawnPrefab = Prefab(Ball("Cannonball").gameObject);
        // The cannon template is placed at world (20, 1) before it becomes a prefab.
        root.transform.position = new Vector3(20, 1, 0);
        return Prefab(root);
    }

    static GameObject Spawner<T>(string name, GameObject castle, string enemy, GameObject prefab, float x, float y) where T : UpgradeSpawner
    {
        // A spawner is itself a breakable brick body with a Barrel child and at most five spawns.
        GameObject go = Body(name, castle, x, y);
        go.AddComponent<Brick>();
        Node("Barrel", go);
        T spawner = go.AddComponent<T>();
        spawner.m_name = enemy;
        spawner.m_maxSpawns = 5;
        spawner.m_spawnPrefab = prefab;
        return go;
    }

    static GameObject Bullet(string name, bool missile)
    {
        GameObject go = Body(name, null, 0, 0);
        Bullet bullet = go.AddComponent<Bullet>();
        bullet.m_hitSound = "Bullet_Hit";
        // Only the missile explodes on impact; both bullet kinds use the same hit and explosion
        // sounds.
        bullet.m_explodeOnImpact = missile;
        bullet.m_explodeSound = "Explosion";
        return Prefab(go);
    }

    static GameObject Knight()
    {
        GameObject go = Node("Knight", null);
        // Knights are not made with Body, so they have no SpriteRenderer. Their Day and Night
        // children each carry an Animator and a trigger box, which Host's trigger check finds
        // while those children are active.
        go.AddComponent<Rigidbody2D>().drag = 2;
        go.AddComponent<BoxCollider2D>();
        Enemy enemy = go.AddComponent<Enemy>();
        enemy.m_dayObject = Node("Day", go);
        enemy.m_nightObject = Node("Night", go);
        foreach (GameObject part in new GameObject[] { enemy.m_dayObject, enemy.m_nightObject })
        {
            part.AddComponent<Animator>();
            part.AddComponent<BoxCollider2D>().isTrigger = true;
        }
        enemy.m_dayBox = enemy.m_dayObject.GetComponent<BoxCollider2D>();
        enemy.m_nightBox = enemy.m_nightObject.GetComponent<BoxCollider2D>();
        GameObject death = Node("KnightDeath", null);
        death.AddComponent<DestroyAfterTime>();
        enemy.m_deathEffect = Prefab(death);
        return Prefab(go);
    }

    // Castle 0 is plain; 1 adds a bullet spawner, 2 a missile spawner, 3 knights and a creep bat,
    // 4 a Mistress with her knights; the rest are plain again.
    static GameObject Castle(int type)
    {
        GameObject castle = Node("Castle" + (type + 1), null);
        for (int i = 0; i < 6; i++)
        {
            // Six bricks in two columns, at x 0 and 2, with rows at y 1, 3 and 5: i = 0 → (0, 1),
            // i = 1 → (2, 1), i = 5 → (2, 5).
            AddBrick("Brick" + (i + 1), castle, (i % 2) * 2, 1 + (i / 2) * 2);
        }
        // Child 0 is Brick1, the first child added, so the crack overlay sits on that brick.
        GameObject crack = Node("Crack", castle.transform.GetChild(0).gameObject);
        crack.AddComponent<SpriteRenderer>().sprite = Art("crack");
        HitSpriteSwitch hit = crack.AddComponent<HitSpriteSwitch>();
        hit.m_hitSprite = Art("crack_hit");
        hit.m_damagedSprite = Art("crack_damaged");
        hit.m_damagedHitSprite = Art("crack_damaged_hit");

        if (type == 4)
        {
            // The Mistress takes the Prince's spot at local (1, 8); both are breakable bricks with
            // Animators.
            GameObject mistress = Body("Mistress", castle, 1, 8);
            mistress.AddComponent<Animator>();
            mistress.AddComponent<Brick>();
            mistress.AddComponent<Mistress>();
        }
        GameObject prince = Body("Prince", castle, 1, 8);
        prince.AddComponent<Animator>();
        prince.AddComponent<Brick>();
        prince.AddComponent<Prince>();
        // Every castle has a breakable chest at local (5, 1).
        AddBrick("Chest", castle, 5, 1).gameObject.AddComponent<Chest>();
        if (type == 1)
        {
            Spawner<BulletSpawner>("BulletSpawner", castle, "Bullet", Bullet("Bullet", false), 4, 4);
        }
        else if (type == 2)
        {
            Spawner<MissileSpawner>("MissileSpawner", castle, "Missile", Bullet("Missile", true), 4, 4);
        }
        else if (type == 3 || type == 4)
        {
            // Castles 3 and 4 share a knight spawner at local (6, 1).
            Spawner<KnightSpawner>("KnightSpawner", castle, "Knight", Knight(), 6, 1);
        }
        if (type == 3)
        {
            GameObject bat = Body("CreepBat", castle, 4, 9);
            Brick batBrick = bat.AddComponent<Brick>();
            // The creep bat is a brick that skips the texture swap and uses the Block_Hit sound.
            batBrick.m_useTexture = false;
            batBrick.m_hitSound = "Block_Hit";
            bat.AddComponent<CreepBat>();
        }
        return Prefab(castle);
    }

    // Survive a minute or break both gun towers; then break the reward chests.
    static GameObject Challenge()
    {
        // The challenge root holds a castle with two bullet towers at local x 0 and 4, and a
        // reward group with two chests at x 0 and 3.
        GameObject root = Node("Challenge1", null);
        LevelEndController level = root.AddComponent<LevelEndController>();
        level.m_survivalTime = 60;
        level.m_enemyKillsNeeded = 2;
        level.m_castle = Node("Castle", root);
        Spawner<BulletSpawner>("BulletSpawner1", level.m_castle, "Bullet", Bullet("Bullet", false), 0, 2);
        Spawner<BulletSpawner>("BulletSpawner2", level.m_castle, "Bullet", Bullet("Bullet", false), 4, 2);
        level.m_reward = Node("Reward", root);
        for (int i = 0; i < 2; i++)
        {
            AddBrick("Chest" + (i + 1), level.m_reward, i * 3, 1).gameObject.AddComponent<Chest>();
        }
        return Prefab(root);
    }

    //
    // Interface
    //
    static ShopDialog BuildHud(GameUI ui, GameController controller, CannonController cannon, SpecialAmmoController ammo,
        RageController rage, CameraDrag drag, MoneyController money, AudioController audio, LeaderboardController leaderboard)
    {
        // These labels have no owner reference here; scripts can only reach them by name.
        Label("LevelLabel", s_ui);
        Label("BonusLabel", s_ui);
        // The timer label starts inactive, so it appears in Changes only once something activates
        // it.
        controller.m_timerLabel = Label("TimerLabel", s_ui, "", false);
        UILabel moneyLabel = Label("MoneyLabel", s_ui);
        // Both difficulty buttons start disabled, and Host.Click sends no OnClick while a button
        // is disabled.
        Button("IncreaseDifficultyButton", s_ui, controller, "IncreaseDifficulty").isEnabled = false;
        Button("DecreaseDifficultyButton", s_ui, controller, "DecreaseDifficulty").isEnabled = false;

        WorldMap map = Node("WorldMap", s_ui).AddComponent<WorldMap>();
        map.m_levelButtons = new UIButton[BRICK_NAMES.Length];
        for (int i = 0; i < map.m_levelButtons.Length; i++)
        {
            // Level buttons are spaced 40 units apart and have no click handler attached here.
            map.m_levelButtons[i] = Button("Level" + (i + 1), map.gameObject, null, null);
            map.m_levelButtons[i].transform.localPosition = new Vector3(i * 40, 0, 0);
        }
        map.m_marker = Node("Marker", map.gameObject).transform;
        controller.m_levelSelect = map;

        UISlider aim = Widget<UISlider>("AimSlider", s_ui);
        // The aim starts at 0.5, and each change calls the cannon's ChangeAngle; "slide
        // UI/AimSlider 0.3" drives it.
        aim.value = 0.5f;
        aim.onChange.Add(new EventDelegate(cannon, "ChangeAngle"));
        ui.m_aimAssistButton = Button("AimAssistButton", s_ui, ui, "ToggleAimAssist");

        rage.m_slider = Widget<UISlider>("RageSlider", s_ui);
        rage.m_button = Button("RageButton", s_ui, rage, "StartRaging");
        rage.m_tween = rage.m_button.gameObject.AddComponent<TweenRotation>();
        // The rage button rocks back and forth toward a rotation of 10 degrees around z.
        rage.m_tween.style = UITweener.Style.PingPong;
        rage.m_tween.to = new Vector3(0, 0, 10);

        foreach (string special in SPECIALS)
        {
            // Each special gets a button that calls "Use" + name + "Ammo" (for example UseIceAmmo)
            // and a label named name + "AmmoLabel".
            Button(special + "AmmoButton", s_ui, ammo, "Use" + special + "Ammo");
            Label(special + "AmmoLabel", s_ui);
        }
        ammo.m_curAmmoButton = Button("FireButton", s_ui, ammo, "FireAmmo");
        ammo.m_curAmmoLabel = Label("CurrentAmmoLabel", s_ui);

        Button("ZoomInButton", s_ui, drag, "ZoomIn");
        Button("ZoomOutButton", s_ui, drag, "ZoomOut");
        Button("AdButton", s_ui, controller, "ShowAd");

        GameObject widget = Node("TopRightWidget", s_ui);
        TopRightWidgetController topRight = widget.AddComponent<TopRightWidgetController>();
        // The two toggle buttons sit under s_ui, outside the widget whose panels they open.
        Button("OptionsButton", s_ui, topRight, "ToggleOptions");
        Button("UpgradesButton", s_ui, topRight, "ToggleUpgrades");
        // The options and upgrades panels are built active, unlike most panels here.
        GameObject options = Panel("Options", widget, true);
        topRight.m_optionsPanel = options;
        audio.m_muteButton = Button("MuteButton", options, audio, "ToggleMuteAll");
        audio.m_musicMuteButton = Button("MusicMuteButton", options, audio, "ToggleMuteMusic");
        Button("ResetButton", options, controller, "ResetGame");
        Button("HelpButton", options, ui, "ShowHelpPage");
        Button("ContactButton", options, ui, "ShowContactEmail");
        Button("LeaderboardButton", options, leaderboard, "ShowUI");
        GameObject languages = Node("LanguageList", options);
        languages.AddComponent<UIPopupList>();
        languages.AddComponent<LanguageSelection>();
        // The language list's choices come from this static array, not from the popup itself.
        Localization.knownLanguages = new string[] { "English", "Deutsch", "Francais" };

        GameObject upgrades = Panel("CannonUpgrades", widget, true);
        topRight.m_upgradesPanel = upgrades;
        CannonUpgradeDialog dialog = upgrades.AddComponent<CannonUpgradeDialog>();
        // Four progress bars that "slide" can set directly; their four buttons get no handler
        // here.
        dialog.m_rateSlider = Widget<UIProgressBar>("RateSlider", upgrades);
        dialog.m_speedSlider = Widget<UIProgressBar>("SpeedSlider", upgrades);
        dialog.m_sizeSlider = Widget<UIProgressBar>("SizeSlider", upgrades);
        dialog.m_incomeSlider = Widget<UIProgressBar>("IncomeSlider", upgrades);
        dialog.m_rateLabel = Label("RateLabel", upgrades);
        dialog.m_speedLabel = Label("SpeedLabel", upgrades);
        dialog.m_sizeLabel = Label("SizeLabel", upgrades);
        dialog.m_incomeLabel = Label("IncomeLabel", upgrades);
        dialog.m_rateButton = Button("RateButton", upgrades, null, null);
        dialog.m_speedButton = Button("SpeedButton", upgrades, null, null);
        dialog.m_sizeButton = Button("SizeButton", upgrades, null, null);
        dialog.m_incomeButton = Button("IncomeButton", upgrades, null, null);
        dialog.m_defaultButton = Button("DefaultCannonButton", upgrades, dialog, "ClickCannonDefault");
        dialog.m_multiButton = Button("MultiCannonButton", upgrades, dialog, "ClickCannonMulti");
        dialog.m_gatlingButton = Button("GatlingCannonButton", upgrades, dialog, "ClickCannonGatling");
        dialog.m_megaButton = Button("BigCannonButton", upgrades, dialog, "ClickCannonBig");
        // Each sprite is the UISprite that Button added to the same object.
        dialog.m_defaultSprite = dialog.m_defaultButton.GetComponent<UISprite>();
        dialog.m_multiSprite = dialog.m_multiButton.GetComponent<UISprite>();
        dialog.m_gatlingSprite = dialog.m_gatlingButton.GetComponent<UISprite>();
        dialog.m_megaSprite = dialog.m_megaButton.GetComponent<UISprite>();
        dialog.m_cannonButtonInUseColor = Color.white;
        dialog.m_cannonButtonNotOwnedColor = Color.gray;

        // Tutorial arrows start hidden.
        ui.m_cannonUpgradeArrow = Node("UpgradeArrow", s_ui, false);
        ui.m_aimArrow = Node("AimArrow", s_ui, false);
        ui.m_iceArrow = Node("IceArrow", s_ui, false);
        ui.m_loadingPanel = Panel("LoadingPanel", s_ui);

        ShopDialog shop = BuildShop(money);
        Button("ShopButton", s_ui, shop, "Toggle");
        // Two labels show the money: the HUD one and one inside the shop.
        money.m_moneyLabels = new UILabel[] { moneyLabel, Label("ShopMoneyLabel", shop.gameObject) };
        // The shop is built active so its children can be created under it, then hidden. Showing
        // it later makes Changes report "open: UI/ShopWindow".
        shop.gameObject.SetActive(false);
        return shop;
    }

    static ShopDialog BuildShop(MoneyController money)
    {
        GameObject window = Panel("ShopWindow", s_ui, true);
        ShopDialog shop = window.AddComponent<ShopDialog>();
        Button("CloseButton", window, shop, "Hide");
        shop.m_specialsTab = Widget<UIWidget>("SpecialsTab", window);
        shop.m_cannonsTab = Widget<UIWidget>("CannonsTab", window);
        shop.m_ammoTab = Widget<UIWidget>("AmmoTab", window);
        shop.m_rageTab = Widget<UIWidget>("RageTab", window);
        shop.m_specialsTabButton = Button("SpecialsTabButton", window, shop, "SpecialsTab");
        shop.m_cannonsTabButton = Button("CannonsTabButton", window, shop, "CannonsTab");
        shop.m_ammoTabButton = Button("AmmoTabButton", window, shop, "AmmoTab");
        shop.m_rageTabButton = Button("RageTabButton", window, shop, "RageTab");

        GameObject ammoTab = shop.m_ammoTab.gameObject;
        // Ammo buttons 1–4 sit on the ammo tab, and 5–6 (OneHit packs of 10 and 100) on the rage
        // tab.
        shop.m_ammoButton1 = Button("BuyIceButton", ammoTab, shop, "ClickAmmo1");
        shop.m_ammoButton2 = Button("BuyBubbleButton", ammoTab, shop, "ClickAmmo2");
        shop.m_ammoButton3 = Button("BuyArmorButton", ammoTab, shop, "ClickAmmo3");
        shop.m_ammoButton4 = Button("BuyRainbowButton", ammoTab, shop, "ClickAmmo4");
        GameObject rageTab = shop.m_rageTab.gameObject;
        shop.m_ammoButton5 = Button("BuyOneHit10Button", rageTab, shop, "ClickAmmo5");
        shop.m_ammoButton6 = Button("BuyOneHit100Button", rageTab, shop, "ClickAmmo6");
        shop.m_ammoLabel5 = Label("OneHit10Label", rageTab);
        shop.m_ammoLabel6 = Label("OneHit100Label", rageTab);

        GameObject specialsTab = shop.m_specialsTab.gameObject;
        shop.m_funderUnlockButton = Button("FundersUnlockButton", specialsTab, shop, "ClickFunderUnlock");
        GameObject container = Node("Container", shop.m_funderUnlockButton.gameObject);
        Widget<UITexture>("FundersUnlockSprite1", container);
        Widget<UITexture>("FundersUnlockSprite2", container);
        Label("FundersUnlockLabel", specialsTab);
        shop.m_funderDiscountButton = Button("FundersDiscountButton", specialsTab, shop, "ClickCoinPack");
        Label("FundersDiscountLabel", specialsTab);
        shop.m_discountSprite = Node("DiscountSprite", specialsTab);

        GameObject cannonsTab = shop.m_cannonsTab.gameObject;
        // The Multi and Big buttons both name their cost label "CostLabel"; only Gatling's label
        // has its own name.
        shop.m_cannonButton1 = ShopCannon("MultiButton", cannonsTab, shop, "ClickCannonMulti", "CostLabel");
        shop.m_cannonButton2 = ShopCannon("GatlingButton", cannonsTab, shop, "ClickCannonGatling", "GatlingCostLabel");
        shop.m_cannonButton3 = ShopCannon("BigButton", cannonsTab, shop, "ClickCannonBig", "CostLabel");
        return shop;
    }

    static UIButton ShopCannon(string name, GameObject tab, ShopDialog shop, string method, string costLabel)
    {
        UIButton button = Button(name, tab, shop, method);
        // Each cannon button holds a Container with a money icon and its cost label.
        GameObject container = Node("Container", button.gameObject);
        Widget<UISprite>("MoneyIcon", container);
        Label(costLabel, container);
        return button;
    }

    static void BuildPanels(GameUI ui, GameController controller, ShopDialog shop)
    {
        // The generic popup is active from the start. OkButton and AcceptButton both call Accept,
        // and CloseButton and CancelButton both call Close.
        GameObject popup = Panel("GenericPopup", s_ui, true);
        GenericPopup popupScript = popup.AddComponent<GenericPopup>();
        GameObject window = Node("Window", popup);
        window.AddComponent<UIAnchor>();
        Label("Title", window);
        Label("TextBox", window);
        Label("Label", Button("OkButton", window, popupScript, "Accept").gameObject);
        Button("CloseButton", window, popupScript, "Close");
        GameObject okCancel = Node("OkCancel", window);
        Button("AcceptButton", okCancel, popupScript, "Accept");
        Button("CancelButton", okCancel, popupScript, "Close");

        GameObject gameOver = Panel("GameOverPanel", s_ui);
        GameOverPanel gameOverScript = gameOver.AddComponent<GameOverPanel>();
        // The game-over panel starts inactive; the controller keeps its script.
        gameOverScript.m_coinLabel = Label("CoinLabel", gameOver);
        gameOverScript.m_continueBoth = Widget<UIWidget>("ContinueBoth", gameOver);
        controller.m_gameOverScreen = gameOverScript;

        ui.m_chapterPanel = Widget<UIWidget>("ChapterPanel", s_ui, false);
        // The chapter panel starts inactive, and clicking it calls HideChapterTitle.
        ui.m_chapterPanel.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(ui, "HideChapterTitle"));
        Label("ChapterLabel", ui.m_chapterPanel.gameObject);
        ui.m_challengeStart = Widget<UIWidget>("ChallengeStart", s_ui);
        Label("Label", ui.m_challengeStart.gameObject);
        ui.m_challengeWon = Widget<UIWidget>("ChallengeWon", s_ui);

        GameObject daily = Panel("DailyBonusPanel", s_ui);
        DailyBonusPanel dailyScript = daily.AddComponent<DailyBonusPanel>();
        dailyScript.m_body = Label("Body", daily);
        dailyScript.m_amountLabel = Label("AmountLabel", daily);
        dailyScript.m_sprite = Widget<UISprite>("RewardSprite", daily);
        Button("CloseButton", daily, dailyScript, "Hide");
        ui.m_dailyBonus = dailyScript;

        // Some tip OK buttons open the next tip: Knight leads to Mistress, Prince to Aim,
        // Navigation to LevelNext, and LevelBack to Navigation. The four ice tips step the shop
        // through the first ice purchase.
        ui.m_ftuePanel = Tip("FtueHelp", ui, "HideFTUEPanel");
        ui.m_ftuePanelBullet = Tip("FtueBullet", ui, "HideFTUEPanel");
        ui.m_ftuePanelMissile = Tip("FtueMissile", ui, "HideFTUEPanel");
        ui.m_ftuePanelKnight = Tip("FtueKnight", ui, "ShowFTUEPanelMistress");
        ui.m_ftuePanelCreepBat = Tip("FtueCreepBat", ui, "HideFTUEPanel");
        ui.m_ftuePanelIce = Tip("FtueIce", shop, "ShowWithIceFTUE");
        ui.m_ftuePanelIce15 = Tip("FtueIce15", shop, "SwitchTabFTUE");
        ui.m_ftuePanelIce2 = Tip("FtueIce2", shop, "BuyIceFTUE");
        ui.m_ftuePanelIce3 = Tip("FtueIce3", shop, "Hide");
        ui.m_ftuePanelPrince = Tip("FtuePrince", ui, "ShowFTUEPanelAim");
        ui.m_ftuePanelMistress = Tip("FtueMistress", ui, "HideFTUEPanel");
        ui.m_ftuePanelNavigation = Tip("FtueNavigation", ui, "ShowFTUEPanelLevelNext");
        ui.m_ftuePanelLevelNext = Tip("FtueLevelNext", ui, "HideFTUEPanel");
        ui.m_ftuePanelLevelBack = Tip("FtueLevelBack", ui, "ShowFTUEPanelNavigation");

        GameObject intro = Panel("Cinematic", s_ui);
        Cinematic cinematic = intro.AddComponent<Cinematic>();
        intro.AddComponent<UIButton>().onClick.Add(new EventDelegate(cinematic, "SkipFrame"));
        // Six frames of 3 seconds each; clicking the panel calls SkipFrame.
        cinematic.m_frames = new UIWidget[6];
        cinematic.m_frameTimes = new float[6];
        for (int i = 0; i < cinematic.m_frames.Length; i++)
        {
            cinematic.m_frames[i] = Widget<UISprite>("Frame" + (i + 1), intro);
            cinematic.m_frameTimes[i] = 3;
        }
        cinematic.m_skipLabel = Label("SkipLabel", intro, "Tap again to skip");
        // The controller keeps the cinematic panel, which starts inactive.
        controller.m_IntroCinematic = intro;
    }
}
