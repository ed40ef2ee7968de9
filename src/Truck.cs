/*
 * Holds the boxes a delivery brought and shows the truck's box visual only while it holds any.
 * AddBoxes appends one box per order to the current boxes. On the host, interacting moves all
 * boxes into the box storage and empties the truck; a client only sends an unload command. Load
 * rebuilds the boxes from the saved truck data.
 */
using System.Collections.Generic;
using UnityEngine;

public class Truck : InterractObject, IDataLoad
{
    [SerializeField] private BoxInfo[] boxes;
    [SerializeField] private BoxStorage boxStorage;
    [SerializeField] private TruckBoxes truckBoxes;

    public BoxInfo[] GetBoxes()
    {
        return boxes;
    }

    // Привезённые заказы становятся коробками в грузовике
    public void AddBoxes(List<Order> orders)
    {
        // The boxes are copied into a list because the array cannot grow. For example, 2 boxes
        // held and 3 orders give 5 boxes.
        List<BoxInfo> newBoxes = new List<BoxInfo>(boxes);
        for (int i = 0; i < orders.Count; i++)
        {
            newBoxes.Add(new BoxInfo(orders[i].ProductType, orders[i].ProductCount));
        }
        SetBoxes(newBoxes.ToArray());
    }

    public void SetBoxes(BoxInfo[] newBoxes)
    {
        boxes = newBoxes;
        truckBoxes.gameObject.SetActive(boxes.Length > 0);
    }

    // Разгрузка: коробки из грузовика уходят на склад
    public override void Interract()
    {
        if (CoopLanRuntime.IsClient)
        {
            OrderCommandPacket command = new OrderCommandPacket
            {
                action = "unload"
            };
            CoopLanRuntime.SendClientMessage?.Invoke("OC|" + JsonUtility.ToJson(command));
            return;
        }

        boxStorage.AddProductsInStorage(boxes);
        // A new empty array rather than null, so SetBoxes can read its Length and hide the visual.
        SetBoxes(new BoxInfo[0]);
    }

    public void Load(GameData gameData)
    {
        BoxData[] savedBoxes = gameData.marketData.orderManagerData.truckBoxesData;
        BoxInfo[] loadedBoxes = new BoxInfo[savedBoxes.Length];
        for (int i = 0; i < loadedBoxes.Length; i++)
        {
            loadedBoxes[i] = new BoxInfo(savedBoxes[i].boxProductType, savedBoxes[i].productCount);
        }
        SetBoxes(loadedBoxes);
    }

    public int GetInitPlace()
    {
        return 0;
    }
}
