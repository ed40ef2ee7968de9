/*
 * Holds one conveyor product's name, color and image. A scan needs four things: the conveyor must
 * let the local player use the cashier, it must be able to check now, it must not be checking a
 * code already, and this product must not be scanned yet. A scan then fades the product to half
 * alpha, marks it scanned and asks the conveyor for a code from its color. IsInteracting is true
 * while that code is being checked.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProductInConveer : MonoBehaviour
{
    public Conveer conveer;

    private string productName;
    private Color productColor;
    private bool isScanned;
    private bool isNetworkVisualMode;

    public void SetProductName(string newProductName)
    {
        productName = newProductName;
    }

    public string GetProductName()
    {
        return productName;
    }

    public void SetColor(Color color)
    {
        productColor = color;
    }

    public Color GetProductColor()
    {
        return productColor;
    }

    public void SetSprite(Sprite sprite)
    {
        GetComponent<Image>().sprite = sprite;
    }

    public void SetImageAlpha(float alpha)
    {
        // A client's own scan stays faded until the host's snapshot resets it.
        if (isNetworkVisualMode && isScanned)
        {
            return;
        }

        Image image = GetComponent<Image>();
        Color color = image.color;
        color.a = alpha;
        image.color = color;
    }

    public float GetImageAlpha()
    {
        return GetComponent<Image>().color.a;
    }

    public void SetNetworkVisualMode(bool isNetwork)
    {
        isNetworkVisualMode = isNetwork;
    }

    public void ResetNetworkScanState()
    {
        // isScanned is cleared first, so the guard in SetImageAlpha does not block the return to
        // full alpha.
        isScanned = false;
        SetImageAlpha(1f);
    }

    public bool IsInteracting()
    {
        return isScanned && conveer.IsCodeChecking;
    }

    public void ScanProduct()
    {
        if (!conveer.CanPlayerUseCashier(CoopLanRuntime.LocalPlayerId) || !conveer.CanCheckProductNow()
            || conveer.IsCodeChecking || isScanned)
        {
            return;
        }

        // The fade is applied before isScanned is set, because in network mode SetImageAlpha
        // ignores calls once the product is scanned.
        SetImageAlpha(0.5f);
        isScanned = true;
        conveer.CreateCode(productColor);
    }
}
