/*
 * Shows the selected item's sprite, hiding the image when the sprite is null, and an amount/max
 * count text that stays shown until DisableCountText hides it; Inventory drives both.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InventoryUI : MonoBehaviour
{
    [SerializeField] private Image itemImage;
    [SerializeField] private TextMeshProUGUI countText;

    public void ChangeSelectedItem(Sprite sprite)
    {
        itemImage.sprite = sprite;
        itemImage.gameObject.SetActive(sprite != null);
    }

    public void UpdateCountText(int count, int max)
    {
        countText.text = count + "/" + max;
        countText.gameObject.SetActive(true);
    }

    public void DisableCountText()
    {
        countText.gameObject.SetActive(false);
    }
}
