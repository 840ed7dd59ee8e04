/*
 * Info screen: when enabled, it shows its canvas items, fills the coin and best-distance labels
 * from the saved player data, and fades the shared dimm overlay out over 1.5 s; disabling it hides
 * the items.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class InfoController : MonoBehaviour
{
    public Text totalCoins;
    public Text maxDistance;

    [Space]
    public GameObject infoCanvasItems;

    void OnEnable()
    {
        infoCanvasItems.SetActive(true);
        StartCoroutine(ShowInfoCoroutine());
        MainController.i.HideDimm(1.5f, () => { });
        
    }

    void OnDisable()
    {
        infoCanvasItems.SetActive(false);
    }

    IEnumerator ShowInfoCoroutine()
    {
        totalCoins.text = PlayerController.Data.coins + string.Empty;
        maxDistance.text = PlayerController.Data.maxScore + string.Empty;
        yield return new WaitForSeconds(0.5f);
    }
}
