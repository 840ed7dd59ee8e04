/// <summary>
/// Tuning constants: upgrade prices, continue prices indexed by the number of continues used, and
/// power-up timing where each upgrade level adds 2 seconds to the 4-second base.
/// </summary>
public static class GameConfig {

	public const int armorUpgradePrice = 100;

	public const int livesUpgradePrice = 100;
	public static int[] livesUpgradePrices = new int[]{500, 3000, 5000};

	public const int doubleCoinsUpgradePrice = 100;
	public static int[] doubleCoinsUpgradePrices = new int[]{1000, 2000, 3000, 4000, 5000};

	public static int[] immortalityUpgradePrices = new int[]{1000, 2000, 3000, 4000, 5000};

	public static int[] continuePrices = new int[]{50, 100, 200, 400,800, 1600, 3200,7400,14800};

	public const int powerUpDurationSec = 4;

	public const int powerUpUpgradeIncSec = 2;
}
