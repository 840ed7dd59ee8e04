// Builds in code what Unity's main scene and prefabs held: every object the scripts reference,
// their serialized fields, the buttons' wiring and blank placeholder art. World units: the ground's
// top is at y -3.5; UI units: pixels of a 1920 x 1080 canvas centred on the origin.
using System;
using DG.Tweening;
using SmartLocalization.Editor;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Build makes two inactive roots, one for the scene and one for prefab templates. It fills the
/// scene top-down: camera, player, achievements, sound and the MainController, then a shared canvas
/// and the five screens. Each screen builder takes that canvas and the MainController, wires button
/// clicks to its handlers and returns the screen controller that Build stores on it. Every screen's
/// canvas group starts inactive, and so do the root nodes of all screens except the menu, so
/// controllers decide what shows. The scene root is activated only at the end; the prefab root
/// never is, so its templates stay dormant while copies made under scene containers go live with
/// the scene.
/// </summary>
public static class MainScene
{
    /// <summary>
    /// Pieces resting on the ground are centred at GroundTop plus half their height, so the 1-tall
    /// box sits at -3.0 and the 0.45-tall log at -3.275.
    /// </summary>
    public const float GroundTop = -3.5f;
    /// <summary>
    /// A y of 1500 pixels is beyond the canvas's top edge at 540, so a dialog built here starts out
    /// of view.
    /// </summary>
    private static readonly Vector3 HiddenDialog = new Vector3(0, 1500, 0);

    public static GameObject Build()
    {
        // Components added under an inactive root get no Awake or OnEnable until it is activated,
        // which lets every serialized field below be set before any script runs.
        var scene = new GameObject("Scene");
        scene.SetActive(false);
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);

        var camera = Node("Main Camera", scene.transform);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraAutoResize>().ENABLED = true;

        Node("Player", scene.transform).AddComponent<PlayerController>();
        Node("Achievements", scene.transform).AddComponent<AchievementsController>();
        BuildSound(scene.transform);
        var main = Node("Main", scene.transform).AddComponent<MainController>();

        var canvas = Node("Canvas", scene.transform, 0, 0, true).transform;
        // Added first under the canvas, so each screen's items, added later, draw above it;
        // transparent black with raycastTarget off, it shows nothing and lets clicks through until
        // a controller changes it.
        main.dimmReference = Node("Dim", canvas, 0, 0, true).AddComponent<Image>();
        main.dimmReference.color = new Color(0, 0, 0, 0);
        main.dimmReference.raycastTarget = false;

        // These calls fix the sibling order of the screens' canvas groups, and later siblings draw
        // on top: game, menu, shop, achievements, info. Only the game world gets the prefab root.
        main.gameWorldController = BuildGameWorld(scene.transform, canvas, prefabs.transform, main);
        main.menuWorldController = BuildMenu(scene.transform, canvas, main);
        main.shopWorldController = BuildShop(scene.transform, canvas, main);
        main.achievementsControllerView = BuildAchievements(scene.transform, canvas, main);
        main.infoController = BuildInfo(scene.transform, canvas, main);

        scene.SetActive(true);
        return scene;
    }

    /// <summary>
    /// Passing false to SetParent keeps the node's local pose rather than its world pose, so x and
    /// y become an offset from the parent and z is always zero. With ui set, the GameObject is
    /// created with a RectTransform in place of its Transform.
    /// </summary>
    private static GameObject Node(string name, Transform parent, float x = 0, float y = 0, bool ui = false)
    {
        var node = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        node.transform.SetParent(parent, false);
        node.transform.localPosition = new Vector3(x, y, 0);
        return node;
    }

    /// <summary>
    /// At 100 pixels per unit with a centred pivot, a sprite spans its pixel size divided by 100 in
    /// world units, so Art(800, 260) is 8 by 2.6 units.
    /// </summary>
    private static Sprite Art(int width, int height)
    {
        return Sprite.Create(new Texture2D(width, height), new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f), 100);
    }

    private static Text Label(string name, Transform parent, float x, float y, string text = "")
    {
        var label = Node(name, parent, x, y, true).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// The action is added as a runtime onClick listener on a node carrying a 200 by 80 blank
    /// Image; callers use the returned Button to reach its image or GameObject.
    /// </summary>
    private static Button Click(string name, Transform parent, float x, float y, Action action)
    {
        var node = Node(name, parent, x, y, true);
        node.AddComponent<Image>().sprite = Art(200, 80);
        var button = node.AddComponent<Button>();
        button.onClick.AddListener(action);
        return button;
    }

    /// <summary>
    /// The tag goes on the collider's own child node, so collision code sees that tag rather than
    /// the tag of the piece; the box has zero offset and is centred on x and y.
    /// </summary>
    private static BoxCollider2D Box(string name, Transform parent, string tag, float x, float y, float width, float height, bool trigger = false)
    {
        var node = Node(name, parent, x, y);
        node.tag = tag;
        var box = node.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
        return box;
    }

    /// <summary>
    /// Width and height are in world units. The sprite gets width times 100 by height times 100
    /// pixels, truncated, which Art's 100 pixels per unit turns back into the same size, and
    /// combinedSize records it. Each piece sits at x 0 and the given y.
    /// </summary>
    private static T Piece<T>(string name, Transform parent, float y, float width, float height) where T : Movable
    {
        var node = Node(name, parent, 0, y);
        node.AddComponent<SpriteRenderer>().sprite = Art((int)(width * 100), (int)(height * 100));
        var movable = node.AddComponent<T>();
        movable.combinedSize = new Vector3(width, height, 0);
        return movable;
    }

    /// <summary>
    /// The dialog starts at HiddenDialog and records it as its hidden position, with the canvas
    /// centre as its visible one. Its dim image starts transparent and disabled, and its single
    /// fire particle sits 300 pixels below the middle.
    /// </summary>
    private static GameDialog Dialog(string name, Transform parent, GameDialog.GameDialogType type)
    {
        var node = Node(name, parent, HiddenDialog.x, HiddenDialog.y, true);
        var dialog = node.AddComponent<GameDialog>();
        dialog.type = type;
        dialog.hiddenPosition = HiddenDialog;
        dialog.visiblePosition = Vector3.zero;
        dialog.dialogDim = Node("DialogDim", node.transform, 0, 0, true).AddComponent<Image>();
        dialog.dialogDim.color = new Color(0, 0, 0, 0);
        dialog.dialogDim.enabled = false;
        dialog.particle = Node("Particle", node.transform, 0, 0, true).AddComponent<ParticleSystem>();
        dialog.fireParticles = new[] { Node("Fire", node.transform, 0, -300, true).AddComponent<ParticleSystem>() };
        return dialog;
    }

    /// <summary>
    /// All audio sources sit on one node, and each call of Source adds another, so the five fields
    /// get five separate sources. The three music sources and scoreCount loop; effects does not.
    /// </summary>
    private static void BuildSound(Transform scene)
    {
        var node = Node("Sound", scene);
        var sound = node.AddComponent<SoundManager>();
        AudioSource Source(bool loop)
        {
            var source = node.AddComponent<AudioSource>();
            source.loop = loop;
            return source;
        }
        // Enum.GetNames returns names ordered by the enum's underlying values, so clip i is named
        // after the i-th value. Each clip is 22050 mono samples at 44100 Hz, half a second, with
        // no data written.
        AudioClip[] Clips(Type sounds)
        {
            return Array.ConvertAll(Enum.GetNames(sounds), n => AudioClip.Create(n, 22050, 1, 44100, false));
        }
        sound.menuMusic = Source(true);
        // 441000 stereo samples at 44100 Hz make each music clip ten seconds long.
        sound.menuMusic.clip = AudioClip.Create("Menu", 441000, 2, 44100, false);
        sound.gameMusic = Source(true);
        sound.gameMusic.clip = AudioClip.Create("Game", 441000, 2, 44100, false);
        sound.resultMusic = Source(true);
        sound.resultMusic.clip = AudioClip.Create("Result", 441000, 2, 44100, false);
        sound.effects = Source(false);
        sound.scoreCount = Source(true);
        sound.characterSounds = Clips(typeof(SoundManager.CharacterSound));
        sound.uiSounds = Clips(typeof(SoundManager.UiSound));
    }

    private static MenuWorldController BuildMenu(Transform scene, Transform canvas, MainController main)
    {
        var node = Node("Menu", scene);
        var menu = node.AddComponent<MenuWorldController>();

        var lightning = Node("Lightning", node.transform).AddComponent<LightningEffect>();
        menu.lightningEffect = lightning;
        lightning.timeBetwenStrikes = new Vector2(2, 5);
        lightning.lightnings = new DOTweenAnimation[3];
        for (int i = 0; i < lightning.lightnings.Length; i++)
        {
            // x is i * 4 - 4, so the three strikes stand at -4, 0 and 4, three units up, and their
            // durations run 0.3, 0.4 and 0.5 seconds.
            lightning.lightnings[i] = Node("Strike" + i, lightning.transform, i * 4 - 4, 3).AddComponent<DOTweenAnimation>();
            lightning.lightnings[i].duration = 0.3f + i * 0.1f;
        }
        lightning.lightOverlay = Node("LightOverlay", lightning.transform).AddComponent<DOTweenAnimation>();

        var background = Node("Background", node.transform, 0, 0);
        // The path and the scale tween share the background node, so both act on the same
        // transform.
        menu.moveBackgroundPath = background.AddComponent<DOTweenPath>();
        menu.scaleBackground = background.AddComponent<DOTweenAnimation>();
        menu.scaleBackground.duration = 0.5f;

        var items = Node("MenuCanvas", canvas, 0, 0, true);
        items.SetActive(false);
        menu.menuCanvasItems = items;
        menu.totalCoins = Label("BankCoins", items.transform, -700, 450);
        menu.maxScore = Label("BestScore", items.transform, 700, 450);
        // The order matters: buttons[2] (Achievements) and buttons[4] (Sounds) are picked by index
        // below, and menuItemPaths gets one DOTweenPath per button in this same order.
        var buttons = new[]
        {
            Click("Play", items.transform, 0, 100, main.OnPlayClicked),
            Click("Shop", items.transform, -300, -150, main.OnShopClicked),
            Click("Achievements", items.transform, 0, -150, main.OnAchievementsClicked),
            Click("Info", items.transform, 300, -150, main.OnInfoClicked),
            Click("Sounds", items.transform, 800, -450, main.OnSoundsClicked)
        };
        menu.menuItemPaths = Array.ConvertAll(buttons, b => b.gameObject.AddComponent<DOTweenPath>());
        menu.soundsImage = buttons[4].image;
        // The on sprite is the blank sprite Click gave the Sounds button; the off sprite is a
        // separate blank of the same size.
        menu.soundsOnSprite = menu.soundsImage.sprite;
        menu.soundsOffSprite = Art(200, 80);
        // The badge is a child of the Achievements button, 80 right and 40 up from its centre. It
        // starts at scale zero, so it is invisible until scaled up.
        menu.newAchievementImage = (RectTransform)Node("NewAchievement", buttons[2].transform, 80, 40, true).transform;
        menu.newAchievementImage.gameObject.AddComponent<Image>().sprite = Art(40, 40);
        menu.newAchievementImage.localScale = new Vector3(0, 0, 0);

        // The exit dialog lives inside the menu's canvas group, so it is hidden and shown with
        // that group; it uses the PAUSE type.
        menu.exitDialog = Dialog("ExitDialog", items.transform, GameDialog.GameDialogType.PAUSE);
        Label("ExitQuestion", menu.exitDialog.transform, 0, 100, "Exit?");
        menu.exitDialog.yesButton = Click("ExitConfirm", menu.exitDialog.transform, -150, -100, main.OnExitConfirmClicked).gameObject;
        menu.exitDialog.noButton = Click("ExitCancel", menu.exitDialog.transform, 150, -100, main.OnExitCancelClicked).gameObject;
        return menu;
    }

    private static ShopController BuildShop(Transform scene, Transform canvas, MainController main)
    {
        // The shop node and its canvas group both start inactive. The three buy buttons call the
        // shop's own handlers, and only the back button goes to MainController.
        var node = Node("Shop", scene);
        node.SetActive(false);
        var shop = node.AddComponent<ShopController>();
        var items = Node("ShopCanvas", canvas, 0, 0, true);
        items.SetActive(false);
        shop.shopCanvasItems = items;
        shop.totalCoins = Label("ShopCoins", items.transform, -700, 450);
        shop.livesPrice = Label("LivesPrice", items.transform, -500, -100);
        shop.immortalityPrice = Label("ImmortalityPrice", items.transform, 0, -100);
        shop.doubleCoinsPrice = Label("DoubleCoinsPrice", items.transform, 500, -100);
        Click("BuyLives", items.transform, -500, -200, shop.OnLivesUpgradeClicked);
        Click("BuyImmortality", items.transform, 0, -200, shop.OnImmortalityUpgradeClicked);
        Click("BuyDoubleCoins", items.transform, 500, -200, shop.OnDoubleCoinsUpgradeClicked);
        Click("ShopBack", items.transform, -800, -450, main.OnBackToMenuClicked);
        return shop;
    }

    private static AchievementsControllerView BuildAchievements(Transform scene, Transform canvas, MainController main)
    {
        var node = Node("AchievementsView", scene);
        node.SetActive(false);
        var view = node.AddComponent<AchievementsControllerView>();
        var items = Node("AchievementsCanvas", canvas, 0, 0, true);
        items.SetActive(false);
        view.achievCanvasItems = items;
        view.totalCoins = Label("AchievementsCoins", items.transform, -700, 450);
        view.maxDistance = Label("AchievementsBest", items.transform, 700, 450);
        Click("AchievementsBack", items.transform, -800, -450, main.OnBackToMenuClicked);
        view.achievScrollRect = Node("Scroll", items.transform, 0, 0, true).AddComponent<ScrollRect>();
        // The content rect sits 300 pixels up inside the scroll rect and measures 1400 by 461
        // pixels.
        view.achievScrollContent = (RectTransform)Node("Content", view.achievScrollRect.transform, 0, 300, true).transform;
        view.achievScrollContent.sizeDelta = new Vector2(1400, 461);

        var group = Node("Group", view.achievScrollContent, 0, 0, true);
        view.achievementGroup = group;
        var enabledSprite = Art(200, 80);
        var disabledSprite = Art(200, 80);
        for (int i = 0; i < 3; i++)
        {
            // Entries run down the content at y 130, 0 and -130, with IDs 0 to 2 and keys
            // ACHIEVEMENT_1 to ACHIEVEMENT_3; both button sprites are shared by all three entries.
            var entryNode = Node("Entry", group.transform, 0, 130 - i * 130, true);
            var entry = entryNode.AddComponent<AchievementEntry>();
            entry.ID = i;
            entry.enabledBtnImage = enabledSprite;
            entry.disabledBtnImage = disabledSprite;
            entry.claimBtn = Click("Claim", entryNode.transform, 500, 0, () => { });
            entry.reward = Label("Reward", entryNode.transform, 300, 0);
            entry.progress = Label("Progress", entryNode.transform, 100, 0);
            var title = Label("Achievement", entryNode.transform, -400, 0);
            // LocalizedText writes into the title's own Text, handed to it through textObject
            // rather than looked up.
            entry.localizedText = title.gameObject.AddComponent<LocalizedText>();
            entry.localizedText.textObject = title;
            entry.localizedText.localizedKey = "ACHIEVEMENT_" + (i + 1);
            view.achievementEntryList.Add(entry);
        }
        Node("CurrentLevel", group.transform, -650, 0, true).AddComponent<Image>().sprite = Art(40, 400);
        // achievementTextKeys holds 30 keys, ACHIEVEMENT_1 to ACHIEVEMENT_30, for indexes 0 to 29,
        // while only three entries are built above.
        view.achievementTextKeys = new string[30];
        for (int i = 0; i < view.achievementTextKeys.Length; i++)
        {
            view.achievementTextKeys[i] = "ACHIEVEMENT_" + (i + 1);
        }
        return view;
    }

    private static InfoController BuildInfo(Transform scene, Transform canvas, MainController main)
    {
        var node = Node("Info", scene);
        node.SetActive(false);
        var info = node.AddComponent<InfoController>();
        var items = Node("InfoCanvas", canvas, 0, 0, true);
        items.SetActive(false);
        info.infoCanvasItems = items;
        info.totalCoins = Label("InfoCoins", items.transform, -700, 450);
        info.maxDistance = Label("InfoBest", items.transform, 700, 450);
        Click("InfoBack", items.transform, -800, -450, main.OnBackToMenuClicked);
        // Six buttons spaced 250 pixels apart from -625 stand at x -625, -375, -125, 125, 375 and
        // 625, centred on the canvas; each passes its index in this array to setLangByID.
        var languages = new[] { "LangEN", "LangDE", "LangPT", "LangFR", "LangES", "LangIT" };
        for (int i = 0; i < languages.Length; i++)
        {
            // A for loop's variable is one variable shared by all passes, so without this copy
            // every lambda would read its final value, 6; id is a fresh variable on each pass.
            int id = i;
            Click(languages[i], items.transform, -625 + i * 250, -250, () => PlayerController.PlayerInstance.setLangByID(id));
        }
        return info;
    }

    private static GameWorldController BuildGameWorld(Transform scene, Transform canvas, Transform prefabs, MainController main)
    {
        var node = Node("GameWorld", scene);
        node.SetActive(false);
        var world = node.AddComponent<GameWorldController>();
        // SPEED starts at 8, the first of the four tier speeds. SpeedPerTier and
        // ObstacleDistancesPerTier both have four entries, so one tier index fits both.
        world.SPEED = 8;
        var generator = node.AddComponent<WorldGenerator>();
        generator.SpeedPerTier = new float[] { 8, 9, 10, 11 };
        generator.ObstacleDistancesPerTier = new[] { new Vector2(12, 18), new Vector2(10, 16), new Vector2(9, 14), new Vector2(8, 12) };
        world.worldGenerator = generator;
        world.defaultScene = node.AddComponent<DefaultScene>();
        world.mistWindZone = Node("Mist", node.transform).AddComponent<WindZone>();

        // The containers must exist before BuildPrefabs, which fills their prefab fields and
        // instantiates the opening layout under their transforms.
        world.groundContainer = Node("GroundContainer", node.transform).AddComponent<GroundContainer>();
        world.wallContainer = Node("WallContainer", node.transform).AddComponent<WallContainer>();
        world.decorContainer = Node("DecorContainer", node.transform).AddComponent<DecorContainer>();
        world.raisedGroundContainer = Node("RaisedGroundContainer", node.transform).AddComponent<RaisedGroundContainer>();
        world.obstacleContainer = Node("ObstacleContainer", node.transform).AddComponent<ObstacleContainer>();
        world.foregroundContainer = Node("ForegroundContainer", node.transform).AddComponent<ForegroundContainer>();
        BuildPrefabs(prefabs, world);

        // The character is built after the prefabs. Its shadow is a separate sprite on the ground
        // line at the character's x of -5.97, and the ShadowDimmer's shadowTracker is the
        // character's own transform.
        main.characterController = BuildCharacter(node.transform);
        var shadow = main.characterController.gameObject.AddComponent<ShadowDimmer>();
        shadow.shadowTracker = shadow.transform;
        shadow.shadows = new[] { Node("CharacterShadow", node.transform, -5.97f, GroundTop).AddComponent<SpriteRenderer>() };

        BuildGameCanvas(canvas, world, main);
        return world;
    }

    private static void BuildPrefabs(Transform prefabs, GameWorldController world)
    {
        // The ground piece is 8 by 2.6 units centred at -4.794. Its top collider is centred 0.994
        // above that and is 0.6 tall, so its top edge is -4.794 + 0.994 + 0.3 = -3.5, which is
        // GroundTop.
        var ground = Piece<Ground>("Ground", prefabs, -4.794f, 8, 2.6f);
        ground.normalGroundColliders = Node("Normal", ground.transform);
        Box("GroundTop", ground.normalGroundColliders.transform, "Ground", 0, 0.994f, 8, 0.6f);
        // The damaged set starts inactive. Its two 2.8-wide boxes span -4 to -1.2 and 1.2 to 4,
        // leaving a 2.4-unit gap in the middle. The full-width Crash_Hole box beneath has its top
        // 0.4 below the ground surface.
        ground.damagedGroundColliders = Node("Damaged", ground.transform);
        ground.damagedGroundColliders.SetActive(false);
        Box("GroundLeft", ground.damagedGroundColliders.transform, "Ground", -2.6f, 0.994f, 2.8f, 0.6f);
        Box("GroundRight", ground.damagedGroundColliders.transform, "Ground", 2.6f, 0.994f, 2.8f, 0.6f);
        Box("Hole", ground.damagedGroundColliders.transform, "Crash_Hole", 0, 0.594f, 8, 0.6f);
        // normalGround is the same sprite the ground prefab shows, while the damaged sprite is a
        // separate 800 by 260 blank.
        world.groundContainer.normalGround = ground.GetComponent<SpriteRenderer>().sprite;
        world.groundContainer.damagedGround = Art(800, 260);

        var wall = Piece<Wall>("Wall", prefabs, 1.18f, 4, 6);
        world.wallContainer.normal = wall.GetComponent<SpriteRenderer>().sprite;
        world.wallContainer.left = Art(400, 600);
        world.wallContainer.right = Art(400, 600);

        var box = Piece<Obstacle>("Box", prefabs, GroundTop + 0.5f, 1, 1);
        box.type = Obstacle.ObstacleType.JUMP_OVER_STACKABLE;
        // The thin Top strip spans 0.4 to 0.5 local, the box's top edge. The narrower Bump box,
        // 0.96 wide, spans -0.5 to 0.4, so the two meet without overlap: a landing surface above
        // and a crash body below.
        box.colliders = new[] { Box("Top", box.transform, "Ground_Obstacle", 0, 0.45f, 1, 0.1f), Box("Bump", box.transform, "Crash_Bump", 0, -0.05f, 0.96f, 0.9f) };
        box.alternateLook = new[] { Art(100, 100), Art(100, 100) };

        var log = Piece<Obstacle>("Log", prefabs, GroundTop + 0.225f, 1, 0.45f);
        log.type = Obstacle.ObstacleType.JUMP_OVER_UNSTACKABLE;
        log.colliders = new[] { Box("Trip", log.transform, "Crash_Trip", 0, 0, 1, 0.45f) };

        var crates = Piece<Obstacle>("Crates", prefabs, GroundTop + 0.6f, 1, 1.2f);
        crates.type = Obstacle.ObstacleType.JUMP_OVER_MULTI;
        // This is the same split as the box, for 1.2 units of height: Top spans 0.5 to 0.6 and
        // Bump spans -0.6 to 0.5.
        crates.colliders = new[] { Box("Top", crates.transform, "Ground_Obstacle", 0, 0.55f, 1, 0.1f), Box("Bump", crates.transform, "Crash_Bump", 0, -0.05f, 0.96f, 1.1f) };

        // Centred at -1.9 and 1.8 tall, the beam spans -2.8 to -1.0, leaving a 0.7-unit gap above
        // the ground.
        var beam = Piece<Obstacle>("Beam", prefabs, GroundTop + 1.6f, 2, 1.8f);
        beam.type = Obstacle.ObstacleType.SLIDE_UNDER;
        // The two triggers fill that gap: at local y -1.25 and 0.7 tall, they span world y -3.5 to
        // -2.8. SlideEnter lies inside the beam's left end (-1.0 to -0.8) and SlideExit just past
        // its right end (1.0 to 1.2).
        beam.colliders = new[]
        {
            Box("Bump", beam.transform, "Crash_Bump", 0, 0, 2, 1.8f),
            Box("SlideEnter", beam.transform, "Untagged", -0.9f, -1.25f, 0.2f, 0.7f, true),
            Box("SlideExit", beam.transform, "Untagged", 1.1f, -1.25f, 0.2f, 0.7f, true)
        };

        // Centred at -2.55 and 0.5 tall, the barrier spans -2.8 to -2.3, leaving the same 0.7-unit
        // gap beneath as the beam.
        var barrier = Piece<Obstacle>("Barrier", prefabs, GroundTop + 0.95f, 1, 0.5f);
        barrier.type = Obstacle.ObstacleType.SLIDE_AND_JUMP;
        barrier.colliders = new[] { Box("Bump", barrier.transform, "Crash_Bump", 0, 0, 1, 0.5f) };

        // The enemy is not made through Piece, so it has no SpriteRenderer and no combinedSize set
        // here; its origin sits on GroundTop.
        var enemy = Node("Enemy", prefabs, 0, GroundTop);
        enemy.tag = "Enemy";
        // These bounds, centred 0.91 up with height 1.82, and the Body box, centred 0.75 up with
        // height 1.5, both put their bottom edge at the origin, on the ground.
        enemy.AddComponent<MeshRenderer>().bounds = new Bounds(new Vector3(0, 0.91f, 0), new Vector3(0.8f, 1.82f, 0));
        var body = enemy.AddComponent<Rigidbody2D>();
        body.gravityScale = 2.5f;
        body.mass = 100;
        enemy.AddComponent<SkeletonAnimation>();
        var enemyObstacle = enemy.AddComponent<Enemy>();
        enemyObstacle.type = Obstacle.ObstacleType.ENEMY;
        // The Hit trigger is a smaller box inside Body: 0.6 by 1.3, centred at 0.65, spanning 0 to
        // 1.3.
        enemyObstacle.colliders = new[] { Box("Body", enemy.transform, "Enemy", 0, 0.75f, 0.8f, 1.5f), Box("Hit", enemy.transform, "Enemy", 0, 0.65f, 0.6f, 1.3f, true) };
        enemyObstacle.bloodParticles = Node("Blood", enemy.transform).AddComponent<ParticleSystem>();

        var obstacles = world.obstacleContainer;
        obstacles.TESTING_MODE = false;
        obstacles.obstaclePrefabs = new[] { box, log, crates, beam, barrier, enemyObstacle };
        obstacles.collectablePrefabs = new[]
        {
            CollectablePiece("Coin", prefabs, Collectable.CollectableType.COIN, 0.5f),
            CollectablePiece("Immortality", prefabs, Collectable.CollectableType.IMMORTALITY, 0.7f),
            CollectablePiece("Life", prefabs, Collectable.CollectableType.LIFE, 0.7f),
            CollectablePiece("DoubleCoin", prefabs, Collectable.CollectableType.COINS_2X, 0.7f)
        };

        var raised = world.raisedGroundContainer;
        raised.raisedGroundPrefabs = new[]
        {
            RaisedPiece("RaisedGroundEnd", prefabs, RaisedGroundContainer.RaisedGroundType.END_RIGHT),
            RaisedPiece("RaisedGroundMiddle", prefabs, RaisedGroundContainer.RaisedGroundType.MIDDLE),
            RaisedPiece("RaisedGroundStart", prefabs, RaisedGroundContainer.RaisedGroundType.END_LEFT)
        };

        var foreground = world.foregroundContainer;
        foreground.foregroundPrefabs = new[]
        {
            ForegroundPiece("ForegroundStart", prefabs, ForegroundContainer.ForegroundType.END_LEFT),
            ForegroundPiece("ForegroundPillar", prefabs, ForegroundContainer.ForegroundType.PILLAR),
            ForegroundPiece("ForegroundMiddle", prefabs, ForegroundContainer.ForegroundType.MIDDLE),
            ForegroundPiece("ForegroundEnd", prefabs, ForegroundContainer.ForegroundType.END_RIGHT)
        };

        // Decor is not made through Piece, so combinedSize is set by hand. Its start and end
        // sprites stand one unit either side of centre, and the middle renderer gets no sprite
        // here, while spritesToChooseFrom offers two heights.
        var decor = Node("Decor", prefabs, 0, 0.5f).AddComponent<Decor>();
        decor.startSprite = Node("Start", decor.transform, -1, 0).AddComponent<SpriteRenderer>();
        decor.startSprite.sprite = Art(100, 300);
        decor.endSprite = Node("End", decor.transform, 1, 0).AddComponent<SpriteRenderer>();
        decor.endSprite.sprite = Art(100, 300);
        decor.randomSprite = Node("Random", decor.transform, 0, 0).AddComponent<SpriteRenderer>();
        decor.spritesToChooseFrom = new[] { Art(100, 200), Art(100, 250) };
        decor.combinedSize = new Vector3(3, 3, 0);
        world.decorContainer.decorPrefabs = new[] { decor };

        var defaults = world.defaultScene.defaultList;
        // Each prefab used by the opening layout is registered under a path, and the entries below
        // name them by these same strings.
        Resources.Register("Prefabs/Ground", ground.gameObject);
        Resources.Register("Prefabs/Wall", wall.gameObject);
        Resources.Register("Prefabs/Box", box.gameObject);
        Resources.Register("Prefabs/Log", log.gameObject);
        Resources.Register("Prefabs/Decor", decor.gameObject);
        Resources.Register("Prefabs/Coin", obstacles.collectablePrefabs[0].gameObject);
        // Ten grounds spaced 8 apart, their own width, with centres from -8.9 to 63.1, cover x
        // -12.9 to 67.1 without gaps.
        for (int i = 0; i < 10; i++)
        {
            defaults.Add(new DefaultScene.DefaultEntry(world.groundContainer.transform, "Prefabs/Ground", new Vector3(-8.9f + i * 8, -4.794f, 0)));
        }
        // Six walls spaced 4 apart, their own width, cover x -10.9 to 13.1.
        for (int i = 0; i < 6; i++)
        {
            defaults.Add(new DefaultScene.DefaultEntry(world.wallContainer.transform, "Prefabs/Wall", new Vector3(-8.9f + i * 4, 1.18f, 0)));
        }
        defaults.Add(new DefaultScene.DefaultEntry(world.decorContainer.transform, "Prefabs/Decor", new Vector3(4, 0.5f, 0)));
        // i / 4 is integer division, so it adds 14 from the fifth coin on. This gives two rows of
        // four coins, at x 6, 7.35, 8.7, 10.05 and 25.4, 26.75, 28.1, 29.45, all at y -2.5.
        for (int i = 0; i < 8; i++)
        {
            defaults.Add(new DefaultScene.DefaultEntry(world.obstacleContainer.transform, "Prefabs/Coin", new Vector3(6 + i * 1.35f + (i / 4) * 14, GroundTop + 1, 0)));
        }
        // Logs at 16 and 44 and boxes at 30 and 58 alternate every 14 units, each seated on
        // GroundTop as its prefab is.
        for (int i = 0; i < 2; i++)
        {
            defaults.Add(new DefaultScene.DefaultEntry(world.obstacleContainer.transform, "Prefabs/Log", new Vector3(16 + i * 28, GroundTop + 0.225f, 0)));
            defaults.Add(new DefaultScene.DefaultEntry(world.obstacleContainer.transform, "Prefabs/Box", new Vector3(30 + i * 28, GroundTop + 0.5f, 0)));
        }
        foreach (var entry in defaults)
        {
            // Each copy is parented to its container, then its local position is overwritten from
            // the entry. The containers are under the inactive game world node, so the copies run
            // nothing until that node is activated.
            var copy = UnityEngine.Object.Instantiate(Resources.Load(entry.prefab), entry.parent) as GameObject;
            copy.transform.localPosition = entry.localPosition;
        }
    }

    /// <summary>
    /// The name also becomes the tag, so the pickups carry the tags Coin, Immortality, Life and
    /// DoubleCoin. The trigger box matches the square sprite's size, and the centre sits at -2.5,
    /// one unit above the ground.
    /// </summary>
    private static Collectable CollectablePiece(string tag, Transform prefabs, Collectable.CollectableType type, float size)
    {
        var collectable = Piece<Collectable>(tag, prefabs, GroundTop + 1, size, size);
        collectable.tag = tag;
        collectable.type = type;
        collectable.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(size, size);
        collectable.GetComponent<BoxCollider2D>().isTrigger = true;
        collectable.gameObject.AddComponent<DOTweenAnimation>().duration = 0.25f;
        return collectable;
    }

    /// <summary>
    /// Raised pieces are 2 by 0.2 at y -0.9, fully covered by a Ground_Raised box; the prefab array
    /// lists END_RIGHT, MIDDLE and END_LEFT in that order.
    /// </summary>
    private static RaisedGround RaisedPiece(string name, Transform prefabs, RaisedGroundContainer.RaisedGroundType type)
    {
        var piece = Piece<RaisedGround>(name, prefabs, -0.9f, 2, 0.2f);
        piece.type = type;
        Box("Top", piece.transform, "Ground_Raised", 0, 0, 2, 0.2f);
        return piece;
    }

    private static Foreground ForegroundPiece(string name, Transform prefabs, ForegroundContainer.ForegroundType type)
    {
        // Foreground pieces are 2 by 3 at y 3.5. The two sub-decors sit 1.5 below the centre, on
        // the piece's bottom edge, and start inactive.
        var piece = Piece<Foreground>(name, prefabs, 3.5f, 2, 3);
        piece.type = type;
        piece.subDecors = Node("SubDecors", piece.transform).transform;
        for (int i = 0; i < 2; i++)
        {
            var sub = Node("SubDecor" + i, piece.subDecors, 0, -1.5f);
            sub.AddComponent<SpriteRenderer>().sprite = Art(100, 100);
            sub.SetActive(false);
        }
        return piece;
    }

    /// <summary>
    /// The 0.1 scale puts the collider sizes and offsets below in tenths of a world unit. With the
    /// node at -2.95, each foot box, 5 tall with offset -3, reaches down to -5.5 local, which is
    /// -0.55 in world units, so its bottom lands at -3.5, GroundTop.
    /// </summary>
    private static CharacterController BuildCharacter(Transform world)
    {
        var node = Node("Character", world, -5.97f, -2.95f);
        node.tag = "Player";
        node.transform.localScale = new Vector3(0.1f, 0.1f, 1);
        var body = node.AddComponent<Rigidbody2D>();
        body.gravityScale = 2.5f;
        body.mass = 2;
        node.AddComponent<SkeletonAnimation>();
        var character = node.AddComponent<CharacterController>();
        character.isDoubleCoins = false;
        character.meshRenderer = node.AddComponent<MeshRenderer>();
        character.meshRenderer.bounds = new Bounds(Vector3.zero, new Vector3(1, 2.2f, 0));
        character.stepParticlesLeftFoot = Node("StepParticles", node.transform).AddComponent<ParticleSystem>();
        // Part makes each box a child node at the character's origin and places it by offset
        // instead, so all parts share that origin.
        BoxCollider2D Part(string name, float x, float y, float width, float height)
        {
            var part = Box(name, node.transform, "Player", 0, 0, width, height);
            part.offset = new Vector2(x, y);
            return part;
        }
        // TorsoColliderDead, 12 by 4 at -3.5 local, is 1.2 by 0.4 world units wide and low, and
        // its bottom at -5.5 local matches the feet's.
        character.boxColliders = new[]
        {
            Part("FootLCollider", -1.5f, -3, 3, 5),
            Part("FootRCollider", 1.5f, -3, 3, 5),
            Part("TorsoCollider", 0, 8, 6, 17),
            Part("TorsoColliderDead", 0, -3.5f, 12, 4)
        };
        var sword = Node("Sword", node.transform);
        character.swordAnimation = sword.AddComponent<SkeletonAnimation>();
        // The blade sits under the Sword node, which is also scaled by 0.1. At 12 by 4 with an x
        // offset of 9.5, it reaches from 0.35 to 1.55 world units ahead of the character's origin.
        var blade = Box("Blade", sword.transform, "Sword", 0, 0, 12, 4);
        blade.offset = new Vector2(9.5f, -1.5f);
        return character;
    }

    private static void BuildGameCanvas(Transform canvas, GameWorldController world, MainController main)
    {
        var items = Node("GameCanvas", canvas, 0, 0, true);
        items.SetActive(false);
        world.gameCanvasItems = items;
        world.countDownText = Label("CountDown", items.transform, 0, 200);
        world.distanceText = Label("Distance", items.transform, 0, 450, "0 m");
        world.coinsText = Label("Coins", items.transform, 700, 450, "0");
        world.pauseBtn = (RectTransform)Click("Pause", items.transform, 850, 450, main.OnPauseClicked).transform;

        world.fullLifeSprite = Art(60, 60);
        world.emptyLifeSprite = Art(60, 60);
        // Six life icons step 70 pixels from x -850 to -500 along the top row and start disabled.
        world.livesIndicators = new Image[6];
        for (int i = 0; i < world.livesIndicators.Length; i++)
        {
            world.livesIndicators[i] = Node("Life" + (i + 1), items.transform, -850 + i * 70, 450, true).AddComponent<Image>();
            world.livesIndicators[i].enabled = false;
        }
        world.immortalityIndicator = Node("ImmortalityIndicator", items.transform, -850, 350, true).AddComponent<Image>();
        world.doubleCoinsIndicator = Node("DoubleCoinsIndicator", items.transform, -850, 270, true).AddComponent<Image>();
        // Each power-up has an icon at x -850 and a bar holder at -700, on row 350 for immortality
        // and row 270 for double coins; the 300 by 53 bar is a child of its holder.
        world.imortalityBarHolder = Node("ImmortalityBarHolder", items.transform, -700, 350, true);
        world.imortalityBar = (RectTransform)Node("ImmortalityBar", world.imortalityBarHolder.transform, 0, 0, true).transform;
        world.imortalityBar.gameObject.AddComponent<Image>().sprite = Art(300, 53);
        world.doubleCoinsBarHolder = Node("DoubleCoinsBarHolder", items.transform, -700, 270, true);
        world.doubleCoinsBar = (RectTransform)Node("DoubleCoinsBar", world.doubleCoinsBarHolder.transform, 0, 0, true).transform;
        world.doubleCoinsBar.gameObject.AddComponent<Image>().sprite = Art(300, 53);

        // The instructions panel starts hidden, and its GotIt button calls the game world's own
        // handler.
        world.ingameInstructions = Node("Instructions", items.transform, 0, 0, true).transform;
        world.ingameInstructions.gameObject.SetActive(false);
        Label("InstructionsText", world.ingameInstructions, 0, 100, "W / Up: jump, twice for a double jump. Down: slide. K: sword.");
        Click("GotIt", world.ingameInstructions, 0, -100, world.OnIngameInstructionHide);

        world.pauseDialog = Dialog("PauseDialog", items.transform, GameDialog.GameDialogType.PAUSE);
        Label("Paused", world.pauseDialog.transform, 0, 100, "Paused");
        // In the pause dialog, yes resumes the run and no returns to the menu.
        world.pauseDialog.yesButton = Click("Resume", world.pauseDialog.transform, -150, -100, main.ResumeInGame).gameObject;
        world.pauseDialog.noButton = Click("PauseMenu", world.pauseDialog.transform, 150, -100, main.OnBackToMenuClicked).gameObject;

        // Its labels show the continue price, plus the bank total and run coins on either side of
        // a plus sign.
        var proceed = Dialog("ContinueDialog", items.transform, GameDialog.GameDialogType.CONTINUE);
        world.continueDialog = proceed;
        proceed.continuePrice = Label("ContinuePrice", proceed.transform, 0, 150);
        proceed.totalCoins = Label("ContinueBank", proceed.transform, -150, 50);
        proceed.plus = Label("Plus", proceed.transform, 0, 50, "+");
        proceed.totalCoins2 = Label("ContinueRunCoins", proceed.transform, 150, 50);
        proceed.yesButton = Click("ContinueYes", proceed.transform, -150, -150, main.OnContinueClicked).gameObject;
        proceed.noButton = Click("ContinueNo", proceed.transform, 150, -150, main.OnContinueRefuseClicked).gameObject;

        var result = Dialog("ResultDialog", items.transform, GameDialog.GameDialogType.RESULT);
        world.resultDialog = result;
        // Every result label and the stamp sit 1600 pixels above their row, so even at the
        // dialog's visible position the Enemies row, at 1733, is beyond the canvas top at 540;
        // only the Again and ResultMenu buttons start in view.
        result.enemiesKilled = Label("Enemies", result.transform, -200, 133 + 1600, "Enemies").transform;
        result.distanceRun = Label("DistanceRun", result.transform, -200, 52 + 1600, "Distance").transform;
        result.goldGained = Label("Gold", result.transform, -200, -32 + 1600, "Gold").transform;
        result.totalGained = Label("Total", result.transform, -200, 1600, "Total").transform;
        result.enemiesKilledVal = Label("EnemiesValue", result.transform, 200, 133 + 1600);
        result.distanceRunVal = Label("DistanceValue", result.transform, 200, 52 + 1600);
        result.goldGainedVal = Label("GoldValue", result.transform, 200, -32 + 1600);
        result.totalGainedVal = Label("TotalValue", result.transform, 200, 1600, "0");
        result.stamp = Node("Stamp", result.transform, 300, -537 + 1600, true).transform;
        result.stampText = Label("StampText", result.stamp, 0, 0);
        result.yesButton = Click("Again", result.transform, -150, -300, main.OnResetClicked).gameObject;
        result.noButton = Click("ResultMenu", result.transform, 150, -300, main.OnBackToMenuClicked).gameObject;
    }
}
