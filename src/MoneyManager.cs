/*
 * Holds the player's money, shows every change in MoneyUI, and plays a sound on changes. Adding
 * ignores amounts at or below zero but still refreshes the UI and plays the sound. Removing
 * applies no lower limit to the balance. The network and load setters replace the balance without
 * sound, and the sound for host changes is played separately.
 */
using UnityEngine;

public class MoneyManager : MonoBehaviour, IDataLoad
{
    [SerializeField] private float money;
    [SerializeField] private char moneyChar;
    [SerializeField] private MoneyUI moneyUI;
    [SerializeField] private AudioSource UIAU;
    [SerializeField] private AudioClip ChangeMoneyClip;
    public float Money { get { return money; } }
    public char MoneyChar { get { return moneyChar; } }
    private void Start()
    {
        moneyUI.UpdateMoneyUI(money,moneyChar);
    }

    public void AddMoney(float AddedMoney)
    {
        if (AddedMoney > 0)
            money += AddedMoney;

        moneyUI.UpdateMoneyUI(money, moneyChar);
        UIAU.PlayOneShot(ChangeMoneyClip);
    }

    public void RemoveMoney(float DeletedMoney)
    {
        // A zero or negative amount changes nothing and plays no sound, but the UI is still
        // refreshed.
        if(DeletedMoney > 0)
        {
            money -= DeletedMoney;
            UIAU.PlayOneShot(ChangeMoneyClip);
        }
        
        moneyUI.UpdateMoneyUI(money, moneyChar);
        
    }

    public void AddMoneyWithNoSound(float AddedMoney) // Нужно, чтобы не было спама от одного метода (в district manager)
    {
        if (AddedMoney > 0)
            money += AddedMoney;

        moneyUI.UpdateMoneyUI(money, moneyChar);
    }

    public void SetNetworkMoney(float networkMoney)
    {
        money = networkMoney;
        moneyUI.UpdateMoneyUI(money, moneyChar);
    }

    public void PlayNetworkMoneySound()
    {
        if (UIAU != null && ChangeMoneyClip != null)
        {
            UIAU.PlayOneShot(ChangeMoneyClip);
        }
    }

    public void Load(GameData gameData)
    {
        money = gameData.marketData.playerMoney;
        moneyUI.UpdateMoneyUI(money,moneyChar);
    }

    public int GetInitPlace()
    {
        return 0; // Отрисоваться первым
    }
}
