/*
 * Snapshot classes for the player and for boxes. PlayerData stores the player's 2D position,
 * whether they are carrying, and the type and count of a carried box, each read from a component
 * on the player object.
 */
using System;
using UnityEngine;

[Serializable]
public class BoxData
{
    public float[] position;
    public ProductType boxProductType;
    public int productCount;

    /// <summary>
    /// A box in the scene: its position plus the product type and count read from its Box
    /// component.
    /// </summary>
    public BoxData(GameObject box)
    {
        position = new float[2];
        position[0] = box.transform.position.x;
        position[1] = box.transform.position.y;
        boxProductType = box.GetComponent<Box>().BoxProductType;
        productCount = box.GetComponent<Box>().ProductsInBox;
    }

    /// <summary>
    /// Boxes described by BoxInfo have no transform, so position stays null.
    /// </summary>
    public BoxData(BoxInfo box)
    {
        boxProductType = box.BoxProductType;
        productCount = box.ProductsInBox;
    }
}
[Serializable]
public class PlayerData
{
    public float[] position;
    public PlayerJobData playerJobData;
    public PlayerBoxData playerBoxData;

    public PlayerData(GameObject PlayerObject)
    {
        position = new float[2];
        position[0] = PlayerObject.transform.position.x;
        position[1] = PlayerObject.transform.position.y;
        playerJobData = new PlayerJobData(PlayerObject.GetComponent<PlayerJobStates>());
        playerBoxData = new PlayerBoxData(PlayerObject.GetComponent<Inventory>());
    }
}
[Serializable]
public class PlayerBoxData
{
    public ProductType playerBoxProductType;
    public int playerBoxCountProducts;

    public PlayerBoxData(Inventory inventory)
    {
        ItemBox carriedBox = inventory.SelectedItem as ItemBox;
        // If the selected item is not an ItemBox, both fields keep their defaults, including a
        // zero count.
        if (carriedBox != null)
        {
            playerBoxProductType = carriedBox.Type;
            playerBoxCountProducts = carriedBox.Amount;
        }
    }
}

[Serializable]
public class PlayerJobData
{
    public bool carry;
    public PlayerJobData(PlayerJobStates playerJob)
    {
        // carry is true only when the current job state is Carry.
        if (playerJob.CurrentState.StateType == PlayerStateType.Carry)
        {
            carry = true;
        }
    }
}
