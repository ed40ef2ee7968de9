/*
 * Shows each tax amount followed by a dollar sign in the text field with the same index. Only the
 * shorter of the two arrays is covered, and null entries are skipped.
 */
using TMPro;
using UnityEngine;

public class TaxUI : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI[] taxTexts;

    public void UpdateTexts(Tax[] taxes)
    {
        if (taxes == null || taxTexts == null)
        {
            return;
        }

        int count = Mathf.Min(taxTexts.Length, taxes.Length);
        for (int i = 0; i < count; i++)
        {
            if (taxTexts[i] != null && taxes[i] != null)
            {
                taxTexts[i].text = taxes[i].taxValue + "$";
            }
        }
    }
}
