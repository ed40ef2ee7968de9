/*
 * Moves a shop buyer along a graph of WalkPath nodes in FixedUpdate. It wanders between
 * neighbouring nodes until it reaches a rack it can buy from, then stops there for a timed pickup.
 * Once the buyer component reports everything bought, flags switch the route: goToCashbox follows
 * falling CountToCashbox values to a queue slot, and goToExit follows CountToExit to a node where
 * the object is destroyed. The inProcess flag freezes movement during pickups and while queued,
 * and the cashbox and exit methods clear it again. Each node's PathId must equal its index in
 * Paths.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BuyerWalk : MonoBehaviour
{ 
    [SerializeField]
    private WalkPath[] Paths;
    [SerializeField]
    private float speed;
    /// <summary>
    /// Index into Paths of the node being walked to; it starts at 1 unless SetSavedSettings
    /// restores another value before Start.
    /// </summary>
    private int SelectedPath = 1;
    /// <summary>
    /// Node walked from, used to keep the wandering from turning straight back.
    /// </summary>
    private int LastSelectedPath = 1;

    /// <summary>
    /// Current target position; Start fills it from SelectedPath only while it is still zero, so a
    /// value set earlier through SetPathVector is kept.
    /// </summary>
    private Vector2 PathVector;
    /// <summary>
    /// True while heading to a rack's RackPath point, so that arrival starts the pickup instead of
    /// another rack lookup.
    /// </summary>
    private bool GoingToRack;

    private BuyerSpawner buyerspawn;
    private Conveer conveer;
    public bool goToCashbox { get; private set; }
    public bool goToExit { get; private set; }
    private Rack selectedRack;
    public bool isWalk { get; private set; }
    public bool inProcess { get; private set; }
    public bool InQueue { get; private set; }
    private buyer Buyer;


    Animator animator;
    SpriteRenderer spriteRenderer;
    void Start()
    {
        // Jitters the speed by at most 0.01 either way, so each buyer walks at a slightly
        // different pace.
        speed += Random.Range(0.01f, -0.01f);

        animator = GetComponent<Animator>();
        spriteRenderer = GetComponent<SpriteRenderer>();

        // An empty array means no paths were assigned in the inspector, so they are gathered from
        // the scene.
        if (Paths.Length == 0)
            SetPaths();
        if (PathVector == Vector2.zero)
            PathVector = new Vector2(Paths[SelectedPath].transform.position.x, Paths[SelectedPath].transform.position.y);
        Buyer = GetComponent<buyer>();
    }
    public void SetPaths()
    {
        // Child order defines the array, so the children must be ordered by PathId for
        // Paths[PathId] lookups elsewhere to hit the right node.
        Transform pathsParTransform = GameObject.FindGameObjectWithTag("BuyerPathsParent").transform;
        Paths = new WalkPath[pathsParTransform.childCount];
        for (int i = 0; i < Paths.Length; i++)
        {
            Paths[i] = pathsParTransform.GetChild(i).GetComponent<WalkPath>();
        }
    }
    public void SetPathVector(Vector2 vector)
    {
        PathVector = vector;
    }

    private void FixedUpdate()
    {
        // While inProcess (during a rack pickup or while standing at the conveyor) the buyer
        // neither moves nor re-targets.
        if (inProcess)
            return;
        //вычисляем вектор к пути
        //узнаем в какую сторону повернуть спрайт
        if (PathVector.x - transform.position.x < 0)
            spriteRenderer.flipX = true;
        else
            spriteRenderer.flipX = false;

        SetAnimatorSetting(PathVector.y - transform.position.y, PathVector.x - transform.position.x, 1);
        // Moves at most speed units per physics step; MoveTowards lands exactly on the target once
        // it is within range, which is what lets the exact equality arrival test below succeed.
        transform.position = Vector2.MoveTowards(transform.position, PathVector, speed);

        //если дошли до пути, меняем путь
        if (transform.position.x == PathVector.x && transform.position.y == PathVector.y)
        {

            // On arrival, routing goes to the cashbox first, then the exit, otherwise to a random
            // neighbour; each branch may replace SelectedPath and PathVector.
            if (goToCashbox)
                SetPathToCashbox();
            else if (goToExit)
            {
                SetPathToExit();
                isWalk = true;
            }
            else
            {
                ChangePath();
                isWalk = true;
            }
            // On arriving at a rack point, the coroutine freezes the buyer, and afterwards the
            // walk resumes toward whichever node the branch above has just chosen.
            if (GoingToRack)
            {
                StartCoroutine(WaitToTakeProduct());
                isWalk = true;
            }
            //если путь сконектед к полке то пытаемся взять товар
            if (Paths[SelectedPath].SyncRack != null)
            {
                // The rack check uses the node SelectedPath points to after the branch above;
                // returning while GoingToRack keeps a pickup in progress from being redirected to
                // another rack.
                if (GoingToRack)
                    return;
                TakeProduct(Paths[SelectedPath].SyncRack);
                isWalk = true;
            }
        }
    }

    /// <summary>
    /// Picks a random allowed neighbour; with no candidate the target stays the same, so the buyer
    /// stands on this node and retries on every step.
    /// </summary>
    private void ChangePath()
    {
        List<WalkPath> selectedPaths = SelectAggreePaths(Paths[SelectedPath].NeighboorsPaths);

        if (selectedPaths.Count == 0)
            return;

        int nextWay = Random.Range(0, selectedPaths.Count);

        LastSelectedPath = SelectedPath;
        SelectedPath = selectedPaths[nextWay].PathId;
        
            

        PathVector = new Vector2(Paths[SelectedPath].transform.position.x, Paths[SelectedPath].transform.position.y);

    }
    /// <summary>
    /// Allowed neighbours are not the node just left, not blocked and not dead ends (fewer than two
    /// neighbours). If every neighbour is blocked or is the previous node, the previous node is
    /// added once per blocked neighbour so the buyer turns back. For example, neighbours {previous,
    /// blocked A, blocked B} count 3, which equals the length, so the list holds the previous node
    /// twice.
    /// </summary>
    private List<WalkPath> SelectAggreePaths(WalkPath[] neighboorsPaths)
    {
        List<WalkPath> selectedPaths = new List<WalkPath>();
        for (int i = 0; i < neighboorsPaths.Length; i++)
        {
            if (neighboorsPaths[i].PathId != LastSelectedPath && neighboorsPaths[i].NeighboorsPaths.Length > 1 && !neighboorsPaths[i].IsBlocked)
            {
                selectedPaths.Add(neighboorsPaths[i]);
            }
            else if (neighboorsPaths[i].IsBlocked && Paths[SelectedPath].NeighboorsPaths.Length == GetBlockedPaths(SelectedPath))
            {
                selectedPaths.Add(Paths[LastSelectedPath]);
            }
        }
        return selectedPaths;
    }
    /// <summary>
    /// Counts the neighbours of the given node that wandering cannot use, meaning those that are
    /// blocked or are the previous node.
    /// </summary>
    private int GetBlockedPaths(int PathID)
    {
        int blockedPaths = 0;
        for (int i = 0; i < Paths[PathID].NeighboorsPaths.Length; i++)
        {
            if (Paths[PathID].NeighboorsPaths[i].IsBlocked)
                blockedPaths++;
            else if (Paths[PathID].NeighboorsPaths[i].PathId == LastSelectedPath)
                blockedPaths++;
        }
        return blockedPaths;
    }
    /// <summary>
    /// A CountToCashbox of 0 on the current node means the buyer is already at the cashbox, so it
    /// stops and joins the queue.
    /// </summary>
    private void SetPathToCashbox()
    {

        if (Paths[SelectedPath].CountToCashbox == 0)
        {
            PlaceProductInConveer();
            isWalk = false;
            return;
        }

        //Ищем наименьшее расстояние до кассы
        int MinPath = 99;
        // The neighbour with the smallest CountToCashbox below 99 wins, and the first one wins on
        // ties; if none is below 99, node 0 is used.
        int newSelectedPath = 0;

        for (int j = 0; j < Paths[SelectedPath].NeighboorsPaths.Length; j++)
        {
            for (int i = 0; i < Paths[SelectedPath].NeighboorsPaths.Length; i++)
            {
                if (Paths[SelectedPath].NeighboorsPaths[i].CountToCashbox < MinPath)
                {
                    MinPath = Paths[SelectedPath].NeighboorsPaths[i].CountToCashbox;
                    newSelectedPath = Paths[SelectedPath].NeighboorsPaths[i].PathId;
                }
            }
        }


        SelectedPath = newSelectedPath;

        // Reaching the cashbox node hands over to the buyer component, and ChangePositionOnCashBox
        // then sets PathVector to the queue slot; the early return keeps that target from being
        // overwritten.
        if (Paths[SelectedPath].CountToCashbox == 0)
        {
            GetComponent<buyer>().StayOnCashbox();
            ChangePositionOnCashBox();

            return;
        }

        PathVector = new Vector2(Paths[SelectedPath].transform.position.x, Paths[SelectedPath].transform.position.y);

        
    }
    /// <summary>
    /// Uses the same nearest-neighbour descent as the cashbox route, over CountToExit, with the
    /// same 99 limit and node 0 fallback.
    /// </summary>
    private void SetPathToExit()
    {
        //Если мы в точке выхода уничтожаем покупателя
        if (Paths[SelectedPath].CountToExit == 0)
        {
            Destroy(gameObject);
            return;
        }
        //Ищем наименьшее расстояние до выхода
        int MinPath = 99;
        int newSelectedPath = 0;

        for (int j = 0; j < Paths[SelectedPath].NeighboorsPaths.Length; j++)
        {
            for (int i = 0; i < Paths[SelectedPath].NeighboorsPaths.Length; i++)
            {
                if (Paths[SelectedPath].NeighboorsPaths[i].CountToExit < MinPath)
                {
                    MinPath = Paths[SelectedPath].NeighboorsPaths[i].CountToExit;
                    newSelectedPath = Paths[SelectedPath].NeighboorsPaths[i].PathId;
                }
            }
        }

        SelectedPath = newSelectedPath;
        PathVector = new Vector2(Paths[SelectedPath].transform.position.x, Paths[SelectedPath].transform.position.y);

    }

    /// <summary>
    /// Only racks that still hold products and that the buyer's CheckRackType accepts are visited,
    /// and the target becomes the rack's RackPath point rather than the node.
    /// </summary>
    private void TakeProduct(Rack rack)
    {
        if (rack.RackProducts.ProductsInRack <= 0 || !Buyer.CheckRackType(rack))
            return;

        selectedRack = rack;
        SetPathVector(rack.RackPath.position);
        GoingToRack = true;
    }
    /// <summary>
    /// Faces the sprite downward with zero magnitude and freezes movement until
    /// ChangePositionOnCashBox or GoingToExit clears inProcess.
    /// </summary>
    public virtual void PlaceProductInConveer()
    {
        SetAnimatorSetting(-1, 0, 0);
        inProcess = true;

        if (!InQueue)
            InQueue = true;


    }
    /// <summary>
    /// Queue slots 0 to 4 line up to the right in steps of 2.5, and from 5 a second row starts 2.5
    /// higher. For example, ID 2 gives x +5, ID 5 gives (5-5+4)*2.5 = x +10, and ID 6 gives x +7.5.
    /// </summary>
    public void ChangePositionOnCashBox()
    {
        if (GetComponent<buyer>().queueInConveerID < 5)
            PathVector = new Vector2(Paths[SelectedPath].transform.position.x + GetComponent<buyer>().queueInConveerID * 2.5f, Paths[SelectedPath].transform.position.y);
        else
            PathVector = new Vector2(Paths[SelectedPath].transform.position.x + (5 - GetComponent<buyer>().queueInConveerID + 4) * 2.5f, Paths[SelectedPath].transform.position.y + 2.5f);
        inProcess = false;
    }
    /// <summary>
    /// Only sets the flag; the route changes at the next arrival in FixedUpdate.
    /// </summary>
    public virtual void GoingToCashbox()
    {
        goToCashbox = true;

    }
    /// <summary>
    /// Clearing inProcess releases a buyer frozen at the conveyor, and clearing goToCashbox matters
    /// because FixedUpdate checks the cashbox flag before the exit flag.
    /// </summary>
    public virtual void GoingToExit()
    {
        inProcess = false;
        goToExit = true;
        goToCashbox = false;
    }
    public void SetConveer(Conveer NewConveer)
    {
        conveer = NewConveer;
    }

    /// <summary>
    /// Faces the rack, stands still for two seconds, then takes a product. Once BuyedAllProducts is
    /// true, an empty cart sends the buyer to the exit and a filled one to the cashbox.
    /// </summary>
    IEnumerator WaitToTakeProduct()
    {
        SetAnimatorSetting(selectedRack.transform.position.y - this.transform.position.y, selectedRack.transform.position.x - this.transform.position.x, 0);
        inProcess = true;

        //Animation
        yield return new WaitForSeconds(2);


        // Passed by ref, so the buyer component may replace selectedRack.
        Buyer.TakeProductFromRack(ref selectedRack);
        if (Buyer.BuyedAllProducts())
        {
            if (Buyer.GetBuyerCart().Products.Count == 0)
            {
                GoingToExit();
            }
            else
                GoingToCashbox();
        }

        GoingToRack = false;
        inProcess = false;
    }
    /// <summary>
    /// Writes the Animator's direction components and magnitude; in this class the magnitude is 1
    /// while moving and 0 when stopped.
    /// </summary>
    private void SetAnimatorSetting(float vertical, float horizontal, float magnitude)
    {
        animator.SetFloat("Vertical", vertical);
        animator.SetFloat("Horizontal", horizontal);
        animator.SetFloat("Magnitude", magnitude);
    }

    public void SetParentSpawn(BuyerSpawner spawner)
    {
        buyerspawn = spawner;
    }
    public int GetSelectedPath()
    {
        return SelectedPath;
    }
    /// <summary>
    /// Restores only the node index; Start derives the target position from it if PathVector is
    /// still zero.
    /// </summary>
    public void SetSavedSettings(int selectedPath)
    {
        SelectedPath = selectedPath;
    }
    public Conveer GetConveer() { return conveer; }

    /// <summary>
    /// Whatever caused the destruction, including reaching the exit, the spawner that created this
    /// buyer is told to drop it.
    /// </summary>
    private void OnDestroy()
    {
        if (buyerspawn != null)
            buyerspawn.DeleteBuyer(gameObject);
    }
}
