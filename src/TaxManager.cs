/*
 * Drives tax payment and the tax cycle. Clients send payment requests to the host as DTC packets
 * and never advance tax days. The host counts days, and every third day it checks for unpaid
 * taxes, lets each TaxAdderObject add new charges and refreshes TaxUI. ResolveReferences fills in
 * any missing links by scene search before the host-side steps run.
 */
using UnityEngine;

public class TaxManager : MonoBehaviour, IDataLoad
{
    [SerializeField] private TaxContainer taxContainer;
    [SerializeField] private TaxUI taxUI;
    [SerializeField] private MoneyManager moneyManager;

    private int taxDay = 0;
    public int TaxDay => taxDay;
    TaxAdderObject[] TaxObjects;

    private void Start()
    {
        TaxObjects = FindObjectsOfType<TaxAdderObject>();
    }

    public void PayTax(int taxType)
    {
        if (CoopLanRuntime.IsClient)
        {
            DayTaxCommandPacket packet = new DayTaxCommandPacket
            {
                action = "payTax",
                taxType = taxType
            };

            CoopLanRuntime.SendClientMessage?.Invoke("DTC|" + JsonUtility.ToJson(packet));
            return;
        }

        ExecutePayTax(taxType);
    }

    public void ExecutePayTax(int taxType)
    {
        ResolveReferences();

        if (taxContainer == null || moneyManager == null || taxUI == null)
        {
            return;
        }

        if (taxType < 0 || taxType >= taxContainer.GetTaxes().Length)
        {
            return;
        }

        // Payment is all or nothing: with 300 money and 120 owed, money drops to 180 and the tax
        // to 0, while with 100 money nothing changes.
        if (moneyManager.Money >= taxContainer.GetTaxValue((TaxType)taxType))
        {
            moneyManager.RemoveMoney(taxContainer.GetTaxValue((TaxType)taxType));
            taxContainer.PayTax((TaxType)taxType, taxContainer.GetTaxValue((TaxType)taxType));
            taxUI.UpdateTexts(taxContainer.GetTaxes());
        }
    }

    public void AddTaxDay()
    {
        if (CoopLanRuntime.IsClient)
        {
            return;
        }

        ExecuteAddTaxDay();
    }

    public void ExecuteAddTaxDay()
    {
        ResolveReferences();
        taxDay++;

        // The counter runs 1, 2, 3 and wraps to 0 on the third call, which triggers the new
        // charges.
        if (taxDay >= 3)
        {
            taxDay = 0;
            AddTaxValues();
        }
    }

    private void AddTaxValues()
    {
        ResolveReferences();

        // Unpaid amounts are checked before new charges are added, so game over depends on what
        // was left from the previous cycle, and any positive remainder ends the game.
        CheckTaxDay();

        foreach (var taxObject in TaxObjects)
        {
            taxObject.AddTax();
        }

        taxUI.UpdateTexts(taxContainer.GetTaxes());
    }

    private void CheckTaxDay()
    {
        if (taxContainer == null || taxContainer.GetTaxes() == null)
        {
            return;
        }

        for (int i = 0; i < taxContainer.GetTaxes().Length; i++)
        {
            if (taxContainer.GetTaxes()[i].taxValue > 0)
            {
                GameoverManager.instance.Gameover();
            }
        }
    }

    public void SetTutorialTaxDay()
    {
        // At 6 the next ExecuteAddTaxDay reaches 7, passes the threshold and adds charges at once.
        taxDay = 6;
    }

    public void ApplyNetworkTaxDay(int networkTaxDay)
    {
        taxDay = networkTaxDay;
    }

    private void ResolveReferences()
    {
        if (taxContainer == null)
        {
            taxContainer = FindObjectOfType<TaxContainer>();
        }

        if (taxUI == null)
        {
            taxUI = FindObjectOfType<TaxUI>();
        }

        if (moneyManager == null)
        {
            moneyManager = FindObjectOfType<MoneyManager>();
        }

        if (TaxObjects == null || TaxObjects.Length == 0)
        {
            TaxObjects = FindObjectsOfType<TaxAdderObject>();
        }
    }

    public void Load(GameData gameData)
    {
        taxDay = gameData.marketData.taxesData.taxDay;
    }

    public int GetInitPlace()
    {
        return 0;
    }
}
