/*
 * Drives the main menu. Each time it is enabled, it shows the canvas items, starts the lightning
 * effect, fills the coin and score labels, rewinds the item and background tweens to their start,
 * and checks upgrade achievements and the new-achievement badge. HideMainMenu plays those same
 * tweens forward, and the rewind on the next enable resets them for another hide.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MenuWorldController : MonoBehaviour
{

    public LightningEffect lightningEffect;

    public DOTweenPath[] menuItemPaths;
    [Space]
    public DOTweenPath moveBackgroundPath;
    public DOTweenAnimation scaleBackground;

    [Space]
    public GameObject menuCanvasItems;
    

    public Text totalCoins;
    public Text maxScore;

    [Space]
    public Image soundsImage;
    public Sprite soundsOnSprite;
    public Sprite soundsOffSprite;

    [Space]
    public RectTransform newAchievementImage;

    public GameDialog exitDialog;

    void OnEnable()
    {
        menuCanvasItems.SetActive(true);

        StartCoroutine(ShowMainMenuCoroutine());
    }

    void OnDisable()
    {
        // Returns early when the reference is null or destroyed, since Unity's == null also treats
        // destroyed objects as null.
        if(menuCanvasItems == null)
        {
            return;
        }
        menuCanvasItems.SetActive(false);
    }

    void Start()
    {
        SoundManager.i.playMenuMusic();
    }

    IEnumerator ShowMainMenuCoroutine()
    {
        Debug.Log("ShowMainMenuCoroutine");
        lightningEffect.StartEffect();

        yield return new WaitForEndOfFrame();

        // Polls each frame until PlayerController has loaded or created Data, so the labels never
        // read a null Data.
        while (PlayerController.Data == null)
        {
            yield return new WaitForEndOfFrame();
        }

        totalCoins.text = PlayerController.Data.coins + string.Empty;
        maxScore.text = PlayerController.Data.maxScore + string.Empty;

        for (int i = 0; i < menuItemPaths.Length; i++)
        {
            menuItemPaths[i].DORewind();
        }

        moveBackgroundPath.DORewind();
        scaleBackground.DORewind();

        // Restores the transform that the played background tweens moved and scaled.
        moveBackgroundPath.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
        moveBackgroundPath.gameObject.transform.localPosition = new Vector3(0f, 0f, 2.5f);

        // livesUpgradeLevel starts at 1, so subtracting 1 counts purchases; with livesSteps 5, the
        // achievement needs level 6.
        if((PlayerController.Data.livesUpgradeLevel-1) >= ShopController.livesSteps)
        {
            AchievementsController.i.processAchievement(1, AchievementsController.AchievementType.UPGRADE_LIVES);
        }

        if((PlayerController.Data.immortalityUpgradeLevel) >= ShopController.immortalitySteps)
        {
            AchievementsController.i.processAchievement(1, AchievementsController.AchievementType.UPGRADE_IMMORTALITY);
        }

        if ((PlayerController.Data.doubleCoinsUpgradeLevel) >= ShopController.doubleCoinsSteps)
        {
            AchievementsController.i.processAchievement(1, AchievementsController.AchievementType.UPGRADE_DOUBLE_COINS);
        }

        // When all three upgrades are maxed, 5000 is also reported to SPEND_COINS. These checks
        // repeat on every menu enable.
        if((PlayerController.Data.doubleCoinsUpgradeLevel) >= ShopController.doubleCoinsSteps && (PlayerController.Data.immortalityUpgradeLevel) >= ShopController.immortalitySteps && (PlayerController.Data.livesUpgradeLevel-1) >= ShopController.livesSteps)
        {
            AchievementsController.i.processAchievement(1, AchievementsController.AchievementType.UPGRADE_ALL);
            AchievementsController.i.processAchievement(5000, AchievementsController.AchievementType.SPEND_COINS);
        }

        checkNewAchievement();
    }

    public void HideMainMenu(bool stopMenuMusic = false)
    {
        if (stopMenuMusic)
        {
            SoundManager.i.stopMenuMusic();
        }
        StartCoroutine(HideMainMenuCoroutine());
    }

    IEnumerator HideMainMenuCoroutine()
    {
        
        // The menu items start together; the background follows 0.15 s later.
        for (int i = 0; i < menuItemPaths.Length; i++)
        {
            menuItemPaths[i].DOPlay();
        }

        yield return new WaitForSeconds(0.15f);

        moveBackgroundPath.DOPlay();
        scaleBackground.DOPlay();

    }

    /// <summary>
    /// Scales the badge to 1 as soon as one achievement is achieved but unclaimed; if none is
    /// found, it shrinks the badge to 0.
    /// </summary>
    private void checkNewAchievement()
    {
        for (int i = 0; i < PlayerController.Data.achievements.Count; i++)
        {
            if (PlayerController.Data.achievements[i].achieved && !PlayerController.Data.achievements[i].claimed)
            {
                Debug.Log("ASDFFF");
                newAchievementImage.DOScale(1f, 0.15f);
                return;
            }
        }
        newAchievementImage.DOScale(0f, 0.15f);
    }
}
