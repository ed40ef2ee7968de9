/*
 * Holds one rack's product count and keeps its visuals in sync. Each public method that changes
 * the count redraws the rack sprite and the low-stock marker. DeleteProduct, AddProducts and
 * SetSaveData also notify the MarketProductManager, and the first two refresh the rack UI too. The
 * sibling SpriteRenderer, RackUI and Rack components are fetched lazily, so these methods also
 * work when they are called before Start.
 */
using UnityEngine;

public class RackProductsInfo : MonoBehaviour
{
    #region Exposed in editor

    [SerializeField] private ProductType type;

    [SerializeField] private Product[] productList;

    [SerializeField] private int productsInRack;

    [SerializeField] private int maxProductsInRack = 6;

    /// <summary>
    /// Not serialized; EnsureInitialized fills it from the SpriteRenderer on the same object.
    /// </summary>
    private SpriteRenderer spriteRender;

    [SerializeField] private Sprite fullProductsSprite;

    [SerializeField] private Sprite halfProductsSprite;

    [SerializeField] private Sprite smallProductsSprite;

    [SerializeField] private Sprite emptyProductsSprite;

    [SerializeField] private GameObject NotEnoughtProductsObject;

    #endregion

    /// <summary>
    /// Must be supplied through SetProductManager before DeleteProduct, AddProducts or SetSaveData
    /// runs, because those methods call it without a null check.
    /// </summary>
    private MarketProductManager ProductManager;

    private RackUI rackUI;

    private Rack rack;

    #region Properties

    public ProductType ProductType => type;

    public Product[] ProductList => productList;

    public int ProductsInRack => productsInRack;

    public int MaxProductsInRack => maxProductsInRack;

    public Sprite FullProductsRackSprite => fullProductsSprite;

    #endregion

    #region Unity API Methods

    private void Start()
    {
        EnsureInitialized();
    }

    /// <summary>
    /// Each lookup runs only while its field is still null, so the repeated calls at the top of the
    /// public methods are cheap after the first one.
    /// </summary>
    private void EnsureInitialized()
    {
        if (spriteRender == null)
        {
            spriteRender = GetComponent<SpriteRenderer>();
        }

        if (rackUI == null)
        {
            rackUI = GetComponent<RackUI>();
        }

        if (rack == null)
        {
            rack = GetComponent<Rack>();
        }
    }

    #endregion

    #region Public API

    /// <summary>
    /// Удаляет товар из стелажа по количеству и меняет спрайт стелажа
    /// </summary>
    /// <param name="count"></param>
    public int DeleteProduct(int count)
    {
        EnsureInitialized();

        //Если продуктов больше, чем count, то отдаём count и вычитываем его у продуктов
        if (productsInRack >= count)
        {
            productsInRack -= count;

            ChangeRackSprite();

            ProductManager.UpdateProductInfo();

            rackUI.UpdateInfo(rack);

            return count;
        }
        //Если продуктов меньше чем count, то отдаём все остальные продукты, сколько сетелл
        else if (productsInRack < count)
        {
            // With fewer products than requested, the rack is emptied and its whole remainder is
            // returned. With 4 in the rack and a count of 6, it returns 4 and leaves 0.
            int takenProducts = productsInRack;
            productsInRack = 0;

            ChangeRackSprite();

            ProductManager.UpdateProductInfo();

            rackUI.UpdateInfo(rack);

            return takenProducts;
        }

        return 0;
    }

    /// <summary>
    /// Добавляет товары в стелаж, до его максимума и меняет спрайт стелажа
    /// </summary>
    /// <param name="count"></param>
    /// <returns></returns>
    public int AddProducts(int count)
    {
        EnsureInitialized();

        int productsBefore = productsInRack;

        // The count is added first and clamped to the maximum afterwards, so the amount that did
        // not fit can be worked out below.
        productsInRack += count;

        if (productsInRack > maxProductsInRack)
        {
            productsInRack = maxProductsInRack;
        }

        // The leftover that did not fit goes back to the caller. With 4 in a rack of 6, adding 5
        // gives 9, which is clamped to 6, so 4 − 6 + 5 = 3 is returned. When everything fits, the
        // result is 0.
        int productsLeft = productsBefore - productsInRack + count;

        ChangeRackSprite();

        ProductManager.UpdateProductInfo();

        rackUI.UpdateInfo(rack);

        return productsLeft;
    }

    /// <summary>
    /// Заменяет Sprite стеллажа в зависимости от оставшихся в нём товаров
    /// </summary>
    public void ChangeRackSprite()
    {
        EnsureInitialized();

        //Выводим Spirte-ы стеллажа в зависимости от оставшиеся товаров
        if (productsInRack > maxProductsInRack - (int)(maxProductsInRack * 0.35f))
        {
            ChangeEnoughtProductObjectState(false);

            spriteRender.sprite = fullProductsSprite;
        }
        else if (productsInRack > maxProductsInRack - (int)(maxProductsInRack * 0.7f))
        {
            ChangeEnoughtProductObjectState(false);

            spriteRender.sprite = halfProductsSprite;
        }
        else if (productsInRack > 0)
        {
            ChangeEnoughtProductObjectState(true);

            spriteRender.sprite = smallProductsSprite;
        }
        else if (productsInRack == 0)
        {
            ChangeEnoughtProductObjectState(true);
            spriteRender.sprite = emptyProductsSprite;
        }
    }

    public void SetProductManager(MarketProductManager manager)
    {
        ProductManager = manager;
    }

    /// <summary>
    /// Задает сохраненные данные стеллажа
    /// </summary>
    /// <param name="saveProducts"></param>
    public void SetSaveData(int saveProducts)
    {
        EnsureInitialized();

        // The saved count is applied as given, without clamping to the maximum, and the rack UI is
        // not refreshed here.
        productsInRack = saveProducts;

        ChangeRackSprite();

        ProductManager.UpdateProductInfo();
    }

    public void ChangeEnoughtProductObjectState(bool state)
    {
        NotEnoughtProductsObject.SetActive(state);
    }

    public void ApplyNetworkProducts(int productsCount)
    {
        EnsureInitialized();

        // The network value is clamped to 0..maxProductsInRack. Only the sprite and marker are
        // redrawn; the product manager and rack UI are not notified.
        productsInRack = Mathf.Clamp(productsCount, 0, maxProductsInRack);
        ChangeRackSprite();
    }

    #endregion
}
