/*
 * Runs a linear tutorial in which only the current step's object is shown, and the tutorial
 * advances when a caller reports a matching step number. Start begins a fresh run when the
 * tutorial is active at step zero; SetSave, reached through Load, restores the step and the finish
 * flags from saved data instead. GoNextStep fires the step's end event, marks the step finished
 * and moves on, ending the tutorial after the last step. Other public methods find scene objects
 * by tag and wire their events back into this flow.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class TutorialManager : MonoBehaviour, IDataLoad
{
    [SerializeField] UnityEvent StartEvent;
    [SerializeField] UnityEvent TutorialFinishEvent;
    [SerializeField] TutorialStepSettings[] tutorialObjects;
    [SerializeField] int tutorialStep;
    [SerializeField] bool isTutorialActive;
    [SerializeField] TutorialBuyerEvents buyerEvents;
    [SerializeField] UnityEvent onDirtWashEvent;
    TutorialBuyer buyer;
    /// <summary>
    /// Until Start or SetSave sets this, GoNextStep ignores every report.
    /// </summary>
    bool IsTutorialStarted;
    bool IsTutorialFinished;
    public TutorialStepSettings[] TutorialObjects { get => tutorialObjects; }
    public int TutorialStep { get => tutorialStep;}
    public bool IsTutorialActive { get => isTutorialActive; }

    void Start()
    {
        if(isTutorialActive && tutorialStep == 0 && !IsTutorialStarted)
        {
            StartEvent.Invoke();
            IsTutorialStarted = true;
            isTutorialActive = true;
            ChangeTutorialObjects();
        }
    }
    public void FinishTutorial()
    {
        if(!IsTutorialFinished)
        {
            TutorialFinishEvent.Invoke();
            IsTutorialFinished = true;
            isTutorialActive = false;
        }
    }
    public void GoNextStep(int TutorualObjectStep)
    {
        // Reports with another step number are dropped, so at step 2 a call to GoNextStep(1) does
        // nothing.
        if(tutorialStep == TutorualObjectStep && isTutorialActive && !tutorialObjects[tutorialStep].IsFinish && IsTutorialStarted)
        {
            tutorialObjects[tutorialStep].onStepEnded.Invoke();
            tutorialObjects[tutorialStep].IsFinish = true;
            tutorialStep++;
            // After the last step, tutorialStep equals the array length, so ChangeTutorialObjects
            // deactivates every object.
            if (tutorialStep == tutorialObjects.Length)
            {
                FinishTutorial();
            }
                
            ChangeTutorialObjects();
        } 
    }
    void ChangeTutorialObjects()
    {
        // Activates only the object at tutorialStep and hides all the others.
        for(int i = 0;i<tutorialObjects.Length;i++)
        {
            if(i != tutorialStep)
            {
                tutorialObjects[i].TutorialObject.SetActive(false);
            }
            else
            {
                tutorialObjects[i].TutorialObject.SetActive(true);
            }
        }
    }
    public void SetBuyerSettigns()
    {
        if(GameObject.FindGameObjectWithTag("TutorialBuyer") != null)
        {
            buyer = GameObject.FindGameObjectWithTag("TutorialBuyer").GetComponent<TutorialBuyer>();
            buyer.SetLeaveEvent(buyerEvents.LeaveEvent);
            buyer.SetPlaceProductEvent(buyerEvents.PlaceEvent);
            buyer.SetWalkToCashboxEvent(buyerEvents.WalkToCashboxEvent);
        }
    }
    public void SetEventToDirt()
    {
        if (GameObject.FindGameObjectWithTag("Dirt") != null)
        {
            GameObject.FindGameObjectWithTag("Dirt").GetComponent<Dirt>().SetWashEvent(onDirtWashEvent);
        }
    }
    public void AddEventToBoxCell(int TutorialStep)
    {
        if (GameObject.FindGameObjectWithTag("BoxCell") == null) return;
        EventTrigger boxTrigger = GameObject.FindGameObjectWithTag("BoxCell").transform.GetChild(3).GetComponent<EventTrigger>();
        EventTrigger.Entry newEvent = new EventTrigger.Entry();
        newEvent.eventID = EventTriggerType.PointerClick;
        // The lambda captures the given step number, so a click advances only while the tutorial
        // is still on that step.
        newEvent.callback.AddListener((data) => { GoNextStep(TutorialStep); });
        boxTrigger.triggers.Add(newEvent);
    }
    public void SetSave(TutorialData data)
    {
        // Saved data with the tutorial inactive ends it at once, firing the finish event without
        // restoring any steps.
        if(!data.isTutorialActive)
        {
            FinishTutorial();
            return;
        }
        
        StartEvent.Invoke();
        IsTutorialStarted = true;
        tutorialStep = data.TutorialStep;
        isTutorialActive = data.isTutorialActive;
        if (isTutorialActive)
        {
            // Replays load events for finished steps and the current one. A current step flagged
            // OnLoadStepBack rewinds, and one flagged OnLoadStepNext advances through GoNextStep,
            // which moves tutorialStep forward during the loop.
            for (int i = 0; i < data.TutorialStepFinish.Length; i++)
            {
                tutorialObjects[i].IsFinish = data.TutorialStepFinish[i];
                if (data.TutorialStepFinish[i] || tutorialStep == i)
                {
                    tutorialObjects[i].onLoadEvent.Invoke();
                }
                if (tutorialObjects[i].OnLoadStepBack == true && tutorialStep == i)
                {
                    TutorialStepBack();
                }
                else if(tutorialObjects[i].OnLoadStepNext == true && tutorialStep == i)
                    GoNextStep(tutorialStep);
            }
        }
        ChangeTutorialObjects();
    }
    /// <summary>
    /// Steps back one, clears that step's finish flag, and keeps stepping back while the step it
    /// lands on is also flagged OnLoadStepBack.
    /// </summary>
    public void TutorialStepBack()
    {
        tutorialStep--;
        tutorialObjects[tutorialStep].IsFinish = false;
        ChangeTutorialObjects();
        if(tutorialObjects[tutorialStep].OnLoadStepBack)
        {
            TutorialStepBack();
        }
    }
    /// <summary>
    /// Steps back once, and only if id equals the current step.
    /// </summary>
    public void TutorialStepBack(int id)
    {
        if (id == tutorialStep)
        {
            tutorialStep--;
            tutorialObjects[tutorialStep].IsFinish = false;
            ChangeTutorialObjects();
        }
    }


    public void Load(GameData gameData)
    {
        SetSave(gameData.tutorialData);
    }

    public int GetInitPlace()
    {
        return 500;
    }
}
/// <summary>
/// Per step: the object shown while the step is current, its end and load events, the load-time
/// flags and the finished flag.
/// </summary>
[System.Serializable]
public class TutorialStepSettings
{
    public GameObject TutorialObject;
    public UnityEvent onStepEnded;
    public UnityEvent onLoadEvent;
    public bool OnLoadStepBack;
    public bool OnLoadStepNext;
    public bool IsFinish;
}
[System.Serializable]
public class TutorialBuyerEvents
{
    public UnityEvent PlaceEvent;
    public UnityEvent LeaveEvent;
    public UnityEvent WalkToCashboxEvent;
}
