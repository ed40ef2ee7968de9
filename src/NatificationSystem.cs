/*
 * Keeps the first instance as a global. Each CreateNatification call spawns the notification
 * prefab under the parent and writes the asset's localized string into the first active text
 * component found in the spawned object or its children.
 */
using TMPro;
using UnityEngine;

public class NatificationSystem : MonoBehaviour
{
    public static NatificationSystem instance;

    [SerializeField] private GameObject natificationPrefab;
    [SerializeField] private Transform natificationParent;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    public void CreateNatification(Natification natification)
    {
        GameObject spawnedNatification = Instantiate(natificationPrefab, natificationParent);
        spawnedNatification.GetComponentInChildren<TextMeshProUGUI>().text = natification.NatificationText.GetLocalizedString();
    }
}
