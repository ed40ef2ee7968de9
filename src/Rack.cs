using UnityEngine;

public class Rack : MonoBehaviour
{
    [SerializeField] private Transform rackPath;
    [SerializeField] private string rackName;
    [SerializeField] private int neededScoreToUnlock;

    public RackProductsInfo RackProducts => GetComponent<RackProductsInfo>();
    public RackUpgrade RackUpgradeing => GetComponent<RackUpgrade>();
    public Transform RackPath => rackPath;
    public string RackName => rackName;

    // A rack that needs a higher market score is not in play until the score reaches it.
    public void CheckUnlock(int marketScore)
    {
        gameObject.SetActive(marketScore >= neededScoreToUnlock);
    }
}
