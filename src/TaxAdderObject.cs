/*
 * Adds a fixed amount of one tax type to the shared TaxContainer, but only while the tax is
 * active. UnlockTax and BlockTax turn that flag on and off.
 */
using UnityEngine;

public class TaxAdderObject : MonoBehaviour
{
    [SerializeField] private TaxType taxType;
    [SerializeField] private float taxAddAmount;
    [SerializeField] private bool taxActive;

    public void AddTax()
    {
        if (taxActive == true)
        {
            TaxContainer.instance.AddTax(taxType, taxAddAmount);
        }
    }

    public void UnlockTax()
    {
        taxActive = true;
    }

    public void BlockTax()
    {
        taxActive = false;
    }
}
