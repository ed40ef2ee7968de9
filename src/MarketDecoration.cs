/*
 * Decoration hidden at Start. Its sprite appears once the market score reaches its threshold, and
 * a lower score never hides it again.
 */
using UnityEngine;

public class MarketDecoration : MonoBehaviour
{
    [SerializeField] private int neededScoreToOpen;
    [SerializeField] private Sprite decorationSprite;   

    private void Start()
    {
        GetComponent<SpriteRenderer>().sprite = null;
    }
    public void CheckUnlock(int score)
    {
        if (score >= neededScoreToOpen)
            GetComponent<SpriteRenderer>().sprite = decorationSprite;
    }
}
