/*
 * Coordinates the game's top-level screens and run flow through the static instance i. A menu
 * button hides the main menu, waits 0.6 s, fades the black dimm image in, and in the fade's
 * completion swaps the menu GameObject for the game, shop, achievements or info view. Going back
 * reverses this: fade in, deactivate whichever view is active, reactivate the menu, fade out.
 * Pause, resume, continue and reset go through the game world's dialogs and pair each game-world
 * call with the matching character call. Player state lives in PlayerController.Data and is
 * written with PlayerController.Save.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

//Control highter lovel game logic
public class MainController : MonoBehaviour
{
    public Vector2 referenceResolution = new Vector2(1920, 1080); //Screen size where all items are set so eg. box is in right size

    /// <summary>
    /// Set in Awake by the first instance only; later instances leave it unchanged.
    /// </summary>
    public static MainController i;
    public static float CAMERA_W, CAMERA_H, CAMERA_ASPECT; //game screen resolution based on aspec ratio

    /// <summary>
    /// Transparent and opaque black, the two ends of the dimm fade.
    /// </summary>
    private Color invisible = new Color(0, 0, 0, 0);
    private Color visible = new Color(0, 0, 0, 1);

    [Space]
    [Header("Game references")]
    public MenuWorldController menuWorldController;
    public ShopController shopWorldController;    
    public AchievementsControllerView achievementsControllerView;
    public GameWorldController gameWorldController;
    public CharacterController characterController;
    public InfoController infoController;

    [Space]
    public Image dimmReference;

    /// <summary>
    /// Time the exit dialog was last opened with Escape, used to ignore a confirming press that
    /// comes too soon.
    /// </summary>
    private float lastExitDialogTime;

    void Awake()
    {
        if(i == null)
        {
            i = this;
        }

        // Read once here, so later camera size changes are not reflected. CAMERA_W is the
        // half-width matching orthographicSize; for example, size 5 at 16:9 gives 8.89.
        CAMERA_H = Camera.main.orthographicSize;
        CAMERA_ASPECT = Camera.main.aspect;
        CAMERA_W = CAMERA_ASPECT * CAMERA_H;

        Application.targetFrameRate = 60;

        Debug.Log("CAMERA DATA. W: " + CAMERA_W + " H: " + CAMERA_H + " A: " + CAMERA_ASPECT);
    }

    void Start()
    {
        // Applies a saved sounds-off setting at startup so the icon and the mute state match it.
        if (!PlayerController.Data.sounds)
        {
            menuWorldController.soundsImage.sprite = menuWorldController.soundsOffSprite;
            SoundManager.i.MuteAllSounds();
            PlayerController.Data.sounds = false;
        }
    }

    #region Button Events
    public void OnPlayClicked()
    {
        StartCoroutine(HideMenuShowGameCoroutine());
    }

    public void OnInfoClicked()
    {
        StartCoroutine(HideMenuShowInfoCoroutine());
    }

    public void OnShopClicked()
    {
        
        StartCoroutine(HideMenuShowShopCoroutine());
    }

    public void OnAchievementsClicked()
    {
        StartCoroutine(HideMenuShowAchievementsCoroutine());
    }

    public void OnSoundsClicked()
    {
        // Toggles sound, keeping the icon, the mute state and Data.sounds in step; turning sound
        // on also restarts the menu music.
        if (PlayerController.Data.sounds)
        {
            menuWorldController.soundsImage.sprite = menuWorldController.soundsOffSprite;
            SoundManager.i.MuteAllSounds();
            PlayerController.Data.sounds = false;
        }
        else
        {
            menuWorldController.soundsImage.sprite = menuWorldController.soundsOnSprite;
            PlayerController.Data.sounds = true;
            SoundManager.i.UnMuteAllSounds();
            SoundManager.i.playMenuMusic();
        }

        // Persists the new setting at once.
        PlayerController.Save();
    }

    public void OnPauseClicked()
    {
        if (characterController.CanPause)
        {
            PauseInGame();
        }
    }

    public void OnContinueClicked()
    {
        // Pays the continue price held in continuePrices[continueCount], first from this run's
        // coins, then from run coins plus saved coins. Example: price 100, 40 collected, 500
        // saved: the first test fails, the second takes all 40 run coins and the remaining 60 from
        // saved coins, leaving 440.
        if(gameWorldController.COINS_COLLECTED >= GameConfig.continuePrices[gameWorldController.continueCount])
        {
            gameWorldController.reloadCoinsCollected(-GameConfig.continuePrices[gameWorldController.continueCount]);
        }
        else if (PlayerController.Data.coins + gameWorldController.COINS_COLLECTED >= GameConfig.continuePrices[gameWorldController.continueCount])
        {
            int remainingPrice = GameConfig.continuePrices[gameWorldController.continueCount] - gameWorldController.COINS_COLLECTED;
            gameWorldController.reloadCoinsCollected(-gameWorldController.COINS_COLLECTED);
            PlayerController.Data.coins -= remainingPrice;
        }
        else if (PlayerController.Data.coins >= GameConfig.continuePrices[gameWorldController.continueCount])
        {
            PlayerController.Data.coins -= GameConfig.continuePrices[gameWorldController.continueCount];
        }
        else
        {
            Debug.Log("Tu by som nemal nikdy prist");
        }
        

        Debug.Log("Continue game");
        gameWorldController.rewind(2f);
    }

    public void OnBackToMenuClicked()
    {
        // Movement is stopped and menu music started only when leaving a run; the shop,
        // achievements and info views have nothing to stop.
        if (gameWorldController.gameObject.activeInHierarchy)
        {
            gameWorldController.StopMoving();
            characterController.StopMoving(true);
            SoundManager.i.playMenuMusic();
        }
        
        // Views are swapped only once the overlay is fully opaque, so the change is hidden;
        // reactivating the menu runs its OnEnable intro.
        ShowDimm(0.5f, () =>
        {
            if (gameWorldController.gameObject.activeInHierarchy)
            {
                gameWorldController.gameObject.SetActive(false);
            }

            if (shopWorldController.gameObject.activeInHierarchy)
            {
                shopWorldController.gameObject.SetActive(false);
            }

            if (achievementsControllerView.gameObject.activeInHierarchy)
            {
                achievementsControllerView.gameObject.SetActive(false);
            }

            if (infoController.gameObject.activeInHierarchy)
            {
                infoController.gameObject.SetActive(false);
            }

            menuWorldController.gameObject.SetActive(true);
            HideDimm(1.5f, () => { });
        });
    }

    public void OnContinueRefuseClicked()
    {
        // The result dialog is shown only after the continue dialog has finished hiding.
        gameWorldController.continueDialog.HideDialog(() =>
        {
            gameWorldController.resultDialog.ShowDialog(0);
        });
        
    }
    #endregion

    #region Game Pause
    public void PauseInGame()
    {
        gameWorldController.pauseDialog.ShowDialog(0);
        gameWorldController.PauseMoving();
        characterController.pauseCharacter();
    }

    public void ResumeInGame()
    {
        // Acts only while the pause dialog is shown; movement and the character resume in the hide
        // callback, after the dialog is gone.
        if (gameWorldController.pauseDialog.dialogVisible)
        {
            gameWorldController.pauseDialog.HideDialog(() =>
            {
                gameWorldController.StartMoving();
                characterController.resumeCharacter();
            });
        }
    }

    public void OnResetClicked()
    {
        // The world and character are reset only after the result dialog has finished hiding.
        if (gameWorldController.resultDialog.dialogVisible)
        {
            
            gameWorldController.resultDialog.HideDialog(() =>
            {
                gameWorldController.resetGameWorld();
                characterController.resetCharacter();
            });
        }
    }
    #endregion

    public void StartGame(bool fromContinue = false)
    {
        // runID counts fresh runs; a continue keeps the same run ID.
        if (!fromContinue)
        {
            PlayerController.Data.runID++;
        }
        gameWorldController.StartMoving();
        characterController.StartMoving();
    }

    public void stopGameWorld()
    {
        gameWorldController.StopMoving();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape works only on the menu. A press within 0.2 s of opening the exit dialog is
            // ignored, and a later press while the dialog is visible confirms the exit.
            if(menuWorldController.isActiveAndEnabled && Time.time >= (lastExitDialogTime + 0.2f))
            {
                if (menuWorldController.exitDialog.dialogVisible)
                {
                    OnExitConfirmClicked();
                }
                else
                {
                    lastExitDialogTime = Time.time;
                    menuWorldController.exitDialog.ShowDialog(0);
                }
            }
        }
    }

    #region Exit dialog button
    /// <summary>
    /// Saves before quitting so the latest data is written.
    /// </summary>
    public void OnExitConfirmClicked()
    {
        Debug.Log("Should Exit");
        PlayerController.Save();
        Application.Quit();
    }

    public void OnExitCancelClicked()
    {
        menuWorldController.exitDialog.HideDialog(() =>
        {
            
        });
    }
    #endregion

    #region Animation Helpers
    /// <summary>
    /// Each HideMenuShow coroutine lets the menu hide animation run for 0.6 s before fading in. The
    /// target view is activated only under the opaque overlay.
    /// </summary>
    IEnumerator HideMenuShowShopCoroutine()
    {
        menuWorldController.HideMainMenu();
        yield return new WaitForSeconds(0.6f);
        ShowDimm(0.3f, () =>
        {
            menuWorldController.gameObject.SetActive(false);
            shopWorldController.gameObject.SetActive(true);
        });
    }

    IEnumerator HideMenuShowAchievementsCoroutine()
    {
        menuWorldController.HideMainMenu();
        yield return new WaitForSeconds(0.6f);
        ShowDimm(0.3f, () =>
        {
            menuWorldController.gameObject.SetActive(false);
            achievementsControllerView.gameObject.SetActive(true);
        });
    }

    IEnumerator HideMenuShowGameCoroutine()
    {
        // Only the game transition stops the menu music.
        menuWorldController.HideMainMenu(true);        
        yield return new WaitForSeconds(0.6f);
        
        ShowDimm(0.3f, () =>
        {
            menuWorldController.gameObject.SetActive(false);
            gameWorldController.gameObject.SetActive(true);
        });
    }

    IEnumerator HideMenuShowInfoCoroutine()
    {
        menuWorldController.HideMainMenu();
        yield return new WaitForSeconds(0.6f);
        ShowDimm(0.3f, () =>
        {
            menuWorldController.gameObject.SetActive(false);
            infoController.gameObject.SetActive(true);

        });
    }


    /// <summary>
    /// Blocks input through the overlay from the start of the fade in, and it stays blocking until
    /// HideDimm. onComplete is invoked when the tween ends, so callers pass an empty lambda rather
    /// than null.
    /// </summary>
    public void ShowDimm(float transitionTime, Action onComplete)
    {
        dimmReference.raycastTarget = true;
        dimmReference.DOColor(visible, transitionTime).OnComplete(() => { onComplete(); });
    }


    public void HideDimm(float transitionTime, Action onComplete)
    {
        // Input passes through again as soon as the fade out starts, not when it ends.
        dimmReference.raycastTarget = false;
        dimmReference.DOColor(invisible, transitionTime).OnComplete(() => { onComplete(); });
    }
    #endregion
}
