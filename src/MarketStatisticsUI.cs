/*
 * Writes the five figures of a MoneyStatistics object into their text fields with default number
 * formatting, so 270.5 shows as 270.5 and a negative total keeps its minus sign.
 */
using TMPro;
using UnityEngine;

public class MarketStatisticsUI : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI renevue_text;
    [SerializeField] private TextMeshProUGUI rackSpending_text;
    [SerializeField] private TextMeshProUGUI RackUpgradeSpending_text;
    [SerializeField] private TextMeshProUGUI SupplySpending_text;
    [SerializeField] private TextMeshProUGUI TotalRenevue_text;
    public void UpdateTexts(MoneyStatistics stats)
    {
        renevue_text.text = stats.Renevue.ToString();
        rackSpending_text.text = stats.RackSpending.ToString();
        RackUpgradeSpending_text.text = stats.RackUpgradeSpending.ToString();
        SupplySpending_text.text = stats.SupplySpending.ToString();
        TotalRenevue_text.text = stats.TotalRenevue.ToString();
    }
}
