/*
 * Each fact begins on the menu of a freshly launched scene and plays on with clicks, keys and
 * simulated seconds. It then asserts both on screen text and on controller fields reached through
 * MainController.i and PlayerController.Data. Run tests usually call Calm, then Place prefabs
 * picked by index a few units ahead, so what the runner meets is known. Several tests call Launch
 * again in the middle, and because the save folder survives, they check what persists. The last
 * fact builds bare objects to check collision forwarding.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// One test a job of shared/jobs.md, played through the start's scene.
public class JobTests : GameTest
{
    [Fact]
    public void LaunchShowsTheMenuWithMusicAndLightning()
    {
        // Six seconds gives the menu time to start its music and lightning tweens; a new save
        // folder means zero bank coins and best score.
        Wait(6);
        Assert.Equal("0", Text("BankCoins"));
        Assert.Equal("0", Text("BestScore"));
        Assert.Equal(new[] { "Play", "Shop", "Achievements", "Info", "Sounds" }, Buttons());
        Assert.True(SoundManager.i.menuMusic.isPlaying);
        Assert.Contains(MainController.i.menuWorldController.lightningEffect.lightnings, l => l.tween != null);
    }

    [Fact]
    public void FirstRunWaitsForTheInstructionsThenTheDistanceGrows()
    {
        Click("Play");
        // Even after 4 s the distance stays at "0 m" while the instructions wait for GotIt.
        Wait(4);
        Assert.Contains("GotIt", Buttons());
        Assert.Equal("0 m", Text("Distance"));
        Click("GotIt");
        Wait(2);
        // The distance is sampled 2 s after GotIt and again 0.5 s later; it must be positive and
        // still growing.
        int before = Distance;
        Wait(0.5f);
        Assert.True(before > 0 && Distance > before);
        // The label shows the truncated distance followed by " m".
        Assert.Equal(Distance + " m", Text("Distance"));
        Assert.True(SoundManager.i.gameMusic.isPlaying);
    }

    [Fact]
    public void TheWorldGeneratesEveryKindOfPieceAndSpeedsUp()
    {
        StartRun();
        // With its colliders off and a kinematic body the runner cannot be stopped, so the run
        // lasts all 45 simulated seconds.
        foreach (var box in Character.boxColliders) box.gameObject.SetActive(false);
        Character.rigidBody.isKinematic = true;
        var seen = new HashSet<string>();
        var firstGround = World.groundContainer.movables[0];
        for (int second = 0; second < 45; second++)
        {
            Wait(1);
            foreach (var movable in World.obstacleContainer.movables.Where(m => m != null))
            {
                // A movable that is not an Obstacle is cast to Collectable, so any other kind of
                // Movable in this container would throw here.
                seen.Add(movable is Obstacle obstacle ? obstacle.type.ToString() : ((Collectable)movable).type.ToString());
            }
            // A ground piece in the DAMAGED state counts as a hole.
            if (World.groundContainer.movables.Any(g => ((Ground)g).groundState == GroundContainer.GroundState.DAMAGED)) seen.Add("hole");
            if (World.raisedGroundContainer.movables.Count > 0) seen.Add("raised");
            if (World.foregroundContainer.movables.Count > 0) seen.Add("foreground");
            if (World.decorContainer.movables.Count > 0) seen.Add("decor");
        }
        // Every ObstacleType name must have been seen, plus coins and at least one of the three
        // power-ups.
        foreach (var kind in Enum.GetNames(typeof(Obstacle.ObstacleType))) Assert.Contains(kind, seen);
        Assert.Contains("COIN", seen);
        Assert.Contains(seen, s => s == "LIFE" || s == "IMMORTALITY" || s == "COINS_2X");
        Assert.Contains("hole", seen);
        Assert.Contains("raised", seen);
        Assert.Contains("foreground", seen);
        Assert.Contains("decor", seen);
        // After 45 s there are still 10 ground pieces and the first one is among them, so ground
        // pieces are reused rather than replaced.
        Assert.Equal(10, World.groundContainer.movables.Count);
        Assert.Contains(firstGround, World.groundContainer.movables);
        Assert.True(World.SPEED >= 11);
    }

    [Fact]
    public void TheRunnerJumpsDoubleJumpsLandsSlidesAndSwings()
    {
        StartRun();
        Calm();
        // achievementsLevel is raised to 4, then 6, then 7, each time just before the move the
        // test expects to work next.
        Data.achievementsLevel = 4;
        Place(Box, 5);
        Wait(0.2f);
        // W starts a jump over the box placed 5 units ahead; 0.2 s later the runner is airborne
        // and above -2.5.
        Key("W");
        Wait(0.2f);
        Assert.False(Character.isOnTheGround);
        Assert.True(Character.transform.position.y > -2.5f);
        Data.achievementsLevel = 6;
        // A second jump key while airborne sets isDoubleJump.
        Key("UpArrow");
        Assert.True(Character.isDoubleJump);
        Key("W");
        Wait(2);
        Assert.True(Character.isOnTheGround);
        // The landing height is compared after rounding both values to one decimal place.
        Assert.Equal(-2.95f, Character.transform.position.y, 1);
        Assert.Equal(1, Data.achievements[10].value);
        Assert.Equal(1, Data.achievements[17].value);

        Data.achievementsLevel = 7;
        // Obstacle prefab 3 is the one the runner slides under here; sliding turns off the third
        // box collider.
        Place(World.obstacleContainer.obstaclePrefabs[3], 5);
        Wait(0.2f);
        Key("DownArrow");
        Assert.True(Character.isSliding);
        Assert.False(Character.boxColliders[2].enabled);
        Assert.Equal(1, Data.achievements[19].value);
        Wait(0.4f);
        Assert.True(Character.isInSlideLock);
        Wait(2);
        Assert.False(Character.isSliding);
        Assert.True(Character.boxColliders[2].enabled);
        // Two lives remain, which is the starting count, so neither obstacle hit the runner.
        Assert.Equal(2, World.LIVES);

        // K shows the sword animation, and it has hidden itself again within 1.2 s.
        Key("K");
        Assert.True(Character.swordAnimation.gameObject.activeSelf);
        Wait(1.2f);
        Assert.False(Character.swordAnimation.gameObject.activeSelf);
    }

    [Fact]
    public void PickUpsAddCoinsLivesAndTimedPowerUps()
    {
        StartRun();
        Calm();
        var prefabs = World.obstacleContainer.collectablePrefabs;
        // Collectable prefabs by index: 0 coin, 1 immortality, 2 extra life, 3 double coins.
        Place(prefabs[0], 2);
        Wait(1);
        Assert.Equal("1", Text("Coins"));
        Place(prefabs[3], 2);
        Wait(1);
        Assert.True(Character.isDoubleCoins);
        Assert.True(World.doubleCoinsBarHolder.activeSelf);
        Place(prefabs[0], 2);
        Wait(1);
        // Under double coins the second coin adds 2, giving 1 + 2 = 3.
        Assert.Equal("3", Text("Coins"));
        Place(prefabs[2], 2);
        Wait(1);
        // The extra life raises the starting 2 lives to 3.
        Assert.Equal(3, World.LIVES);
        Place(prefabs[1], 2);
        Wait(1);
        Assert.True(Character.isImmortal);
        Assert.True(World.imortalityBarHolder.activeSelf);
        // 3.5 s after the immortality pick-up both timed power-ups have ended.
        Wait(3.5f);
        Assert.False(Character.isImmortal);
        Assert.False(Character.isDoubleCoins);

        // Taking immortality again soon after the first one must still leave it and its bar active
        // 2 s later.
        Place(prefabs[1], 2);
        Wait(3);
        Place(prefabs[1], 2);
        Wait(2);
        Assert.True(Character.isImmortal);
        Assert.True(World.imortalityBarHolder.activeSelf);

        // Double coins are picked up, then the run is left through the pause menu. In the next run
        // a coin counts 1 again, so the power-up did not carry over.
        Place(prefabs[3], 2);
        Wait(1);
        Click("Pause");
        Wait(0.5f);
        Click("PauseMenu");
        Wait(2);
        StartRun();
        Calm();
        Place(prefabs[0], 2);
        Wait(1);
        Assert.Equal("1", Text("Coins"));
    }

    [Fact]
    public void AHitCostsALifeAndTheLastOneEndsTheRun()
    {
        StartRun();
        Calm();
        // From 2 lives, one box leaves 1 life and brief immortality, not death.
        Place(Box, 3);
        Wait(1);
        Assert.Equal(1, World.LIVES);
        Assert.True(Character.isImmortal);
        Assert.False(Character.isDead);
        // Waiting 2 s lets the immortality run out, so the second box ends the run.
        Wait(2);
        Place(Box, 3);
        Wait(2);
        Assert.True(Character.isDead);
        // Once the runner is dead the distance stops growing.
        int distance = Distance;
        Wait(1);
        Assert.Equal(distance, Distance);
        // With nothing banked or collected, the expected end is the result dialog, not the
        // continue offer.
        Assert.True(World.resultDialog.dialogVisible);
        Assert.False(World.continueDialog.dialogVisible);
        // A pause request after death must not open the pause dialog.
        MainController.i.OnPauseClicked();
        Assert.False(World.pauseDialog.dialogVisible);
    }

    [Fact]
    public void TheSwordKillsAnEnemy()
    {
        StartRun();
        Calm();
        Data.achievementsLevel = 2;
        // Obstacle prefab 5 is an Enemy; K is pressed 0.05 s after it is placed 2.5 units ahead.
        var enemy = Place((Enemy)World.obstacleContainer.obstaclePrefabs[5], 2.5f);
        Wait(0.05f);
        Key("K");
        Wait(1);
        Assert.True(enemy.isDead);
        Assert.Equal(1, World.ENEMIES_KILLED);
        Assert.Equal(1, Data.achievements[5].value);
        // Lives stay at 2, so the enemy died before it could hit the runner.
        Assert.Equal(2, World.LIVES);
    }

    [Fact]
    public void PauseFreezesTheRunAndResumeGoesOn()
    {
        StartRun();
        Click("Pause");
        Wait(0.5f);
        Assert.Contains("Resume", Buttons());
        int distance = Distance;
        float y = Character.transform.position.y;
        Wait(2);
        Assert.Equal(distance, Distance);
        // While paused, animation track 0 runs at time scale 0 and the height is unchanged.
        Assert.Equal(0, Character.skeletonAnimation.state.GetCurrent(0).TimeScale);
        Assert.Equal(y, Character.transform.position.y);
        Click("Resume");
        Wait(0.5f);
        Assert.True(Distance > distance);
        // The "focus" command during a running game must bring the pause dialog back.
        Program.Execute(scene, "focus").ToList();
        Wait(0.5f);
        Assert.True(World.pauseDialog.dialogVisible);
    }

    [Fact]
    public void ContinuePaysRewindsAndRevives()
    {
        // 30 banked plus 40 collected with a shown price of 50 leaves 30 + 40 - 50 = 20 in the
        // bank, and nothing collected.
        Data.coins = 30;
        StartRun();
        Calm();
        World.reloadCoinsCollected(40);
        Crash();
        Assert.True(World.continueDialog.dialogVisible);
        Assert.Equal("50", Text("ContinuePrice"));
        Click("ContinueYes");
        Assert.Equal(0, World.COINS_COLLECTED);
        Assert.Equal(20, Data.coins);
        Wait(4);
        Assert.False(Character.isDead);
        // The revived runner has 1 life, and the continue is counted.
        Assert.Equal(1, World.LIVES);
        Assert.Equal(1, World.continueCount);
        int distance = Distance;
        Wait(1);
        Assert.True(Distance > distance);

        // The bank is refilled to 100 and the run is left for 45 s with an obstacle ahead, until
        // the runner dies.
        Data.coins = 100;
        Place(World.obstacleContainer.obstaclePrefabs[1], 3);
        Wait(45);
        Assert.True(Character.isDead);
        Click("ContinueYes");
        Wait(4);
        Assert.False(Character.isDead);
        // After a second continue the runner is back on the ground, at about -2.95.
        Assert.Equal(-2.95f, Character.transform.position.y, 1);
        // The next death is expected to end at the result dialog.
        Crash();
        Assert.True(World.resultDialog.dialogVisible);
    }

    [Fact]
    public void TheResultScoresTheRunAndReplayOrMenuBankTheCoins()
    {
        StartRun();
        Calm();
        World.reloadCoinsCollected(7);
        World.ENEMIES_KILLED = 2;
        Crash();
        Key("K");
        // After a key press and a tap, one frame runs before the result texts are read.
        Program.Execute(scene, "tap").ToList();
        Player.Frame();
        // The score is kills times 5 plus whole metres plus coins; a 40 m run gives 2 * 5 + 40 + 7
        // = 57.
        int score = 2 * 5 + Distance + 7;
        Assert.Equal(score.ToString(), Text("TotalValue"));
        Assert.Equal("2 x 5", Text("EnemiesValue"));
        Assert.Equal("Good!", Text("StampText"));
        Assert.Equal(score, Data.maxScore);
        Wait(1);
        Click("Again");
        Wait(0.5f);
        Assert.Equal(0, World.TOTAL_DISTANCE);
        // Pressing Again resets the distance to 0 and banks the 7 coins from the first run.
        Assert.Equal(7, Data.coins);
        Wait(3);
        Assert.True(Distance > 0);
        Calm();
        World.reloadCoinsCollected(5);
        Crash();
        Wait(4);
        Click("ResultMenu");
        Wait(2);
        // The second run's 5 coins make 7 + 5 = 12. The best score is still the first run's, so
        // the test relies on the second run scoring no higher.
        Assert.Equal("12", Text("BankCoins"));
        Assert.Equal(score.ToString(), Text("BestScore"));
    }

    [Fact]
    public void TheShopSellsUpgradesForBankCoins()
    {
        Data.coins = 3600;
        Click("Shop");
        Wait(2);
        Assert.Equal("3600", Text("ShopCoins"));
        Assert.Equal(new[] { "500", "1000", "1000" }, new[] { Text("LivesPrice"), Text("ImmortalityPrice"), Text("DoubleCoinsPrice") });
        Click("BuyLives");
        Click("BuyImmortality");
        Click("BuyDoubleCoins");
        // Prices 500 + 1000 + 1000 leave 3600 - 2500 = 1100. After one purchase each, the lives
        // level reads 2, so lives started at level 1.
        Assert.Equal("1100", Text("ShopCoins"));
        Assert.Equal(new[] { "3000", "2000", "2000" }, new[] { Text("LivesPrice"), Text("ImmortalityPrice"), Text("DoubleCoinsPrice") });
        Assert.Equal(new[] { 2, 1, 1 }, new[] { Data.livesUpgradeLevel, Data.immortalityUpgradeLevel, Data.doubleCoinsUpgradeLevel });
        // A second double coins upgrade costs 2000, which 1100 cannot pay. The click still returns
        // no message, yet coins and level stay unchanged.
        Click("BuyDoubleCoins");
        Assert.Equal(1100, Data.coins);
        Assert.Equal(1, Data.doubleCoinsUpgradeLevel);
        Click("ShopBack");
        Wait(2);
        StartRun();
        // With lives level 2 the run starts with 3 lives instead of 2.
        Assert.Equal(3, World.LIVES);
    }

    [Fact]
    public void AchievementsShowProgressAndPayTheirReward()
    {
        var badge = MainController.i.menuWorldController.newAchievementImage;
        // The new-achievement badge starts hidden at scale 0. It shows at scale 1 on the menu
        // after 100 m has been recorded, and it is hidden again once the reward is claimed.
        Assert.Equal(0, badge.localScale.x);
        AchievementsController.i.processAchievement(100, AchievementsController.AchievementType.DISTANCE);
        Click("Achievements");
        Wait(2);
        Click("AchievementsBack");
        Wait(2.5f);
        Assert.Equal(1, badge.localScale.x);
        Click("Achievements");
        Wait(2);
        var titles = Texts("Achievement");
        // Thirty achievements are listed in English, from the distance one to the continue one.
        Assert.Equal(30, titles.Count);
        Assert.Equal("Run 100 m in total", titles[0]);
        Assert.Equal("Continue 10 times", titles[29]);
        Assert.Equal("(100/100)", Text("Progress"));
        Click("Claim");
        Wait(1);
        // Claiming pays 50 coins; the Claim button is then not interactable, so Program.Click
        // returns that message instead of an empty string.
        Assert.Equal(50, Data.coins);
        Assert.Equal("CLAIMED", Text("Progress"));
        Assert.Equal("50", Text("AchievementsCoins"));
        Assert.Equal("Claim is not interactable", Program.Click(scene, "Claim"));
        Assert.True(Data.achievements[0].claimed);
        Click("AchievementsBack");
        Wait(2.5f);
        Assert.Equal(0, badge.localScale.x);
    }

    [Fact]
    public void TheInfoScreenShowsBankAndBestDistance()
    {
        Data.coins = 123;
        Data.maxScore = 45;
        Click("Info");
        Wait(2);
        Assert.Equal("123", Text("InfoCoins"));
        Assert.Equal("45", Text("InfoBest"));
    }

    [Fact]
    public void TheSoundButtonMutesEverySourceAndIsKept()
    {
        var sources = SoundManager.i.GetComponentsInChildren<AudioSource>();
        // Sounds mutes every AudioSource under SoundManager. After a relaunch they are still
        // muted, and a second click unmutes them and the menu music plays.
        Click("Sounds");
        Assert.All(sources, s => Assert.True(s.mute));
        var menu = MainController.i.menuWorldController;
        Assert.Same(menu.soundsOffSprite, menu.soundsImage.sprite);
        Launch();
        Wait(0.1f);
        Assert.All(SoundManager.i.GetComponentsInChildren<AudioSource>(), s => Assert.True(s.mute));
        Click("Sounds");
        Assert.All(SoundManager.i.GetComponentsInChildren<AudioSource>(), s => Assert.False(s.mute));
        Assert.True(SoundManager.i.menuMusic.isPlaying);
    }

    [Fact]
    public void EscapeOpensTheExitDialogWhichCancelsOrQuits()
    {
        Wait(0.5f);
        Key("Escape");
        Wait(0.5f);
        Click("ExitCancel");
        Wait(0.5f);
        Assert.DoesNotContain("ExitConfirm", Buttons());
        bool quit = false;
        // The handler is removed before the assert so the static quitting event holds nothing into
        // later tests.
        Action onQuit = () => quit = true;
        Application.quitting += onQuit;
        Data.coins = 9;
        // The first Escape opens the exit dialog again, and the second Escape while it is open
        // quits. The 9 coins set just before are expected back after the relaunch.
        Key("Escape");
        Wait(0.5f);
        Key("Escape");
        Application.quitting -= onQuit;
        Assert.True(quit);
        Launch();
        Assert.Equal(9, Data.coins);
    }

    [Fact]
    public void ASecondLaunchShowsWhatTheFirstEarned()
    {
        StartRun();
        Calm();
        Place(World.obstacleContainer.collectablePrefabs[0], 2);
        Wait(1);
        Click("Pause");
        Wait(0.5f);
        Click("PauseMenu");
        Wait(2);
        Launch();
        Wait(0.1f);
        // The coin from the first run is in the bank after relaunch, and firstStart is no longer
        // set.
        Assert.Equal("1", Text("BankCoins"));
        Assert.False(Data.firstStart);
    }

    [Fact]
    public void AChosenLanguageIsUsedAndKept()
    {
        Click("Info");
        Wait(2);
        // The language chosen on the info screen is still used after a relaunch.
        Click("LangDE");
        Launch();
        Click("Achievements");
        Wait(2);
        Assert.Equal("Laufe insgesamt 100 m", Texts("Achievement")[0]);
    }

    [Fact]
    public void TheCameraFitsTheScreensAspect()
    {
        Screen.width = 1440;
        try
        {
            Launch();
            // With a 1440 by 1080 screen the size is 5 * 1.7778 / 1.3333, about 6.667, and
            // CAMERA_H matches it.
            Assert.Equal(5 * 1.7777778f / (1440f / 1080f), Camera.main.orthographicSize, 3);
            Assert.Equal(Camera.main.orthographicSize, MainController.CAMERA_H);
            // A camera created after launch and given CameraAutoResize is expected to keep size 5.
            var unresized = new GameObject("Unresized").AddComponent<Camera>();
            unresized.gameObject.AddComponent<CameraAutoResize>();
            Assert.Equal(5, unresized.orthographicSize);
        }
        finally
        {
            // Screen.width is static, so it is reset to 1920 for later tests even when an assert
            // fails.
            Screen.width = 1920;
        }
    }

    [Fact]
    public void TheShadowFadesAsTheRunnerRises()
    {
        StartRun();
        Calm();
        // The first shadow of the first ShadowDimmer must lose more than 0.2 alpha 0.3 s into a
        // jump.
        var shadow = scene.GetComponentsInChildren<ShadowDimmer>()[0].shadows[0];
        float grounded = shadow.color.a;
        Key("W");
        Wait(0.3f);
        Assert.True(shadow.color.a < grounded - 0.2f);
    }

    private class CollisionRecorder : MonoBehaviour
    {
        public readonly List<Collision2D> collisions = new List<Collision2D>();

        /// <summary>
        /// Private and found by name, like any Unity message; each collision it receives is kept
        /// for the assert.
        /// </summary>
        private void OnCollisionEnter2D(Collision2D collision)
        {
            collisions.Add(collision);
        }
    }

    [Fact]
    public void PassCollisionToRigidBodyForwardsToTheOtherBody()
    {
        // A static collider relay with PassCollisionToRigidBody at the origin, and a body 1.2
        // units above it that falls for 0.5 s. The body's recorder must get a collision whose
        // otherCollider is the relay's box.
        var relay = new GameObject("Relay");
        var relayBox = relay.AddComponent<BoxCollider2D>();
        relay.AddComponent<PassCollisionToRigidBody>();
        var falling = new GameObject("Falling");
        falling.transform.position = new Vector3(0, 1.2f, 0);
        falling.AddComponent<Rigidbody2D>();
        falling.AddComponent<BoxCollider2D>();
        var recorder = falling.AddComponent<CollisionRecorder>();
        Wait(0.5f);
        Assert.Contains(recorder.collisions, c => c.otherCollider == relayBox);
    }
}
