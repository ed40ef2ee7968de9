using UnityEngine;

public class Truck : MonoBehaviour
{
    [SerializeField] private BoxInfo[] boxes;

    public BoxInfo[] GetBoxes()
    {
        return boxes;
    }
}
