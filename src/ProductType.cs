/// <summary>
/// Product categories, with None first and so the default value.
/// </summary>
public enum ProductType
{
    None,
    Vegetables,
    Milk,
    IceCream,
    Coda,
    Journal,
    Chimestry,
    Chips,
    Bakery,
    Fruit,
    Meat
}
