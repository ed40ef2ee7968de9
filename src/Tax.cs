using UnityEngine;

/// <summary>
/// Holds an owed amount under a name. Paying subtracts and clamps at zero, so paying 80 against 50
/// leaves 0.
/// </summary>
[System.Serializable]
public class Tax
{
    public string taxName;
    public float taxValue;

    public void PayTax(float payedValue)
    {
        taxValue -= payedValue;
        
        if (taxValue < 0)
        {
            taxValue = 0;
        }
    }

    public void AddTaxValue(float Value)
    {
        taxValue += Value;
    }
}
