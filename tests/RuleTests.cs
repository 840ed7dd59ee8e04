/*
 * Exercises the game's core rules through the GameTest helpers. Most facts start a run or launch,
 * steer the world with placed pieces, waits and clicks, then assert on the shared Data, World and
 * Character state. Many facts pin exact numbers, such as continue prices, the score formula,
 * upgrade totals and placement offsets, so a change to those rules shows up here. The save and
 * language facts touch save.gd under Application.persistentDataPath and the UI culture, and rely
 * on Launch reading that state again.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using SmartLocalization;
using UnityEngine;
using Xunit;
using Type = AchievementsController.AchievementType;

// The rules that the jobs rest on.
public class RuleTests : GameTest
{
    [Fact]
    public void AchievementsCountPerRunWithinTheirTimeAndUnlockTheNextLevelAndARunWithAPowerUpIsNoRunWithoutOne()
    {
        var achievements = AchievementsController.i;
        // Run ids keep the counts apart. The coin value checked below is 10, run 2's coins alone,
        // not 30 + 10.
        Data.runID = 1;
        achievements.processAchievement(30, Type.COINS);
        achievements.processAchievement(60, Type.DISTANCE);
        Data.runID = 2;
        achievements.processAchievement(10, Type.COINS);
        achievements.processAchievement(40, Type.DISTANCE);
        Assert.Equal(10, Data.achievements[1].value);
        // Run 1's distance of 60 already met achievement 0, so it stays achieved even though run 2
        // only reached 40.
        Assert.True(Data.achievements[0].achieved);
        Assert.Equal(1, Data.achievementsLevel);
        // Adding 40 coins to run 2's 10, plus one continue, moves achievementsLevel from 1 to 2.
        achievements.processAchievement(40, Type.COINS);
        achievements.processAchievement(1, Type.CONTINUE);
        Assert.Equal(2, Data.achievementsLevel);
        achievements.processAchievement(1, Type.KILL);
        Assert.Equal(1, Data.achievements[5].value);

        Data.achievementsLevel = 4;
        // The third argument times the trip. A trip at 12 is not counted and one at 5 is, so the
        // limit lies between them.
        achievements.processAchievement(1, Type.TRIP, 12);
        Assert.Equal(0, Data.achievements[9].value);
        achievements.processAchievement(1, Type.TRIP, 5);
        Assert.True(Data.achievements[9].achieved);

        Data.achievementsLevel = 8;
        // Achievement 22 ignores a run in which power-up 3 was collected, so its value stays 0.
        // The next run, without it, counts its Distance.
        StartRun();
        Calm();
        Place(World.obstacleContainer.collectablePrefabs[3], 2);
        Wait(1);
        Crash();
        Assert.Equal(0, Data.achievements[22].value);
        Click("Again");
        Wait(4);
        Calm();
        Crash();
        Assert.Equal(Distance, Data.achievements[22].value);
    }

    [Fact]
    public void ContinueTakesRunCoinsFirstThenTheBankAndCostsMoreEachTime()
    {
        // Continue prices double: 50, then 100, then 200. With 60 run coins, the first takes 50 of
        // them and leaves 10. The second takes those 10 plus 90 from the bank (500 to 410). The
        // third takes 200 from the bank.
        Data.coins = 500;
        StartRun();
        Calm();
        World.reloadCoinsCollected(60);
        MainController.i.OnContinueClicked();
        Assert.Equal(10, World.COINS_COLLECTED);
        Assert.Equal(500, Data.coins);
        Wait(4);
        MainController.i.OnContinueClicked();
        Assert.Equal(0, World.COINS_COLLECTED);
        Assert.Equal(410, Data.coins);
        Wait(4);
        MainController.i.OnContinueClicked();
        Assert.Equal(210, Data.coins);
        Assert.Equal(3, World.continueCount);
    }

    [Fact]
    public void RefusingToContinueShowsTheResult()
    {
        // With 60 coins the continue dialog is shown, and refusing it spends nothing.
        Data.coins = 60;
        StartRun();
        Calm();
        Crash();
        Assert.True(World.continueDialog.dialogVisible);
        Click("ContinueNo");
        Wait(1);
        Assert.False(World.continueDialog.dialogVisible);
        Assert.True(World.resultDialog.dialogVisible);
        Assert.Equal(60, Data.coins);
    }

    [Fact]
    public void LivesFollowTheUpgradeTheIndicatorsShowThemAndImmortalitySavesThem()
    {
        // Lives upgrade level 3 gives 4 lives. After one is lost, indicators 0 to 2 show full and
        // indicator 3 shows empty. Indicators 4 and 5 are disabled, so slots past the maximum are
        // hidden rather than shown empty.
        Data.livesUpgradeLevel = 3;
        Data.immortalityUpgradeLevel = 1;
        StartRun();
        Calm();
        Assert.Equal(4, World.LIVES);
        World.removeLife();
        var indicators = World.livesIndicators;
        Assert.All(indicators.Take(3), i => Assert.True(i.enabled && i.sprite == World.fullLifeSprite));
        Assert.True(indicators[3].enabled && indicators[3].sprite == World.emptyLifeSprite);
        Assert.False(indicators[4].enabled || indicators[5].enabled);

        // Power-up 1 is taken before the box at 3, so the box costs no life and LIVES stays 3. The
        // immortality is still on 5 s later and is gone 1.5 s after that.
        Place(World.obstacleContainer.collectablePrefabs[1], 2);
        Wait(0.5f);
        Place(Box, 3);
        Wait(1);
        Assert.Equal(3, World.LIVES);
        Wait(4);
        Assert.True(Character.isImmortal);
        Wait(1.5f);
        Assert.False(Character.isImmortal);
    }

    [Fact]
    public void ATripOrAFallEndsTheLastLifeAndAContinueAfterAFallLandsOnTheGround()
    {
        StartRun();
        Calm();
        // Removing a life leaves the run on its last one, so the trip over obstacle 1 kills the
        // character and the result dialog appears.
        World.removeLife();
        Place(World.obstacleContainer.obstaclePrefabs[1], 3);
        Wait(3);
        Assert.True(Character.isDead);
        Assert.True(World.resultDialog.dialogVisible);

        Click("Again");
        Wait(4);
        Calm();
        // The first ground piece that starts more than 1 unit ahead of the character is damaged to
        // make a hole. The 50 coins then cover the first continue.
        var ground = World.groundContainer.movables.Select(g => (Ground)g).OrderBy(g => g.t.position.x).ToList();
        var hole = ground.First(g => g.getLeftBoundPosition() > Character.transform.position.x + 1);
        hole.setState(GroundContainer.GroundState.DAMAGED, World.groundContainer);
        Data.coins = 50;
        Wait(4);
        Assert.True(Character.isDead);
        Assert.Equal(0, World.LIVES);
        // The fall leaves the character below y = -3. Continuing puts it back at about -2.95,
        // checked to one decimal place.
        Assert.True(Character.transform.position.y < -3);
        Click("ContinueYes");
        Wait(4);
        Assert.False(Character.isDead);
        Assert.Equal(-2.95f, Character.transform.position.y, 1);
    }

    [Fact]
    public void TheScoreAndStampFollowTheRunAndTheBestOnlyRises()
    {
        StartRun();
        Calm();
        World.StopMoving();
        Data.maxScore = 1000;
        // The score is kills × 5 + whole distance + 3 coins. 41 kills give 208, and the 200-kill
        // case gives 1003. Only that last case beats the stored best of 1000, so maxScore ends at
        // 1003 and lower runs never lower it. The 100 and 99 distance cases mark where Good gives
        // way to Untouchable or Epic. 200 kills with hits still earn No mercy.
        var cases = new (int kills, float distance, bool noHits, string stamp)[]
        {
            (41, 0, true, "No mercy!"), (0, 301, true, "What a thief!"), (21, 0, true, "Brutal!"),
            (0, 100, true, "Untouchable!"), (0, 100, false, "Epic!"), (0, 99, true, "Good!"), (200, 0, false, "No mercy!")
        };
        foreach (var run in cases)
        {
            World.ENEMIES_KILLED = run.kills;
            World.TOTAL_DISTANCE = run.distance;
            World.noEnemyHits = run.noHits;
            World.COINS_COLLECTED = 3;
            World.resultDialog.ShowDialog();
            Assert.Equal(run.stamp, World.resultDialog.stampText.text);
            Assert.Equal(run.kills * 5 + (int)run.distance + 3, World.CURRENT_SCORE);
            World.resultDialog.HideDialog(null);
            Wait(0.3f);
        }
        Assert.Equal(1003, Data.maxScore);
    }

    [Fact]
    public void UpgradesStopAtTheirLastStepAndNeedTheCoins()
    {
        // 10 coins buy nothing: the level stays at 1 and the coins stay at 10.
        Data.coins = 10;
        Click("Shop");
        Wait(2);
        Click("BuyLives");
        Assert.Equal(1, Data.livesUpgradeLevel);
        Assert.Equal(10, Data.coins);
        Data.coins = 100000;
        // Six rounds are more than any upgrade can take. The total spent equals exactly 8500 for
        // lives and 15000 each for immortality and double coins, so clicks at the cap cost
        // nothing.
        for (int i = 0; i < 6; i++)
        {
            Click("BuyLives");
            Click("BuyImmortality");
            Click("BuyDoubleCoins");
        }
        Assert.Equal(new[] { 4, 5, 5 }, new[] { Data.livesUpgradeLevel, Data.immortalityUpgradeLevel, Data.doubleCoinsUpgradeLevel });
        Assert.Equal(100000 - 8500 - 15000 - 15000, Data.coins);
        Assert.Equal(new[] { "MAX", "MAX", "MAX" }, new[] { Text("LivesPrice"), Text("ImmortalityPrice"), Text("DoubleCoinsPrice") });
    }

    [Fact]
    public void SaveWritesWhatLoadReadsAndWithoutASaveTheGameStartsFresh()
    {
        Data.coins = 77;
        Data.achievements[3].value = 4;
        Data.firstStart = false;
        PlayerController.Save();
        // With Data cleared, the values below can only come from the file that Load reads back.
        PlayerController.Data = null;
        Assert.True(PlayerController.Load());
        Assert.Equal(77, Data.coins);
        Assert.Equal(4, Data.achievements[3].value);
        Assert.False(Data.firstStart);

        // Without the file, Launch starts fresh: no coins, firstStart set and all 30 achievements
        // created.
        File.Delete(Path.Combine(Application.persistentDataPath, "save.gd"));
        Launch();
        Assert.Equal(0, Data.coins);
        Assert.True(Data.firstStart);
        Assert.Equal(30, Data.achievements.Count);

        // A file that cannot be read as a save is treated as no save. Load then succeeds, which
        // shows that a readable save is in place again.
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "save.gd"), "not a save");
        PlayerController.Data = null;
        Launch();
        Assert.Equal(0, Data.coins);
        Assert.True(PlayerController.Load());
    }

    [Fact]
    public void TheLanguageComesFromTheSystemUntilOneIsChosen()
    {
        // The UI culture is ambient state that later tests see, so finally restores it even when
        // an assert fails.
        var culture = CultureInfo.CurrentUICulture;
        try
        {
            // Each launch starts without a save, so the system culture decides the language. nl-NL
            // gets the English "Good!".
            foreach (var (name, good) in new[] { ("fr-FR", "Bien !"), ("pt-BR", "Bom!"), ("nl-NL", "Good!"), ("it-IT", "Bene!") })
            {
                File.Delete(Path.Combine(Application.persistentDataPath, "save.gd"));
                CultureInfo.CurrentUICulture = new CultureInfo(name);
                Launch();
                Assert.Equal(good, LanguageManager.Instance.GetTextValue("GOOD"));
            }
            // A chosen language outlasts a relaunch under another culture. After choosing id 4,
            // de-DE still gives "¡Bien!".
            PlayerController.PlayerInstance.setLangByID(4);
            Assert.Equal("¡Bien!", LanguageManager.Instance.GetTextValue("GOOD"));
            CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
            Launch();
            Assert.Equal("¡Bien!", LanguageManager.Instance.GetTextValue("GOOD"));
        }
        finally
        {
            CultureInfo.CurrentUICulture = culture;
        }
    }

    [Fact]
    public void TheGeneratorRaisesTheSpeedOncePerTierPlacesNoPowerUpThatCannotBeHadAndMakesHolesOnlyWhereNothingStands()
    {
        StartRun();
        Calm();
        var generator = World.worldGenerator;
        // A distance of 31 raises SPEED to at least 9. Notifying the same distance again leaves it
        // unchanged, so each tier raises the speed only once.
        generator.notifyGenerator(31f);
        Wait(2.5f);
        Assert.True(World.SPEED >= 9);
        float speed = World.SPEED;
        generator.notifyGenerator(31f);
        Wait(1.5f);
        Assert.Equal(speed, World.SPEED);

        var prefabs = World.obstacleContainer.collectablePrefabs;
        // Power-ups 3 and 1 are placed and given time, then raised ground is generated. Every
        // collectable left in the container afterwards is a coin.
        Place(prefabs[3], 2);
        Place(prefabs[1], 2.5f);
        Wait(1);
        generator.notifyGenerator(World.raisedGroundContainer);
        Assert.True(World.raisedGroundContainer.isThereRaisedGround());
        Assert.All(World.obstacleContainer.movables.OfType<Collectable>(), c => Assert.Equal(Collectable.CollectableType.COIN, c.type));

        World.StopMoving();
        var ground = World.groundContainer;
        // A box stands 4 past the last ground piece, where the hole would go. So the recycled
        // first piece stays NORMAL, the hole request stays pending and the piece moves to the end.
        generator.generateGroundHole = true;
        var blocker = Place(Box, ground.getLastMovable().getRightBoundPosition() + 4 - Character.transform.position.x);
        var first = (Ground)ground.movables[0];
        ground.outOfScreen = first;
        generator.notifyGenerator(ground);
        Assert.Equal(GroundContainer.GroundState.NORMAL, first.groundState);
        Assert.True(generator.generateGroundHole);
        Assert.Same(first, ground.getLastMovable());

        // The second recycled piece is placed 4 units after the first and becomes the DAMAGED
        // hole, which clears the flag.
        var second = (Ground)ground.movables[1];
        ground.outOfScreen = second;
        generator.notifyGenerator(ground);
        Assert.Equal(GroundContainer.GroundState.DAMAGED, second.groundState);
        Assert.False(generator.generateGroundHole);
        Assert.Equal(first.getRightBoundPosition() + 4, second.t.localPosition.x, 3);
    }

    [Fact]
    public void ContainersPlaceAfterTheLastPieceOrAfterTheRightScreenEdge()
    {
        StartRun();
        World.StopMoving();
        var decor = World.decorContainer;
        var prefab = decor.decorPrefabs[0];
        // With no piece beyond the screen, the first decor goes 1.5 past CAMERA_W. The next goes
        // after that piece's right edge, plus 1.5, plus the relative 2.
        var near = decor.addAfterLastRelative(Object.Instantiate(prefab, decor.transform), 2);
        Assert.Equal(MainController.CAMERA_W + 1.5f, near.t.localPosition.x, 3);
        var far = decor.addAfterLastRelative(Object.Instantiate(prefab, decor.transform), 2);
        Assert.Equal(near.getRightBoundPosition() + 1.5f + 2, far.t.localPosition.x, 3);
    }

    [Fact]
    public void PiecesLeavingTheScreenAreRemovedAndObstaclesReplaced()
    {
        StartRun();
        // Turning the colliders off and making the body kinematic keep the character from hitting
        // anything while pieces scroll past.
        foreach (var box in Character.boxColliders) box.gameObject.SetActive(false);
        Character.rigidBody.isKinematic = true;
        var obstacles = World.obstacleContainer.movables;
        var defaults = obstacles.ToList();
        Wait(5);
        // Unity's == null is true for a destroyed object, so the list is checked by reference
        // separately.
        Assert.True(defaults[0] == null);
        Assert.DoesNotContain(obstacles, m => ReferenceEquals(m, defaults[0]));
        Assert.Contains(obstacles, m => m is Obstacle && !defaults.Contains(m) && m.getLeftBoundPosition() > MainController.CAMERA_W);
        var coin = obstacles.OfType<Collectable>().OrderBy(c => c.t.localPosition.x).First();
        // This waits the time the coin needs to travel its x plus CAMERA_W plus 2 units at SPEED.
        Wait((coin.t.localPosition.x + MainController.CAMERA_W + 2) / World.SPEED);
        Assert.True(coin == null);
        Assert.DoesNotContain(obstacles, m => ReferenceEquals(m, coin));
    }
}
