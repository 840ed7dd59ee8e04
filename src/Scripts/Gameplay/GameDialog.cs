/*
 * Drives one of three popup panels (pause, result, continue) by tweening its RectTransform between
 * a hidden and a visible position, with a dim overlay and fire particles. ShowDialog fills the
 * panel from the world controller's run counters and the saved player data. For the continue type
 * it shows the price and whether it is affordable. For the result type it computes and stores the
 * score, best score, achievement progress and a stamp text, then starts ResultAnimator once the
 * slide-in ends. ResultAnimator drops the rows in, counts the total up frame by frame (Update lets
 * a touch or click skip this), stamps it and reveals the buttons. HideDialog slides out, lifts the
 * rows back for the next show, then runs the caller's callback.
 */
using DG.Tweening;
using SmartLocalization;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GameDialog : MonoBehaviour
{
    /// <summary>
    /// Local positions the panel is tweened between. HideDialog also snaps back to hiddenPosition,
    /// and the world controller places each dialog there before a run starts.
    /// </summary>
    public Vector3 hiddenPosition;
    public Vector3 visiblePosition;
    /// <summary>
    /// Set in Awake to this object's RectTransform and used for the slide tweens and the stamp
    /// shake.
    /// </summary>
    private RectTransform t;

    public ParticleSystem particle;

    [Space]
    public bool dialogVisible;

    /// <summary>
    /// Selects which branch of ShowDialog fills the panel, and whether the result animation runs on
    /// show and the rows are reset on hide.
    /// </summary>
    public GameDialogType type;

    [Space]
    [Header("Continue dialog only")]
    public Text continuePrice;
    public Text totalCoins;
    public Text totalCoins2;
    public Text plus;


    [Space]
    [Header("Result")]
    public Transform enemiesKilled;
    public Transform distanceRun;
    public Transform goldGained;
    public Transform totalGained;

    public Text enemiesKilledVal;
    public Text distanceRunVal;
    public Text goldGainedVal;
    public Text totalGainedVal;

    public Text stampText;
    public Transform stamp;

    [Space]
    public GameObject noButton;
    public GameObject yesButton;

    [Space]
    public Image dialogDim;

    [Space]
    public ParticleSystem[] fireParticles;

    /// <summary>
    /// canSkip is true only while ResultAnimator counts the total. During that window Update sets
    /// skip, and ResultAnimator clears skip afterward so it does not carry into the next result.
    /// </summary>
    private bool canSkip;
    private bool skip;

    public enum GameDialogType
    {
        PAUSE,
        RESULT,
        CONTINUE
    }

    // Use this for initialization
    void Awake()
    {
        t = GetComponent<RectTransform>();
    }

    public void ShowDialog(float showDelay = 0)
    {
        // Already shown: return without refilling text or restarting particles. dialogVisible is
        // set before the tween, so a second call during the slide-in is ignored too.
        if (dialogVisible) return;

        dialogVisible = true;
        dialogDim.enabled = true;
        // Fades the dim to about 39% opacity.
        dialogDim.DOFade(0.392f, 0.1f).OnComplete(() => { });
        PlayParticles();

        if (type == GameDialogType.CONTINUE)
        {
            // The price comes from continuePrices, indexed by how many continues were already used
            // this run, so each continue can cost a different amount.
            continuePrice.text = GameConfig.continuePrices[MainController.i.gameWorldController.continueCount] + "";
            totalCoins.text = PlayerController.Data.coins + " ";
            // Coins from this run are shown as a separate "+ n" amount only when there are any.
            if (MainController.i.gameWorldController.COINS_COLLECTED > 0)
            {
                totalCoins2.enabled = true;
                plus.enabled = true;
                totalCoins2.text = MainController.i.gameWorldController.COINS_COLLECTED + " ";
            }
            else
            {
                plus.enabled = false;
                totalCoins2.enabled = false;
            }

            // Affordability counts saved coins plus this run's coins. For example, price 50 with
            // 30 saved and 25 collected gives 55 >= 50, so Yes is shown.
            if (GameConfig.continuePrices[MainController.i.gameWorldController.continueCount] <= (PlayerController.Data.coins + MainController.i.gameWorldController.COINS_COLLECTED))
            {
                yesButton.SetActive(true);
            }
            else yesButton.SetActive(false);
        }

        if (type == GameDialogType.RESULT)
        {
            // Both buttons stay hidden until ResultAnimator finishes and turns them back on.
            yesButton.SetActive(false);
            noButton.SetActive(false);

            // The label shows the kill count with its multiplier of 5, matching the score formula
            // below.
            enemiesKilledVal.text = MainController.i.gameWorldController.ENEMIES_KILLED + " x 5";
            distanceRunVal.text = (int)MainController.i.gameWorldController.TOTAL_DISTANCE + "";
            goldGainedVal.text = MainController.i.gameWorldController.COINS_COLLECTED + "";
            // A run without a bonus also reports RUN_WITHOUT_BONUS progress along with DISTANCE.
            // Both use the distance truncated to whole units.
            if (!MainController.i.gameWorldController.usedBonus)
            {
                AchievementsController.i.processAchievement((int)MainController.i.gameWorldController.TOTAL_DISTANCE, AchievementsController.AchievementType.DISTANCE, AchievementsController.AchievementType.RUN_WITHOUT_BONUS);
            }
            else AchievementsController.i.processAchievement((int)MainController.i.gameWorldController.TOTAL_DISTANCE, AchievementsController.AchievementType.DISTANCE);

            // Score is kills × 5 + truncated distance + coins. For example, 10 kills, 123.7 m and
            // 30 coins give 50 + 123 + 30 = 203. It is stored on the world controller so
            // ResultAnimator can count up to it.
            MainController.i.gameWorldController.CURRENT_SCORE = (MainController.i.gameWorldController.ENEMIES_KILLED * 5) + ((int)(MainController.i.gameWorldController.TOTAL_DISTANCE) + MainController.i.gameWorldController.COINS_COLLECTED);

            // The best score only ever rises.
            if (PlayerController.Data.maxScore < MainController.i.gameWorldController.CURRENT_SCORE)
            {
                PlayerController.Data.maxScore = MainController.i.gameWorldController.CURRENT_SCORE;
            }



            // The checks run in this order and the first match wins. So 25 kills with 350 m gets
            // WHAT_A_THIEF rather than BRUTAL. UNTOUCHABLE needs both no enemy hits and at least
            // 100 m. Otherwise 100 m or more gets EPIC, and everything else gets GOOD.
            if (MainController.i.gameWorldController.ENEMIES_KILLED > 40)
            {
                stampText.text = LanguageManager.Instance.GetTextValue("NO_MERCY");
            }
            else
            if (MainController.i.gameWorldController.TOTAL_DISTANCE > 300)
            {
                stampText.text = LanguageManager.Instance.GetTextValue("WHAT_A_THIEF");
            }
            else
            if (MainController.i.gameWorldController.ENEMIES_KILLED > 20)
            {
                stampText.text = LanguageManager.Instance.GetTextValue("BRUTAL");
            }
            else
                 if (MainController.i.gameWorldController.noEnemyHits && MainController.i.gameWorldController.TOTAL_DISTANCE >= 100)
            {
                stampText.text = LanguageManager.Instance.GetTextValue("UNTOUCHABLE");
            }
            else if (MainController.i.gameWorldController.TOTAL_DISTANCE >= 100)
            {
                stampText.text = LanguageManager.Instance.GetTextValue("EPIC");
            }
            else
            {
                stampText.text = LanguageManager.Instance.GetTextValue("GOOD");
            }

            // The total starts at 0 and is counted up by ResultAnimator.
            totalGainedVal.text = 0 + "";
        }

        // Result music and the row animation start only after the panel has slid in, following the
        // optional delay.
        t.DOLocalMove(visiblePosition, 0.1f).SetDelay(showDelay).OnComplete(() =>
        {
            dialogVisible = true;
            if (type == GameDialogType.RESULT)
            {
                SoundManager.i.playResultMusic();
                StartCoroutine(ResultAnimator());
            }
        });
    }

    /// <summary>
    /// Each row and its value move to a fixed local Y (133, 52, -32, 0) and scale to 1 over 0.15 s.
    /// The next row starts 0.12 s later, so they overlap, and the fourth row plays a different hit
    /// sound.
    /// </summary>
    IEnumerator ResultAnimator()
    {
        enemiesKilled.DOLocalMoveY(133, 0.15f);
        enemiesKilled.DOScale(1, 0.15f);
        enemiesKilledVal.transform.DOLocalMoveY(133, 0.15f);
        enemiesKilledVal.transform.DOScale(1, 0.15f);
        yield return new WaitForSeconds(0.12f);
        SoundManager.i.playUISound(SoundManager.UiSound.SCORE_HIT_123);

        distanceRun.DOLocalMoveY(52, 0.15f);
        distanceRun.DOScale(1, 0.15f);
        distanceRunVal.transform.DOLocalMoveY(52, 0.15f);
       
        distanceRunVal.transform.DOScale(1, 0.15f);
        yield return new WaitForSeconds(0.12f);
        SoundManager.i.playUISound(SoundManager.UiSound.SCORE_HIT_123);

        goldGained.DOLocalMoveY(-32, 0.15f);
        goldGained.DOScale(1, 0.15f);
        goldGainedVal.transform.DOLocalMoveY(-32, 0.15f);
        
        goldGainedVal.transform.DOScale(1, 0.15f);
        yield return new WaitForSeconds(0.12f);
        SoundManager.i.playUISound(SoundManager.UiSound.SCORE_HIT_123);

        totalGained.DOLocalMoveY(0, 0.15f);
        totalGained.DOScale(1, 0.15f);
        totalGainedVal.transform.DOLocalMoveY(0, 0.15f);
       
        totalGainedVal.transform.DOScale(1, 0.15f);
        yield return new WaitForSeconds(0.12f);
        SoundManager.i.playUISound(SoundManager.UiSound.SCORE_HIT_4);

        yield return new WaitForSeconds(0.1f);

        // Aims for a count of about 2.9 s. At 60 FPS deltaTime is about 0.0167, giving 173 steps,
        // so a score of 203 rises by about 1.17 per frame.
        int maxSteps = (int)(2.9f / Time.deltaTime);

        float scoreDeltaInc = (float)MainController.i.gameWorldController.CURRENT_SCORE / maxSteps;
        float scoreVal = 0;
        // For small scores the step is held at 1 and the step count equals the score. For example,
        // a score of 100 takes 100 frames of +1, and a score of 0 runs no steps.
        if (scoreDeltaInc < 1)
        {
            scoreDeltaInc = 1;
            maxSteps = MainController.i.gameWorldController.CURRENT_SCORE;
        }

        SoundManager.i.playUISound(SoundManager.UiSound.SCORE_COUNT);
        canSkip = true;
        for (var i = 0; i < maxSteps; i++)
        {
            scoreVal = scoreVal + scoreDeltaInc;
            totalGainedVal.text = ((int)scoreVal) + "";
            // Once skip is set, the loop stops yielding and finishes within the same frame.
            if (!skip) yield return new WaitForEndOfFrame();

        }
        canSkip = false;

        skip = false;

        SoundManager.i.stopScoreCountSound();

        // Writes the exact score, since the truncated float accumulation can end slightly off.
        totalGainedVal.text = MainController.i.gameWorldController.CURRENT_SCORE + "";

        stamp.DOLocalMoveY(-537, 0.2f);
        // The particles, stamp sound and panel shake fire when the stamp finishes scaling.
        stamp.DOScale(0.5f, 0.2f).OnComplete(() =>
        {
            particle.Play();
            SoundManager.i.playUISound(SoundManager.UiSound.SCORE_STAMP);
            t.DOShakeAnchorPos(0.25f, 75, 25, 90, false, true);
        });

        yesButton.SetActive(true);
        noButton.SetActive(true);
    }

    private void Update()
    {
        // Polled only while the score count runs. Holding a touch or the left button counts, not
        // just a fresh press.
        if (canSkip)
        {
            if (Input.touchCount > 0 || Input.GetMouseButton(0))
            {
                skip = true;
            }

        }
    }

    /// <summary>
    /// Does nothing if the panel is not visible. The dim fades and the panel slides out in
    /// parallel. The callback a runs after the slide, before dialogVisible is cleared, and may be
    /// null.
    /// </summary>
    public void HideDialog(System.Action a)
    {
        if (!dialogVisible) return;

        dialogDim.DOFade(0f, 0.1f).OnComplete(() =>
        {
            dialogDim.enabled = false;
        });
        t.DOLocalMove(hiddenPosition, 0.1f).OnComplete(() =>
        {
            StopParticles();
            if (type == GameDialogType.RESULT)
            {
                // Shifts each result row and the stamp 1600 units along y and resets their scale
                // to 1, so the next ResultAnimator tweens them down into place again.
                enemiesKilled.Translate(new Vector3(0, 1600, 0));
                enemiesKilled.localScale = new Vector3(1, 1, 1);
                enemiesKilledVal.transform.Translate(new Vector3(0, 1600, 0));
                enemiesKilledVal.transform.localScale = new Vector3(1, 1, 1);
                distanceRun.Translate(new Vector3(0, 1600, 0));
                distanceRun.localScale = new Vector3(1, 1, 1);
                distanceRunVal.transform.Translate(new Vector3(0, 1600, 0));
                distanceRunVal.transform.localScale = new Vector3(1, 1, 1);
                goldGained.Translate(new Vector3(0, 1600, 0));
                goldGained.localScale = new Vector3(1, 1, 1);
                goldGainedVal.transform.Translate(new Vector3(0, 1600, 0));
                goldGainedVal.transform.localScale = new Vector3(1, 1, 1);
                totalGained.Translate(new Vector3(0, 1600, 0));
                totalGained.localScale = new Vector3(1, 1, 1);
                totalGainedVal.transform.Translate(new Vector3(0, 1600, 0));
                totalGainedVal.transform.localScale = new Vector3(1, 1, 1);
                stamp.transform.Translate(new Vector3(0, 1600, 0));
                stamp.transform.localScale = new Vector3(1, 1, 1);
            }
            t.localPosition = hiddenPosition;
            if (a != null) a();
            dialogVisible = false;
        });
    }

    /// <summary>
    /// Fire particles start with ShowDialog and stop when HideDialog's slide ends.
    /// </summary>
    void PlayParticles()
    {
        for (int i = 0; i < fireParticles.Length; i++)
        {
            fireParticles[i].Play();
        }
    }

    void StopParticles()
    {
        for (int i = 0; i < fireParticles.Length; i++)
        {
            fireParticles[i].Stop();
        }
    }
}
