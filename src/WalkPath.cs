/*
 * Holds per-path data exposed through getters: an id, counts toward the cashbox and the exit,
 * neighbouring paths, a linked rack and buyer, and a blocked flag.
 */
using UnityEngine;

public class WalkPath : MonoBehaviour
{
    [SerializeField] int pathId;          // индекс прохода
    [SerializeField] int countToCashbox;
    [SerializeField] int countToExit;
    [SerializeField] WalkPath[] neighboorsPaths;
    [SerializeField] bool isBlocked;
    [SerializeField] Rack syncRack;
    [SerializeField] buyer buyerInBuying;
    public int PathId { get => pathId; }
    public int CountToCashbox { get => countToCashbox;}
    public int CountToExit { get => countToExit; }
    public WalkPath[] NeighboorsPaths { get => neighboorsPaths;}
    public bool IsBlocked { get => isBlocked; }
    public Rack SyncRack { get => syncRack; }
    public buyer BuyerInBuying { get => buyerInBuying; }
    
    /// <summary>
    /// Only clears the flag; nothing in this class sets isBlocked back to true.
    /// </summary>
    public void UnlockPath()
    {
        isBlocked = false;
    }
}
