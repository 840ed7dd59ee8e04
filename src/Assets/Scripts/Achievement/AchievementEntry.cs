/*
 * Draws one row of the achievements screen from the saved achievement record at index ID. Awake
 * wires the claim button to claim the reward, redraw this row, refresh the coin total and save.
 * reloadAchievementEntry sets the button and texts from the record's claimed and achieved flags,
 * greys the row when its level is not yet unlocked, and tells the caller whether the reward is
 * waiting to be claimed.
 */
using DG.Tweening;
using SmartLocalization.Editor;
using UnityEngine;
using UnityEngine.UI;
using static AchievementsController;

public class AchievementEntry : MonoBehaviour
{
    public int ID;
    public Button claimBtn;
    public Sprite disabledBtnImage;
    public Sprite enabledBtnImage;
    public LocalizedText localizedText;
    public Text reward;
    public Text progress;

    void Awake()
    {
        claimBtn.onClick.AddListener(() =>
        {
            // The order matters: the record must be marked claimed before the redraw so the row
            // switches to its claimed look, and the coins are added before the total text is
            // refreshed and saved.
            AchievementsController.i.claimAchievement(ID);
            reloadAchievementEntry();
            MainController.i.achievementsControllerView.refreshCoinsInAchievements();
            PlayerController.Save();
        });
    }

    public bool reloadAchievementEntry()
    {

        var achievement = PlayerController.Data.achievements[ID];
        if (achievement.claimed)
        {
            claimBtn.interactable = false;
            // Shrinks the button to zero over 0.1 seconds and only then deactivates it, so it
            // vanishes with a short animation.
            claimBtn.transform.DOScale(0, .1f).OnComplete(() => {claimBtn.gameObject.SetActive(false);});
            reward.text = string.Empty;
            progress.text = "CLAIMED";
        }
        else
        {
            if (achievement.achieved)
            {
                claimBtn.image.sprite = enabledBtnImage;
                claimBtn.interactable = true;
            }
            else
            {
                claimBtn.image.sprite = disabledBtnImage;
                claimBtn.interactable = false;
            }

            reward.text = achievement.reward + string.Empty;
            progress.text = "(" + achievement.value + "/" + achievement.goal + ")";
        }


        // Rows come in groups of three per level, so IDs 0 to 2 belong to level 1; at
        // achievementsLevel 2, IDs below 6 are drawn white and the rest grey.
        if (PlayerController.Data.achievementsLevel * 3 > ID)
        {
            reward.color = Color.white;
            progress.color = Color.white;
            localizedText.textObject.color = Color.white;
        }
        else
        {
            var deactivatedColor = new Color(0.29411764705f, 0.29411764705f, 0.29411764705f);
            reward.color = deactivatedColor;
            progress.color = deactivatedColor;
            localizedText.textObject.color = deactivatedColor;
        }

        // True only for an achieved but unclaimed record; the view uses this to find the first
        // group to scroll to.
        return (achievement.achieved && !achievement.claimed);
    }
}
