/*
 * Writes the balance with one decimal to every text, so 12.34 with '$' shows as ":12.3$".
 */
using UnityEngine;
using TMPro;
public class MoneyUI : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI[] MoneyText;

    public void UpdateMoneyUI(float money, char moneyChar)
    {
        for(int i = 0;i < MoneyText.Length; i++)
        {
            MoneyText[i].text = $":{money.ToString("0.0")}{moneyChar.ToString()}";
        }
    }
}
