/*
 * Drives the achievements screen. Start stretches the scroll content to ten group heights, clones
 * the group prefab nine times below the first, collects three entries from each clone and draws
 * them all. OnEnable shows the canvas items, fills the coin and best distance texts, redraws the
 * entries on every opening after the first and hides the dimming. The redraw gives each entry its
 * ID and text key by list position, scrolls to the first group with a reward to claim or else to
 * the current level, and shows the marker of the current level's group only.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static AchievementsController;

public class AchievementsControllerView : MonoBehaviour
{
    public Text totalCoins;

    public Text maxDistance;

    public string[] achievementTextKeys;

    public List<AchievementEntry> achievementEntryList;

    [Space]
    public GameObject achievementGroup;
    public int groupHeight = 461;
    /// <summary>
    /// OnEnable runs before Start, so on the first opening the entries are not built yet and Start
    /// does the first redraw.
    /// </summary>
    bool firstRun = true;
    /// <summary>
    /// Group index of the first claimable entry, or -1 when none is found.
    /// </summary>
    int firstUnclaimedLevel = -1;

    [Space]
    public GameObject achievCanvasItems;
    public ScrollRect achievScrollRect;
    public RectTransform achievScrollContent;

    // Use this for initialization

    void OnEnable()
    {
        achievCanvasItems.SetActive(true);
        StartCoroutine(ShowAchievementsCoroutine());
        if (!firstRun)
        {
            reloadAllAchievementEntries();
        }

        MainController.i.HideDimm(1.5f, () => { });
    }

    void OnDisable()
    {
        achievCanvasItems.SetActive(false);
    }

    void Start()
    {
        // For example, 461 times 10 gives a content height of 4610.
        achievScrollContent.sizeDelta = new Vector2(achievScrollContent.sizeDelta.x, groupHeight * 10);
        for (int i = 1; i < 10; i++)
        {
            var group = Instantiate(achievementGroup, achievScrollContent, false).GetComponent<RectTransform>();
            // Clone i sits i group heights below the prefab's position.
            group.localPosition -= new Vector3(0, i * groupHeight);
            achievementEntryList.Add(group.GetChild(0).GetComponent<AchievementEntry>());
            achievementEntryList.Add(group.GetChild(1).GetComponent<AchievementEntry>());
            achievementEntryList.Add(group.GetChild(2).GetComponent<AchievementEntry>());
            
        }
        reloadAllAchievementEntries();
        firstRun = false;
    }


    private void reloadAllAchievementEntries()
    {
        firstUnclaimedLevel = -1;
        for (int i = 0; i < achievementEntryList.Count; i++)
        {
            // The list position defines the ID, so the text key and ID are set only when they
            // differ from it.
            if (achievementEntryList[i].ID != i)
            {
                achievementEntryList[i].localizedText.localizedKey = achievementTextKeys[i];
                achievementEntryList[i].ID = i;
            }
            if (achievementEntryList[i].reloadAchievementEntry() && firstUnclaimedLevel == -1)
            {
                // Three entries per group, so entry 7 lies in group 2, the third level.
                firstUnclaimedLevel = i / 3;
            }
        }

        for (int i = 1; i < 11; i++)
        {
            if (PlayerController.Data.achievementsLevel == i)
            {
                if (firstUnclaimedLevel == -1)
                {
                    // For example, at level 3 with nothing to claim: 1 - 2 * 461 / 4149, about
                    // 0.78.
                    achievScrollRect.verticalNormalizedPosition = 1 - ((i - 1f) * groupHeight) / 4149f;
                }
                else
                {
                    // For example, a claimable entry in group 1 gives 1 - 461 / 4149, about 0.89.
                    achievScrollRect.verticalNormalizedPosition = 1 - firstUnclaimedLevel * groupHeight / 4149f;
                }
                Debug.Log("Scroll pos: " + achievScrollRect.verticalNormalizedPosition);
                // Group i-1 is the i-th level's group; its fourth child is shown only for the
                // current level.
                achievScrollContent.GetChild(i-1).GetChild(3).gameObject.SetActive(true);
            }
            else
            {
                achievScrollContent.GetChild(i-1).GetChild(3).gameObject.SetActive(false);
            }
        }
    }

    IEnumerator ShowAchievementsCoroutine()
    {
        refreshCoinsInAchievements();
        maxDistance.text = PlayerController.Data.maxScore + string.Empty;

        // The texts are filled before the wait, and nothing follows it.
        yield return new WaitForSeconds(0.5f);
    }

    public void refreshCoinsInAchievements()
    {
        totalCoins.text = PlayerController.Data.coins + string.Empty;
    }

}
