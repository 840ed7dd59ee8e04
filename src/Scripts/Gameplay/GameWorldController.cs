/*
 * Runs an endless-runner world. Each frame while moving, it scrolls six containers by a
 * speed-based offset, adds up distance, and periodically refreshes the distance label and notifies
 * the world generator. It also owns the per-run counters (coins, distance, kills, lives,
 * continues, score) that GameDialog reads and writes. It runs the coroutines for the start
 * countdown, the continue rewind and speed ramps. Start wires the container events to the
 * generator, later enables reset the world, and disabling hides open dialogs and banks the
 * collected coins.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GameWorldController : MonoBehaviour
{

    public GroundContainer groundContainer;
    public WallContainer wallContainer;
    public ObstacleContainer obstacleContainer;
    public DecorContainer decorContainer;
    public ForegroundContainer foregroundContainer;
    public RaisedGroundContainer raisedGroundContainer;

    [Space]
    public WorldGenerator worldGenerator;
    public Transform ingameInstructions;

    [Space]
    public float FPS;
    public Text fpsText;

    [Space]
    [Header("Characer Related")]
    public int COINS_COLLECTED = 0;
    public float TOTAL_DISTANCE = 0f;
    public int LIVES = 1;
    public int ENEMIES_KILLED;
    public int CURRENT_SCORE;
    public bool usedBonus;

    public int continueCount;

    [Space]
    public float SPEED = 2.0f;
    public bool noEnemyHits = true;

    [Space]
    public float distanceMultiplicator = 0.5f;
    /// <summary>
    /// Update refreshes the distance label every this many frames and notifies the generator every
    /// notifyUpdateFrame frames. With 5, the label updates on frames 5, 10, 15 and so on.
    /// </summary>
    public int uiDistanceUpdateFrame = 5;
    public int notifyUpdateFrame = 10;

    /// <summary>
    /// True while the run scrolls. StartMoving sets it, and PauseMoving or StopMoving clear it.
    /// Update scrolls only when it is set, and losing focus or pausing the app opens the pause menu
    /// only when it is set.
    /// </summary>
    private bool MOVE_WORLD;

    [Header("Relative to world speed")]
    public float foregroundSpeedCoef = 1;
    public float wallSpeedCoef = 1;

    [Space]
    public DefaultScene defaultScene;
    public GameObject gameCanvasItems;

    [Space]
    [Header("Gameplay UI references")]
    public Text countDownText;
    public Text distanceText;
    public Text coinsText;
    public GameDialog pauseDialog;
    public GameDialog continueDialog;
    public GameDialog resultDialog;
    public RectTransform pauseBtn;

    [Space]
    [Header("PowerUP indicators")]
    public Image[] livesIndicators;
    public Image immortalityIndicator;
    public Image doubleCoinsIndicator;
    public GameObject imortalityBarHolder;
    public GameObject doubleCoinsBarHolder;
    public RectTransform imortalityBar;
    public RectTransform doubleCoinsBar;

    public Sprite fullLifeSprite;
    public Sprite emptyLifeSprite;

    [Space]


    public WindZone mistWindZone;

    /// <summary>
    /// Unity calls OnEnable before Start on the first activation, while firstRun is still true, so
    /// the first run is set up by Start instead. Later enables reset the world. COINS_COLLECTED is
    /// zeroed first because OnDisable already banked those coins, so the transfer inside
    /// resetGameWorld adds nothing.
    /// </summary>
    private void OnEnable()
    {
        gameCanvasItems.SetActive(true);
        if (!firstRun)
        {
            Debug.Log("GWC-not first run");

            COINS_COLLECTED = 0;

            resetGameWorld();

            SoundManager.i.playGameMusic();
        }

    }

    private bool firstRun = true;

    /// <summary>
    /// Hides any open dialog and banks this run's coins into the saved player data before the
    /// gameplay canvas is switched off.
    /// </summary>
    private void OnDisable()
    {
        if (pauseDialog.dialogVisible)
            pauseDialog.HideDialog(() => { });
        if (continueDialog.dialogVisible)
            continueDialog.HideDialog(() => { });
        if (resultDialog.dialogVisible)
            resultDialog.HideDialog(() => { });

        transferCoinsToPlayer();
        gameCanvasItems.SetActive(false);
    }

    private void OnApplicationFocus(bool focus)
    {
        if (!focus)
        {
            if (MOVE_WORLD)
            {
                MainController.i.OnPauseClicked();
            }
        }
    }

    private void OnApplicationPause()
    {
        if (MOVE_WORLD)
        {
            MainController.i.OnPauseClicked();
        }
    }

    // Use this for initialization
    void Start()
    {
        // Each container's outOfScreenEvent, and the foreground's afterMoveEvent, are routed to
        // the world generator's notifyGenerator.
        groundContainer.outOfScreenEvent += worldGenerator.notifyGenerator;
        wallContainer.outOfScreenEvent += worldGenerator.notifyGenerator;
        obstacleContainer.outOfScreenEvent += worldGenerator.notifyGenerator;
        decorContainer.outOfScreenEvent += worldGenerator.notifyGenerator;
        foregroundContainer.outOfScreenEvent += worldGenerator.notifyGenerator;
        raisedGroundContainer.outOfScreenEvent += worldGenerator.notifyGenerator;

        foregroundContainer.afterMoveEvent += worldGenerator.notifyGenerator;
        firstRun = false;

        // Fills lives to the upgraded maximum and redraws the indicators.
        addLife(true);

        immortalityIndicator.enabled = false;
        doubleCoinsIndicator.enabled = false;



        pauseBtn.DOScale(0, 0.15f);

        SoundManager.i.playGameMusic();

        // On the very first start the instructions are shown, and the countdown waits for
        // OnIngameInstructionHide. Otherwise the countdown starts now.
        if (PlayerController.Data.firstStart)
        {
            ingameInstructions.gameObject.SetActive(true);
            PlayerController.Data.firstStart = false;
        }
        else
        {
            StartCoroutine(startGameCountDown());
        }


    }

    /// <summary>
    /// Collects garbage and waits for unused assets to unload, then waits 1 s unless shortWait is
    /// set. All three dialogs are snapped to their hidden positions. A fresh start also fades the
    /// dim over 2.5 s and waits another second; a continue skips that. Finally the pause button
    /// scales in and StartGame receives fromContinue.
    /// </summary>
    IEnumerator startGameCountDown(bool fromContinue = false, bool shortWait = false)
    {
        System.GC.Collect();

        AsyncOperation unloader = Resources.UnloadUnusedAssets();
        while (!unloader.isDone)
        {
            Debug.Log("Unloading Resources");
            yield return new WaitForEndOfFrame();
        }

        if (!shortWait) yield return new WaitForSeconds(1f);

        pauseDialog.transform.localPosition = pauseDialog.hiddenPosition;
        continueDialog.transform.localPosition = continueDialog.hiddenPosition;
        resultDialog.transform.localPosition = resultDialog.hiddenPosition;
        if (!fromContinue)
        {
            MainController.i.HideDimm(2.5f, () => { });
            yield return new WaitForSeconds(1f);
        }
        pauseBtn.DOScale(1, 0.25f);
        MainController.i.StartGame(fromContinue);
    }

    public void OnIngameInstructionHide()
    {
        StartCoroutine(startGameCountDown(false, true));
        ingameInstructions.DOScale(0, 0.25f).SetEase(Ease.OutBounce).OnComplete(() =>
        {
            ingameInstructions.gameObject.SetActive(false);
        });
    }

    // Update is called once per frame
    void Update()
    {
        FPS = 1.0f / Time.deltaTime;

        if (MOVE_WORLD == true)
        {
            mistWindZone.windMain = SPEED * 0.7f;
            // This is SPEED times the mean of this frame's and last frame's deltaTime, which damps
            // single-frame spikes. For example, SPEED 8 with 0.016 and 0.018 gives 8 × 0.017 =
            // 0.136 units this frame.
            float delta = SPEED / (1.0f / ((Time.deltaTime + lastTimeDelta) / 2));

            this.groundContainer.moveContent(delta);
            // Walls and decor share wallSpeedCoef, and the foreground has its own coefficient.
            // Ground, obstacles and raised ground move at the base rate.
            this.wallContainer.moveContent(delta * wallSpeedCoef);
            this.obstacleContainer.moveContent(delta);
            this.decorContainer.moveContent(delta * wallSpeedCoef);
            this.foregroundContainer.moveContent(delta * foregroundSpeedCoef);
            this.raisedGroundContainer.moveContent(delta);


            // With distanceMultiplicator 0.5, the 0.136 step above adds 0.068 to the distance.
            TOTAL_DISTANCE += delta * distanceMultiplicator;

            if ((Time.frameCount % uiDistanceUpdateFrame) == 0)
            {
                this.distanceText.text = ((int)TOTAL_DISTANCE) + " m";
            }
            if ((Time.frameCount % notifyUpdateFrame) == 0)
            {
                // Besides the container events, the generator receives the current distance every
                // notifyUpdateFrame frames.
                this.worldGenerator.notifyGenerator(TOTAL_DISTANCE);
            }
        }
        // Stored every frame, moving or not, so the first moving frame still averages two real
        // frame times.
        lastTimeDelta = Time.deltaTime;
    }

    float lastTimeDelta;

    /// <summary>
    /// Counting the continue here moves the continue dialog on to the next entry in the price
    /// table. The world is dimmed at once and one CONTINUE achievement step is reported.
    /// </summary>
    public void rewind(float time)
    {
        continueCount++;
        MainController.i.ShowDimm(0, () => { });
        StartCoroutine(rewindCoroutine(time));
        AchievementsController.i.processAchievement(1, AchievementsController.AchievementType.CONTINUE);
    }

    /// <summary>
    /// Saves, restores one life, hides the continue dialog and revives the character, then scrolls
    /// everything backward for time seconds. Ground and walls first move their last piece to the
    /// front, and obstacles are prepared before the move. Each frame's delta is -8.5 / time / FPS,
    /// so over about time × FPS frames the total is near -8.5. For example, time 2 at 60 FPS gives
    /// about -0.071 per frame over 120 frames.
    /// </summary>
    IEnumerator rewindCoroutine(float time)
    {
        PlayerController.Save();

        MainController.i.gameWorldController.addLife();
        MainController.i.HideDimm(2.5f, () => { });
        this.continueDialog.HideDialog(() => { });

        float startTime = Time.time;
        MainController.i.characterController.reviveCharacter();


        coinsText.text = COINS_COLLECTED + "";

        this.obstacleContainer.beforeRewind();

        groundContainer.pushLastAtTheBeginning();
        wallContainer.pushLastAtTheBeginning();

        while (startTime + time > Time.time)
        {
            float delta = (-8.5f / time) / FPS;
            MainController.i.characterController.moveCharacterTransform(delta);
            groundContainer.rewindMoveContent(delta);
            wallContainer.rewindMoveContent(delta);
            this.obstacleContainer.rewindMoveContent(delta);
            this.decorContainer.rewindMoveContent(delta);
            this.foregroundContainer.rewindMoveContent(delta * foregroundSpeedCoef);
            this.raisedGroundContainer.rewindMoveContent(delta);
            yield return new WaitForEndOfFrame();
        }

        // After the rewind, the generator is notified with the obstacle container, and the
        // countdown restarts as a continue with the full 1 s wait.
        this.worldGenerator.notifyGenerator(this.obstacleContainer);
        yield return new WaitForEndOfFrame();
        StartCoroutine(startGameCountDown(true));
    }

    public void StartMoving()
    {
        this.MOVE_WORLD = true;
    }

    /// <summary>
    /// Both clear MOVE_WORLD and zero the mist wind that Update sets to 0.7 × SPEED.
    /// </summary>
    public void PauseMoving()
    {
        this.MOVE_WORLD = false;
        mistWindZone.windMain = 0;
    }

    public void StopMoving()
    {
        this.MOVE_WORLD = false;
        mistWindZone.windMain = 0;
    }

    /// <summary>
    /// Adds this run's coins to the saved total and saves, leaving COINS_COLLECTED unchanged.
    /// resetGameWorld zeroes it right after the call.
    /// </summary>
    public void transferCoinsToPlayer()
    {
        PlayerController.Data.coins += COINS_COLLECTED;
        PlayerController.Save();
    }

    /// <summary>
    /// Banks coins, clears every run counter and sets SPEED to 8, then rebuilds the level. All
    /// container children are destroyed, and each default-scene entry is loaded from Resources and
    /// placed at its local position under its parent. The generator is reset, and the containers
    /// reload their components after the new objects exist. It ends by starting a normal countdown.
    /// </summary>
    public void resetGameWorld()
    {
        MainController.i.ShowDimm(0, () => { });

        pauseBtn.DOScale(0, 0.15f);

        transferCoinsToPlayer();
        TOTAL_DISTANCE = 0;
        COINS_COLLECTED = 0;
        ENEMIES_KILLED = 0;
        CURRENT_SCORE = 0;
        continueCount = 0;
        noEnemyHits = true;
        usedBonus = false;
        addLife(true);
        immortalityIndicator.enabled = false;
        doubleCoinsIndicator.enabled = false;
        SPEED = 8f;
        distanceText.text = ((int)TOTAL_DISTANCE) + " M";
        coinsText.text = 0 + "";

        groundContainer.destroyAllChildObjects();
        wallContainer.destroyAllChildObjects();
        obstacleContainer.destroyAllChildObjects();
        decorContainer.destroyAllChildObjects();
        foregroundContainer.destroyAllChildObjects();
        raisedGroundContainer.destroyAllChildObjects();

        for (var i = 0; i < defaultScene.defaultList.Count; i++)
        {
            DefaultScene.DefaultEntry e = defaultScene.defaultList[i];

            GameObject gO = UnityEngine.Object.Instantiate(Resources.Load(e.prefab), e.parent) as GameObject;

            gO.transform.localPosition = new Vector3(e.localPosition.x, e.localPosition.y, e.localPosition.z);
        }

        this.worldGenerator.resetWorldGenerator();

        groundContainer.reloadComponents();
        wallContainer.reloadComponents();
        obstacleContainer.reloadComponents();
        decorContainer.reloadComponents();
        foregroundContainer.reloadComponents();
        raisedGroundContainer.reloadComponents();

        StartCoroutine(startGameCountDown());
    }

    public void increaseSpeed(float newSpeed, float timeToIncrease = 2f)
    {
        StartCoroutine(speedIncreaseCoroutine(newSpeed, timeToIncrease));
    }

    /// <summary>
    /// Raises SPEED to newSpeed over about timeToIncrease seconds, using a per-frame step based on
    /// the current FPS and clamped so it never overshoots. For example, 8 to 10 over 2 s at 60 FPS
    /// steps about 0.0167 per frame. A target at or below the current speed ends at once.
    /// </summary>
    IEnumerator speedIncreaseCoroutine(float newSpeed, float timeToIncrease)
    {
        float oldSpeed = SPEED;
        float speedDiff = newSpeed - oldSpeed;

        float deltaInc = (speedDiff / (FPS * timeToIncrease));

        while (SPEED < oldSpeed + speedDiff)
        {
            SPEED = Mathf.Min(SPEED + deltaInc, oldSpeed + speedDiff);

            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// With reset, lives become 1 plus the lives upgrade level. Otherwise one is added, with no
    /// cap.
    /// </summary>
    public void addLife(bool reset = false)
    {
        if (reset) LIVES = (1 + PlayerController.Data.livesUpgradeLevel);
        else LIVES++;

        Debug.Log("New lives: " + LIVES);
        reloadLivesIndicators();
    }

    public void reloadCoinsCollected(int coinsDelta)
    {
        COINS_COLLECTED += coinsDelta;

        Debug.Log("Reload coins collected: " + COINS_COLLECTED + " " + coinsDelta);
        coinsText.text = COINS_COLLECTED + "";
    }

    /// <summary>
    /// Indicators below LIVES show full, those below the upgraded maximum show empty, and any
    /// beyond are hidden. For example, 1 life at upgrade level 2 gives one full, two empty and the
    /// rest hidden.
    /// </summary>
    void reloadLivesIndicators()
    {
        Debug.Log("LIVES: " + LIVES + "Lvl:  (" + PlayerController.Data.livesUpgradeLevel + ")");


        for (int i = 0; i < livesIndicators.Length; i++)
        {
            if (i < LIVES)
            {
                livesIndicators[i].sprite = fullLifeSprite;
                livesIndicators[i].enabled = true;
            }
            else if (i >= LIVES && i < (1 + PlayerController.Data.livesUpgradeLevel))
            {
                livesIndicators[i].sprite = emptyLifeSprite;
                livesIndicators[i].enabled = true;
            }
            else if (livesIndicators[i].enabled == true)
            {
                livesIndicators[i].sprite = fullLifeSprite;
                livesIndicators[i].enabled = false;
            }
        }

    }

    /// <summary>
    /// Sets lives to 0 with the same shake, without reporting LOSE_LIVES.
    /// </summary>
    public void removeAllLives()
    {
        LIVES = 0;
        transform.DOShakePosition(0.2f, 1, 10, 90, false, true);

        reloadLivesIndicators();
    }

    /// <summary>
    /// Removes one life, shakes the world, reports LOSE_LIVES progress and returns true once none
    /// are left.
    /// </summary>
    public bool removeLife()
    {
        LIVES--;
        transform.DOShakePosition(0.2f, 1, 10, 90, false, true);

        AchievementsController.i.processAchievement(1, AchievementsController.AchievementType.LOSE_LIVES);

        reloadLivesIndicators();
        return LIVES <= 0;
    }
}
