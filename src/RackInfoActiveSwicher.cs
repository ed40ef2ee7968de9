/*
 * Remembers one selected info object and shows the first child while one is set. DeleteInfoObject
 * clears only when it is given the current object, so removing an object that was already replaced
 * leaves the newer one shown.
 */
using UnityEngine;

public class RackInfoActiveSwicher : MonoBehaviour
{
    public static RackInfoActiveSwicher instance;

    public GameObject SelectedInfoObject { get; private set; }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    public void SetInfoObject(GameObject infoObject)
    {
        SelectedInfoObject = infoObject;
        transform.GetChild(0).gameObject.SetActive(true);
    }

    public void DeleteInfoObject(GameObject infoObject)
    {
        if (SelectedInfoObject == infoObject)
        {
            SelectedInfoObject = null;
            transform.GetChild(0).gameObject.SetActive(false);
        }
    }
}
