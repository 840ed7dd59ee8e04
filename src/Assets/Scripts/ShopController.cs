/*
 * Sells three upgrades for coins and keeps the shop's labels in step with the player's saved data.
 * Each upgrade's price table is indexed by its current level: lives uses the level minus one, and
 * the other two use the level itself. A button handler charges the price at that index, raises the
 * level, saves and redraws every label. When the index runs past the table, the purchase is
 * refused and the label shows MAX.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopController : MonoBehaviour
{
    /// <summary>
    /// Number of paid steps per upgrade, one per entry in its price table.
    /// </summary>
    public static int livesSteps = GameConfig.livesUpgradePrices.Length;
    public static int immortalitySteps = GameConfig.immortalityUpgradePrices.Length;
    public static int doubleCoinsSteps = GameConfig.doubleCoinsUpgradePrices.Length;

    public Text totalCoins;
    public Text livesPrice;
    public Text immortalityPrice;
    public Text doubleCoinsPrice;

    [Space]
    public GameObject shopCanvasItems;

    void OnEnable()
    {
        shopCanvasItems.SetActive(true);
        reloadShop();
        MainController.i.HideDimm(1.5f, () => { });
    }

    void OnDisable()
    {
        shopCanvasItems.SetActive(false);
    }

    public void OnLivesUpgradeClicked()
    {
        // The lives level is offset by one, so a lives level of 1 pays prices[0].
        if (pay(PlayerController.Data.livesUpgradeLevel - 1, GameConfig.livesUpgradePrices))
        {
            PlayerController.Data.livesUpgradeLevel++;
            saveAndReload();
        }
    }

    public void OnImmortalityUpgradeClicked()
    {
        if (pay(PlayerController.Data.immortalityUpgradeLevel, GameConfig.immortalityUpgradePrices))
        {
            PlayerController.Data.immortalityUpgradeLevel++;
            saveAndReload();
        }
    }

    public void OnDoubleCoinsUpgradeClicked()
    {
        if (pay(PlayerController.Data.doubleCoinsUpgradeLevel, GameConfig.doubleCoinsUpgradePrices))
        {
            PlayerController.Data.doubleCoinsUpgradeLevel++;
            saveAndReload();
        }
    }

    private bool pay(int step, int[] prices)
    {
        // Refuses without charging when the step is past the table or the coins fall short; for
        // example, 150 coins and a price of 100 leave 50.
        if (step >= prices.Length || PlayerController.Data.coins < prices[step])
        {
            return false;
        }
        PlayerController.Data.coins -= prices[step];
        return true;
    }

    private void saveAndReload()
    {
        PlayerController.Save();
        reloadShop();
    }

    private void reloadShop()
    {
        totalCoins.text = PlayerController.Data.coins + string.Empty;
        livesPrice.text = priceText(PlayerController.Data.livesUpgradeLevel - 1, GameConfig.livesUpgradePrices);
        immortalityPrice.text = priceText(PlayerController.Data.immortalityUpgradeLevel, GameConfig.immortalityUpgradePrices);
        doubleCoinsPrice.text = priceText(PlayerController.Data.doubleCoinsUpgradeLevel, GameConfig.doubleCoinsUpgradePrices);
    }

    private string priceText(int step, int[] prices)
    {
        return step < prices.Length ? prices[step] + string.Empty : "MAX";
    }
}
