/*
 * Holds the current day's money statistics as a scene singleton and pushes them to
 * MarketStatisticsUI. The figures come from accumulation during play, from a save through Load, or
 * from the host through ApplyNetworkStatistics. EndDayStatistics closes out a day.
 */
using UnityEngine;

public class MarketStats : MonoBehaviour, IDataLoad
{
    public static MarketStats instance;

    [SerializeField] private MoneyStatistics moneyStatistics;
    [SerializeField] private MarketStatisticsUI MarketStatisticsUI;
    public MoneyStatistics MoneyStatistics => moneyStatistics;

    private void Start()
    {
        // A second instance removes only this component, not its game object.
        if (instance != null && instance != this)
        {
            Destroy(this);
        }
        else
        {
            instance = this;
        }

        MarketStatisticsUI.UpdateTexts(moneyStatistics);
    }

    public void EndDayStatistics()
    {
        // The total is computed and shown before the counters are cleared, so the panel keeps
        // displaying the finished day while the stored values restart at zero.
        moneyStatistics.CalculateTotalRenevue();
        MarketStatisticsUI.UpdateTexts(moneyStatistics);
        moneyStatistics.ClearStatistics();
    }

    public void ApplyNetworkStatistics(
        float revenue,
        float rackSpending,
        float rackUpgradeSpending,
        float supplySpending,
        float totalRevenue)
    {
        moneyStatistics.Renevue = revenue;
        moneyStatistics.RackSpending = rackSpending;
        moneyStatistics.RackUpgradeSpending = rackUpgradeSpending;
        moneyStatistics.SupplySpending = supplySpending;
        moneyStatistics.TotalRenevue = totalRevenue;

        if (MarketStatisticsUI != null)
        {
            MarketStatisticsUI.UpdateTexts(moneyStatistics);
        }
    }

    public void Load(GameData gameData)
    {
        moneyStatistics = gameData.marketData.statisticData.moneyStatistics;
        MarketStatisticsUI.UpdateTexts(moneyStatistics);
    }

    public int GetInitPlace()
    {
        return 0;
    }
}
