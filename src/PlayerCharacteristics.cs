/*
 * Exposes the inspector-set MaxBoxPortability through a static reference to the first instance
 * that wakes.
 */
using UnityEngine;

public class PlayerCharacteristics : MonoBehaviour
{
    public static PlayerCharacteristics instance;

    [field: SerializeField] public int MaxBoxPortability { get; private set; }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }
}
