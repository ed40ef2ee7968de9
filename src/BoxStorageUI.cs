/*
 * Draws the storage contents as clickable cells and runs the take panel, whose slider picks how
 * many products go into a box. Clicking a cell sets BoxStorage's selected index, opens the take
 * panel, fills it for that index and shows a blocking panel. The slider is capped at the smaller
 * of the entry's amount and the player's box capacity, and GiveBoxToPlayer reads its value.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Localization;
using UnityEngine.UI;

public class BoxStorageUI : MonoBehaviour
{
    [SerializeField] private GameObject BoxStoragePanel;
    [SerializeField] private Transform cellsParent;
    [SerializeField] private GameObject boxCellObject;

    [Header("Product Take Panel")]
    [SerializeField] private Slider productTakeSlider;
       
    [SerializeField] private GameObject productTakePanel;
    [SerializeField] private TextMeshProUGUI CountText;
    [SerializeField] private TextMeshProUGUI productNameText;
    [SerializeField] private Image productImage;

    [Header("Scripts")]
    [SerializeField] private BlockPanel productTakeBlockPanel;
    [SerializeField] private ProductsInformation productsInfo;
    [SerializeField] private BoxStorage boxStorage;
    [SerializeField] private PlayerJobStates playerJob;

    private LocalizedString localStringCount;
    private LocalizedString localStringProductName;

    /// <summary>
    /// FillCellData and UpdateProductTakePanel reuse the localized strings created here, so cells
    /// can't be built before Start runs. The count string gets a one-slot argument array that each
    /// cell overwrites.
    /// </summary>
    private void Start()
    {
        localStringProductName = new LocalizedString();
        localStringCount = new LocalizedString("UI", "storageBoxCountKey");
        localStringCount.Arguments = new object[] { 0 };

    }

    /// <summary>
    /// Truncates the float slider value.
    /// </summary>
    public int GetSliderValue() {
        return (int)productTakeSlider.value; }

    public void ShowStorageUI(List<ProductAmount> products)
    {
        BoxStoragePanel.SetActive(true);
        CreateBoxCells(products);
    }

    public void UpdateUI(List<BoxInfo> info)
    {
        CreateBoxCells(info);
    }
    public void UpdateUI(List<ProductAmount> products)
    {
        CreateBoxCells(products);
    }
    /// <summary>
    /// Each rebuild clears the existing cells first and gives every new cell its list position as
    /// its index.
    /// </summary>
    private void CreateBoxCells(List<BoxInfo> boxes)
    {
        ClearCells();
        for (int i = 0; i < boxes.Count; i++)
        {
            GameObject ProductObject = Instantiate(boxCellObject, cellsParent);
            FillCellData(ProductObject, boxes[i].BoxProductType, boxes[i].ProductsInBox, i);
        }
    }
    private void CreateBoxCells(List<ProductAmount> products)
    {
        ClearCells();
        for (int i = 0; i < products.Count; i++)
        {
            GameObject ProductObject = Instantiate(boxCellObject, cellsParent);
            FillCellData(ProductObject, products[i].productType, products[i].amount, i);
        }
    }

    /// <summary>
    /// Expects the cell prefab's children in this order: 0 image, 1 name text, 2 count text, 3
    /// click target, which gets a new EventTrigger.
    /// </summary>
    private void FillCellData(GameObject cell, ProductType type, int count, int index)
    {
        cell.transform.GetChild(0).GetComponent<Image>().sprite = productsInfo.Products[(int)type].ProductTypeSprite;
        TextMeshProUGUI productName = cell.transform.GetChild(1).GetComponent<TextMeshProUGUI>();
        localStringProductName.TableReference = "Products";
        localStringProductName.TableEntryReference = productsInfo.Products[(int)type].ProductTypeName;
        productName.text = localStringProductName.GetLocalizedString();

        TextMeshProUGUI Count = cell.transform.GetChild(2).GetComponent<TextMeshProUGUI>();
        localStringCount.Arguments[0] = count;
        Count.text = localStringCount.GetLocalizedString();

        EventTrigger trigger = cell.transform.GetChild(3).gameObject.AddComponent<EventTrigger>();
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerClick;
        // index is a parameter, so each cell's lambdas capture their own value. The selection is
        // set before the panel reads it.
        entry.callback.AddListener((data) => { boxStorage.changeSelectedProductID(index); });
        entry.callback.AddListener((data) => { productTakePanel.SetActive(true); });
        entry.callback.AddListener((data) => { UpdateProductTakePanel(index); });
        entry.callback.AddListener((data) => { productTakeBlockPanel.ShowBlockPanel(); });
        trigger.triggers.Add(entry);
    }

    /// <summary>
    /// Resets the slider to 1 and caps it at the smaller of amount and capacity. With a capacity of
    /// 10, an amount of 3 gives a maximum of 3 and the text "1/3", while an amount of 25 gives a
    /// maximum of 10 and "1/10".
    /// </summary>
    public void UpdateProductTakePanel(int index)
    {
        productImage.sprite = productsInfo.Products[(int)boxStorage.GetProductInfo(index).productType].ProductTypeSprite;
        localStringProductName.TableReference = "Products";
        localStringProductName.TableEntryReference = productsInfo.Products[(int)boxStorage.GetProductInfo(index).productType].ProductTypeName;
        productNameText.text = localStringProductName.GetLocalizedString();
        productTakeSlider.value = 1;
        if (boxStorage.GetProductInfo(index).amount < PlayerCharacteristics.instance.MaxBoxPortability)
        {
            productTakeSlider.maxValue = boxStorage.GetProductInfo(index).amount;
            CountText.text = 1 + "/" + boxStorage.GetProductInfo(index).amount;
        }
        else
        {
            productTakeSlider.maxValue = PlayerCharacteristics.instance.MaxBoxPortability;
            CountText.text = 1 + "/" + PlayerCharacteristics.instance.MaxBoxPortability;
        }
    }

    /// <summary>
    /// Uses the same denominator rule as UpdateProductTakePanel, for the currently selected entry.
    /// </summary>
    public void onProductSliderChange()
    {
        if (boxStorage.GetProductInfo(boxStorage.getSelectedProductId()).amount < PlayerCharacteristics.instance.MaxBoxPortability)
        {
            CountText.text = productTakeSlider.value + "/" + boxStorage.GetProductInfo(boxStorage.getSelectedProductId()).amount;
        }
        else
        {
            CountText.text = productTakeSlider.value + "/" + PlayerCharacteristics.instance.MaxBoxPortability;
        }
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so childCount stays fixed during the loop.
    /// Deactivating hides each cell at once.
    /// </summary>
    public void ClearCells()
    {
        for (int i = 0; i < cellsParent.childCount; i++)
        {
            cellsParent.GetChild(i).gameObject.SetActive(false);
            Destroy(cellsParent.GetChild(i).gameObject);
        }
    }
    /// <summary>
    /// activeInHierarchy is also false when a parent object is inactive.
    /// </summary>
    public bool GetActivePanel()
    {
        return BoxStoragePanel.activeInHierarchy;
    }
}
