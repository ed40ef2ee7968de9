/*
 * Holds the market score. Whenever the score changes, it re-checks unlocks on every rack under
 * rackParent and every decoration under DecorationsParent. It then passes the total to
 * BuyerSpawner.AddBonus. AddScore adds to the score, and ApplyNetworkScore replaces it with the
 * host's value.
 */
using UnityEngine;

public class Market : MonoBehaviour
{
    [SerializeField] private int marketScore;
    [SerializeField] private Transform rackParent;
    [SerializeField] private Transform DecorationsParent; 
    [SerializeField] private BuyerSpawner buyerSpawer;

    public int MarketScore { get { return marketScore; } }
    private void Start()
    {
        CheckRackAvailability();
    }
    public void AddScore(int addedScore)
    {
        marketScore += addedScore;   
        CheckRackAvailability();
        CheckMarketDecorations();

        if(buyerSpawer != null)
            buyerSpawer.AddBonus(marketScore);
    }

    public void ApplyNetworkScore(int networkMarketScore)
    {
        marketScore = networkMarketScore;
        CheckRackAvailability();
        CheckMarketDecorations();

        if (buyerSpawer != null)
            buyerSpawer.AddBonus(marketScore);
    }
    /// <summary>
    /// Every child of rackParent needs a Rack component, or GetComponent returns null and the call
    /// throws.
    /// </summary>
    void CheckRackAvailability()
    {
        for (int i = 0; i < rackParent.childCount; i++)
        {
            rackParent.GetChild(i).GetComponent<Rack>().CheckUnlock(marketScore);
        }
    }

    void CheckMarketDecorations()
    {
        for (int i = 0; i < DecorationsParent.childCount; i++)
        {
            DecorationsParent.GetChild(i).GetComponent<MarketDecoration>().CheckUnlock(marketScore);
        }
    }

}
