/*
 * Stores one Tax per TaxType in an array indexed by the enum's numeric value, and acts as a scene
 * singleton. Each public accessor first calls EnsureTaxesInitialized, so calls made before Start
 * still find a named, zeroed array. Taxes come from the inspector, from a save through Load, or
 * from the host through ApplyNetworkTaxes, and the last two refresh the TaxUI on the same object.
 */
using UnityEngine;

public class TaxContainer : MonoBehaviour, IDataLoad
{
    public static TaxContainer instance;

    [SerializeField] private Tax[] taxes;

    private void Start()
    {
        if (instance != null && instance != this)
        {
            Destroy(this);
        }
        else
        {
            instance = this;
        }

        if (taxes == null || taxes.Length == 0)
        {
            InitTaxes();
            GetComponent<TaxUI>().UpdateTexts(taxes);
        }
    }

    private void InitTaxes()
    {
        // Indexing by the cast enum assumes TaxType values run from 0 to count minus 1, and each
        // name is looked up from that numeric value.
        taxes = new Tax[System.Enum.GetValues(typeof(TaxType)).Length];
        for (int i = 0; i < taxes.Length; i++)
        {
            taxes[i] = new Tax();
            taxes[i].taxName = System.Enum.GetName(typeof(TaxType), i);
        }
    }

    public void AddTax(TaxType taxType, float value)
    {
        EnsureTaxesInitialized();
        taxes[(int)taxType].AddTaxValue(value);
    }

    public void PayTax(TaxType taxType, float amount)
    {
        EnsureTaxesInitialized();
        taxes[(int)taxType].PayTax(amount);
    }

    public float GetTaxValue(TaxType taxType)
    {
        EnsureTaxesInitialized();
        return taxes[(int)taxType].taxValue;
    }

    public Tax[] GetTaxes()
    {
        EnsureTaxesInitialized();
        // The stored array itself is returned, so changes made by callers land directly in the
        // container.
        return taxes;
    }

    public TaxNetworkData[] GetNetworkTaxes()
    {
        EnsureTaxesInitialized();

        TaxNetworkData[] networkTaxes = new TaxNetworkData[taxes.Length];
        for (int i = 0; i < taxes.Length; i++)
        {
            networkTaxes[i] = new TaxNetworkData
            {
                taxName = taxes[i].taxName,
                taxValue = taxes[i].taxValue
            };
        }

        return networkTaxes;
    }

    public void ApplyNetworkTaxes(TaxNetworkData[] networkTaxes)
    {
        if (networkTaxes == null)
        {
            return;
        }

        EnsureTaxesInitialized();

        // Only the overlap is copied: with 3 local and 2 received taxes, the third keeps its
        // current value.
        int count = Mathf.Min(taxes.Length, networkTaxes.Length);
        for (int i = 0; i < count; i++)
        {
            if (taxes[i] == null)
            {
                taxes[i] = new Tax();
            }

            taxes[i].taxName = networkTaxes[i].taxName;
            taxes[i].taxValue = networkTaxes[i].taxValue;
        }

        TaxUI taxUI = GetComponent<TaxUI>();
        if (taxUI != null)
        {
            taxUI.UpdateTexts(taxes);
        }
    }

    private void EnsureTaxesInitialized()
    {
        if (taxes == null || taxes.Length == 0)
        {
            InitTaxes();
        }
    }

    public void Load(GameData gameData)
    {
        // Taxes are reset first, so any type missing from a shorter save keeps a fresh zero entry.
        // The saved array must not be longer than the TaxType count.
        InitTaxes();
        for (int i = 0; i < gameData.marketData.taxesData.taxes.Length; i++)
        {
            taxes[i] = gameData.marketData.taxesData.taxes[i];
        }

        GetComponent<TaxUI>().UpdateTexts(taxes);
    }

    public int GetInitPlace()
    {
        return 0;
    }
}
