/*
 * Drives the running game end to end through the Play harness and checks the results. Each test
 * starts a session and sends it text commands such as click, wait, drag, hit, collide, push, key
 * and wheel. It then checks scene objects, playing clips, saved flags, profile money, time scale
 * and logged output. At starts a game at a chosen brick by writing progression and difficulty
 * first, and Sounds counts the audio sources now playing a named clip. Most tests end by requiring
 * Engine.Errors to be empty, so any error logged during the run fails them.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldTests
{
    // Level 1 running, then part 1 of a later brick, as a saved game that reached it would start it.
    static Play At(int brick, string name)
    {
        Play play = Play.Started();
        Play.Save.SetSeenFlag("Ftue_Seen_ICE", true);
        // Progression and difficulty both take the brick number, but the labels show other
        // numbers: brick 1 reads "level 5", so brick and shown level differ.
        Play.Save.SetProgression(brick, name, 0);
        Play.Controller.SetDifficulty(brick);
        // The short wait lets the session apply the new progression before the caller looks at the
        // scene.
        play.Run("wait 0.1");
        return play;
    }

    static int Sounds(string clip)
    {
        // Only sources that are playing now are counted, so a count taken after a wait misses
        // clips that have already finished.
        return Object.FindObjectsOfType<AudioSource>().Count(s => s.isPlaying && s.clip.name == clip);
    }

    [Fact]
    public void BulletSpawnersShowTheirTipOnceAimAtTheCannonAndFireAtTheirLevelledRate()
    {
        // Brick 1 opens on the bullet tip, which holds time at zero while exactly one bullet
        // already exists.
        Play play = At(1, "Wood");
        Assert.Equal("level 5\nWood Part 1", Play.Text("LevelLabel"));
        Assert.True(Play.Active("FtueBullet"));
        Assert.Equal(0f, Time.timeScale);
        Assert.Single(Object.FindObjectsOfType<Bullet>());

        // After the tip closes, the first bullet's speed is Lerp(8, 20, 1/30) = 8 + 12/30 = 8.4,
        // along the unit vector from the spawner to the cannon, and the barrel's right axis points
        // the same way.
        play.Run("click FtueBullet/OkButton", "wait 0.1");
        Rigidbody2D bullet = Play.Get<Rigidbody2D>("Bullet(Clone)");
        Vector3 aim = Play.Controller.GetCannonPos() - GameObject.Find("BulletSpawner").transform.position;
        Assert.Equal((Vector2)aim.normalized * Mathf.Lerp(8, 20, 1 / 30f), bullet.velocity);
        Assert.Equal(0.5f, bullet.mass);
        Assert.Equal((Vector3)((Vector2)aim).normalized, GameObject.Find("BulletSpawner/Barrel").transform.rotation * Vector3.right);
        // The timing is counted from the tip's close: one bullet at 5.7 s and two at 5.9 s, so the
        // next shot comes between the two.
        play.Run("wait 5.6");
        Assert.Single(Object.FindObjectsOfType<Bullet>());
        play.Run("wait 0.2");
        Assert.Equal(2, Object.FindObjectsOfType<Bullet>().Length);

        // A bullet reaching the princess ends the game; 1.2 s later the camera sits at (20, 14,
        // -10) and the clouds at a quarter of its x, which is 5.
        play.Run("drag 100 0", "wait 0.1", "collide Bullet(Clone) Princess", "wait 1.2");
        Assert.True(Play.Playing("GameOver"));
        Assert.Equal(new Vector3(20, 14, -10), GameObject.Find("Main Camera").transform.position);
        Assert.Equal(20 / 4f, GameObject.Find("Clouds").transform.position.x, 2);
        // Five seconds later the level has restarted: the spawner is back with one bullet, the tip
        // stays closed and time runs at 1.
        play.Run("wait 5");
        Assert.True(Play.Active("BulletSpawner"));
        Assert.Single(Object.FindObjectsOfType<Bullet>());
        Assert.False(Play.Active("FtueBullet"));
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheCreepBatFliesAndKillsAndKnightsWalkAttackAndDieOnlyFromFastHits()
    {
        // Brick 3 shows the knight and bat tips, and the knight and mistress tips must be closed
        // before anything moves.
        Play play = At(3, "Stone");
        Assert.True(Play.Active("FtueKnight"));
        Assert.True(Play.Active("FtueCreepBat"));
        play.Run("click FtueKnight/OkButton", "click FtueMistress/OkButton", "wait 0.1");
        Enemy knight = Play.Get<Enemy>("Knight(Clone)");
        Transform bat = GameObject.Find("CreepBat").transform;
        // Start positions are kept so later checks can prove that the knight and the bat moved.
        Vector3 knightAt = knight.transform.position, batAt = bat.position;
        Assert.True(Play.Playing("Knight_Walk_Day"));
        Assert.True(Play.Playing("CreepBat"));
        Assert.False(knight.m_nightObject.activeSelf);
        play.Run("wait 1.5");
        // The knight's x speed must fall in a band from 0.1 below to 0.25 above m_daySpeed.
        Assert.InRange(knight.rigidbody2D.velocity.x, knight.m_daySpeed - 0.1f, knight.m_daySpeed + 0.25f);
        // A hit of strength 0.1 sets no Die trigger, and by then the knight has walked right and
        // the bat has risen.
        play.Run("hit Knight(Clone) 0.1");
        Assert.DoesNotContain("Die", knight.m_dayObject.GetComponent<Animator>().triggers);
        Assert.True(knight.transform.position.x > knightAt.x);
        Assert.True(bat.position.y > batAt.y);
        play.Run("collide CreepBat Princess");
        Assert.True(Play.Playing("GameOver"));
        Assert.True(bat.rigidbody2D.isKinematic);

        // After the restart, hitting the bat must log no warning and leave it inactive; the knight
        // is looked up again rather than reusing the old reference.
        play.Run("wait 5");
        Assert.DoesNotContain(play.Run("hit CreepBat"), line => line.Contains("Warning"));
        Assert.False(Play.Active("CreepBat"));
        knight = Play.Get<Enemy>("Knight(Clone)");
        Animator anim = knight.m_dayObject.GetComponent<Animator>();
        // Touching the princess sets Attack and brings the knight to a halt.
        play.Run("collide Knight(Clone) Princess");
        Assert.True(anim.GetBool("Attack"));
        Assert.Equal(Vector2.zero, knight.rigidbody2D.velocity);
        // A hit of 7 does not kill and 9 does, so the kill point lies above 7 and at most 9; death
        // also clears Attack.
        play.Run("hit Knight(Clone) 7");
        Assert.DoesNotContain("Die", anim.triggers);
        play.Run("hit Knight(Clone) 9");
        Assert.Contains("Die", anim.triggers);
        Assert.False(anim.GetBool("Attack"));
        Assert.True(Play.Playing("Knight_Death_Day"));
        // Only the OnKilled animation event turns the knight object off.
        play.Run("anim Knight(Clone) OnKilled", "wait 0.1");
        Assert.False(knight.gameObject.activeSelf);

        // A collision alone does not end the game; the OnAttack animation event does, so the loss
        // is tied to the attack animation.
        play.Run("wait 9.3", "collide Knight(Clone) Princess");
        Assert.False(Play.Playing("GameOver"));
        play.Run("anim Knight(Clone) OnAttack");
        Assert.True(Play.Playing("GameOver"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void MissilesKeepTheirLaunchVelocityAndACannonballDowns()
    {
        Play play = At(2, "Clay");
        play.Run("click FtueMissile/OkButton", "wait 0.1");
        Bullet missile = Play.Get<Bullet>("Missile(Clone)");
        // Brick 2 launches along x at Lerp(8, 20, 2/30) = 8 + 24/30 = 8.8, and m_desiredVelocity
        // holds that same vector.
        Vector2 launch = new Vector2(Mathf.Lerp(8, 20, 2 / 30f), 0);
        Assert.Equal(launch, missile.rigidbody2D.velocity);
        Assert.Equal(launch, missile.m_desiredVelocity);
        Assert.Equal(2 * Play.Get<Rigidbody2D>("MissileSpawner").mass, missile.rigidbody2D.mass);

        missile.rigidbody2D.velocity = Vector2.zero; // knocked to a stop
        // One second after being stopped, the missile has regained at least half its launch speed
        // but no more than all of it.
        play.Run("wait 1");
        Assert.InRange(missile.rigidbody2D.velocity.x, launch.x / 2, launch.x);
        // A hit with no strength given is enough to turn the missile off.
        play.Run("hit Missile(Clone)");
        Assert.False(missile.gameObject.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheMistressSummonsAndWhenToppledPaysAChestAndTheKnightsShrinkAway()
    {
        Play play = At(3, "Stone");
        // Lowering difficulty from brick 3 leads to the level labelled "level 10 Clay Part 3", and
        // the knight tip does not come back.
        play.Run("click FtueKnight/OkButton", "click FtueMistress/OkButton", "click DecreaseDifficultyButton", "wait 0.1");
        Assert.Equal("level 10\nClay Part 3", Play.Text("LevelLabel"));
        Assert.False(Play.Active("FtueKnight"));
        GameObject mistress = GameObject.Find("Mistress");
        Assert.True(mistress.GetComponent<Animator>().GetBool("Summoning"));

        // The first push pays nothing; 0.5 s after the second push the profile holds 50, shown as
        // floating text, and five coin spawns exist.
        play.Run("push Mistress 0 -3", "wait 0.1");
        Assert.Equal(0, Play.Profile.m_currentMoney);
        play.Run("push Mistress 0 -1", "wait 0.5");
        Assert.Equal(50, Play.Profile.m_currentMoney);
        Assert.Contains("Effects/FloatingText/FloatingLabel(Clone): +50", play.Output);
        Assert.Equal(5, Object.FindObjectsOfType<CoinSpawn>().Length);
        Assert.True(Play.Active("Mistress"));
        // The knight spawner has already shrunk below unit scale; the mistress is gone by 1.1 s
        // after the second push, and the spawner within 2 s more.
        Assert.True(GameObject.Find("KnightSpawner").transform.localScale.x < 1);
        play.Run("wait 0.6");
        Assert.False(Play.Active("Mistress"));
        play.Run("wait 2");
        Assert.False(Play.Active("KnightSpawner"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ResetAsksFirstCancelKeepsTheGameOkStartsAfresh()
    {
        Play play = Play.Started();
        // Starting with 500 money makes the reset's effect on the profile visible.
        Play.Money(500);
        // The confirm dialog uses the OkCancel pair, and the single OK button is hidden.
        play.Run("click OptionsButton", "click ResetButton");
        Assert.Equal("Are you Sure?", Play.Text("Title"));
        Assert.True(Play.Active("OkCancel"));
        Assert.False(Play.Active("Window/OkButton"));

        // Cancel must leave both the money and the SeenFtue flag as they were.
        play.Run("click CancelButton", "wait 0.5");
        Assert.False(Play.Active("GenericPopup"));
        Assert.Equal(500, Play.Profile.m_currentMoney);
        Assert.True(Play.Save.HasSeenFlag("SeenFtue"));

        // Accept clears money and the flag and plays the cinematic; two clicks, the prince tip and
        // 4 s bring back "level 1 Straw Part 1".
        play.Run("click ResetButton", "click AcceptButton", "wait 0.1");
        Assert.True(Play.Active("Cinematic"));
        Assert.Equal(0, Play.Profile.m_currentMoney);
        Assert.False(Play.Save.HasSeenFlag("SeenFtue"));
        play.Run("click Cinematic", "click Cinematic", "click FtuePrince/OkButton", "wait 4");
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("level 1\nStraw Part 1", Play.Text("LevelLabel"));
        Assert.True(Play.Active("Castle1(Clone)/Prince"));
        // This test checks the output for error lines instead of Engine.Errors.
        Assert.DoesNotContain(play.Output, line => line.Contains("Error"));
    }

    [Fact]
    public void PopupsPauseUntilClosedAndEscapeAndMenuWork()
    {
        Play play = Play.Started();
        int closed = 0;
        bool accepted = false;
        // The handler counts closes and records the last result.
        GenericPopup.OnPopupClosed += ok => { closed++; accepted = ok; };
        play.Run("click AdButton");
        Assert.Equal("Oops!", Play.Text("Title"));
        Assert.Equal("Watching ads is not currently supported on this platform", Play.Text("TextBox"));
        Assert.Equal("Ok", Play.Text("Window/OkButton/Label"));
        Assert.True(Play.Active("Window/CloseButton"));
        Assert.False(Play.Active("OkCancel"));
        Assert.Equal(0f, Time.timeScale);
        // OK is clicked twice but the popup must close once, with true, and time returns to 1.
        play.Run("click Window/OkButton", "click Window/OkButton", "wait 0.3");
        Assert.Equal(1, closed);
        Assert.True(accepted);
        Assert.False(Play.Active("GenericPopup"));
        Assert.Equal(1f, Time.timeScale);

        // Escape closes an open popup just as OK does.
        play.Run("click AdButton", "key Escape", "wait 0.3");
        Assert.False(Play.Active("GenericPopup"));

        // Menu opens Options and pauses; Escape there asks "Quit?", and Menu then hides Options
        // while time stays at 0 because the quit popup is still open.
        play.Run("key Menu");
        Assert.True(Play.Active("Options"));
        Assert.Equal(0f, Time.timeScale);
        play.Run("key Escape");
        Assert.Equal("Quit?", Play.Text("Title"));
        play.Run("key Menu");
        Assert.False(Play.Active("Options"));
        Assert.Equal(0f, Time.timeScale);
        play.Run("key Menu");
        Assert.False(Play.Active("Options"));
        // Cancelling the quit popup resumes time and leaves QuitRequested false.
        play.Run("click CancelButton", "wait 0.3");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Engine.QuitRequested);

        // Escape from play opens the quit popup, and accepting it sets QuitRequested.
        play.Run("key Escape", "click AcceptButton");
        Assert.True(Engine.QuitRequested);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void EffectsPlayOnceForAUniqueGroupMusicFollowsTheChapterAndMutesAreSaved()
    {
        Play play = Play.Started();
        Assert.True(Play.Playing("Day"));
        // Two bricks hit at 50 play Block_Hit twice but Poof only once.
        play.Run("hit Brick1 50", "hit Brick2 50", "wait 0.3");
        Assert.Equal(2, Sounds("Block_Hit"));
        Assert.Equal(1, Sounds("Poof"));

        // Muting music stops Day, greys its button and stores 0; the default of 1 in GetInt makes
        // a missing key fail the check.
        play.Run("click OptionsButton", "click MusicMuteButton");
        Assert.False(Play.Playing("Day"));
        Assert.Equal(Color.gray, Play.Get<UIButton>("MusicMuteButton").defaultColor);
        Assert.Equal(0, PlayerPrefs.GetInt("Audio_Mute_Music", 1));
        play.Run("click MusicMuteButton");
        Assert.True(Play.Playing("Day"));
        Assert.Equal(Color.white, Play.Get<UIButton>("MusicMuteButton").defaultColor);
        // The master mute sets the listener volume to 0 and is stored under its own key.
        play.Run("click MuteButton");
        Assert.Equal(0f, AudioListener.volume);
        Assert.Equal(Color.gray, Play.Get<UIButton>("MuteButton").defaultColor);
        Assert.Equal(0, PlayerPrefs.GetInt("Audio_Mute", 1));

        // Moving to brick 22 switches the music to Beach_Day; pushing the prince moves on to
        // "level 69 Sand Part 2" and the music stays the same.
        Play.Save.SetProgression(22, "Sand", 0);
        Play.Controller.SetDifficulty(22);
        play.Run("wait 0.1");
        Assert.True(Play.Playing("Beach_Day"));
        play.Run("push Prince 0 -5", "wait 1");
        Assert.Equal("level 69\nSand Part 2", Play.Text("LevelLabel"));
        Assert.True(Play.Playing("Beach_Day"));
        Assert.False(Play.Playing("Day"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheCameraDragsAndZoomsInBoundsWhileCloudsAndSkyFollow()
    {
        Play play = Play.Started();
        Transform cam = GameObject.Find("Main Camera").transform;
        Transform clouds = GameObject.Find("Clouds").transform;
        // Dragging 100 right moves the camera left by 100 × 16 × 2 × (4/3) / 1024 ≈ 4.167, and the
        // clouds follow at a quarter of the camera's x.
        play.Run("drag 100 0");
        Assert.Equal(-100 * 16 * 2 * (4 / 3f) / 1024, cam.position.x, 3);
        Assert.Equal(cam.position.x / 4, clouds.position.x, 3);
        // A huge drag is clamped at x = 45 − 16 × 4/3 ≈ 23.667 and y = 24.
        play.Run("drag -100000 -100000");
        Assert.Equal(new Vector3(45 - 16 * 4 / 3f, 24, -10), cam.position);
        // Wheel −1 sets size 21 and pulls the camera to (17, 19); each button then steps the size
        // by 1, but wheel 1 drops it from 20 to 16.
        play.Run("wheel -1");
        Assert.Equal(21, cam.camera.orthographicSize);
        Assert.Equal(new Vector3(17, 19, -10), cam.position);
        Assert.Equal(17 / 4f, clouds.position.x, 3);
        play.Run("click ZoomInButton");
        Assert.Equal(20, cam.camera.orthographicSize);
        play.Run("wheel 1");
        Assert.Equal(16, cam.camera.orthographicSize);
        play.Run("click ZoomOutButton");
        Assert.Equal(17, cam.camera.orthographicSize);

        Transform container = GameObject.Find("Clouds/container").transform;
        int count = container.childCount;
        float x = container.localPosition.x;
        // Over 60 s the container moves 90 units, which is 1.5 per second, and keeps its child
        // count, so clouds are turned off rather than destroyed.
        play.Run("wait 60");
        Assert.Equal(x + 90, container.localPosition.x, 0);
        Assert.Equal(count, container.childCount);
        Assert.Contains(container.Cast<Transform>(), c => !c.gameObject.activeSelf);
        CloudBucket bucket = Play.Get<CloudBucket>("Clouds");
        foreach (Transform parked in container)
        {
            // Each inactive child must lie beyond m_xEnd, measured from the Clouds position.
            Assert.True(parked.gameObject.activeSelf || parked.position.x - clouds.position.x > bucket.m_xEnd);
        }
        foreach (Cloud cloud in Object.FindObjectsOfType<Cloud>())
        {
            // Active clouds stay within ±60 of Clouds, and their green channels match both
            // gradients sampled at halfDayTime.
            Assert.InRange(cloud.transform.position.x - clouds.position.x, -60, 60);
            Assert.Equal(bucket.m_topColor.Evaluate(TimeOfDay.halfDayTime).g, cloud.m_topSprite.color.g, 3);
            Assert.Equal(bucket.m_bottomColor.Evaluate(TimeOfDay.halfDayTime).g, cloud.m_bottomSprite.color.g, 3);
        }
        // The sky colour and the sun tween are sampled at the same halfDayTime.
        Assert.Equal(Play.Get<TimeBasedGradient>("Sky").m_colorGradient.Evaluate(TimeOfDay.halfDayTime), Play.Get<SpriteRenderer>("Sky").color);
        Assert.Equal(TimeOfDay.halfDayTime, Play.Get<TweenSpriteColor>("Sun").tweenFactor, 3);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AtNightfallThePrincessDozesThenSleepsTheMusicAndKnightsTurnToNight()
    {
        Play play = Play.Started();
        Animator princess = Play.Get<Animator>("Princess");
        // At 275 s the princess dozes while day music still plays; by 305 s it is night, the sky's
        // blue is between 0.3 and 0.35, and Night plays.
        play.Run("wait 275");
        Assert.True(princess.GetBool("Doze"));
        Assert.False(princess.GetBool("Sleep"));
        Assert.True(Play.Playing("Day"));
        play.Run("wait 30");
        Assert.False(TimeOfDay.IsDay);
        Assert.InRange(Play.Get<SpriteRenderer>("Sky").color.b, 0.3f, 0.35f);
        Assert.True(Play.Playing("Night"));
        Assert.False(Play.Playing("Day"));

        // A knight that starts at night uses its night object and walk clip, and 30 s later the
        // princess is asleep.
        Play.Save.SetProgression(3, "Stone", 0);
        Play.Controller.SetDifficulty(3);
        play.Run("wait 0.1", "click FtueKnight/OkButton", "click FtueMistress/OkButton", "wait 30");
        Assert.True(princess.GetBool("Sleep"));
        Enemy knight = Play.Get<Enemy>("Knight(Clone)");
        Assert.True(knight.m_nightObject.activeSelf);
        Assert.False(knight.m_dayObject.activeSelf);
        Assert.True(Play.Playing("Knight_Walk_Night"));
        Assert.Empty(Engine.Errors);
    }
}
