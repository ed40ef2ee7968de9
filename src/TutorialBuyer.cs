/*
 * A buyer that raises three one-shot tutorial events as it places products on the conveyor, heads
 * to the cashbox and leaves. Each override runs the base behaviour first. It then invokes its
 * event only while that event's IsFinish flag is false, and sets the flag, so later calls add
 * nothing.
 */
using UnityEngine;
using UnityEngine.Events;

public class TutorialBuyer : BuyerWalk
{
    public TutorialBuyerEvent onPlaceProduct;
    public TutorialBuyerEvent onLeaveCashbox;
    public TutorialBuyerEvent onWalkToCashbox;
    public override void PlaceProductInConveer()
    {
        base.PlaceProductInConveer();
        if (!onPlaceProduct.IsFinish)
        {
            onPlaceProduct.Event.Invoke();
            onPlaceProduct.IsFinish = true;
        }
    }
    public override void GoingToExit()
    {
        base.GoingToExit();
        if(!onLeaveCashbox.IsFinish)
        {
            onLeaveCashbox.Event.Invoke();
            onLeaveCashbox.IsFinish = true;
        }
    }
    public override void GoingToCashbox()
    {
        base.GoingToCashbox();
        if (! onWalkToCashbox.IsFinish)
        {
            onWalkToCashbox.Event.Invoke();
            onWalkToCashbox.IsFinish = true;
        }
    }
    /// <summary>
    /// Replaces only the event and keeps the IsFinish flag, so an event that has already fired
    /// stays silent.
    /// </summary>
    public void SetPlaceProductEvent(UnityEvent Event)
    {
        onPlaceProduct.Event = Event;
    }
    public void SetLeaveEvent(UnityEvent Event)
    {
        onLeaveCashbox.Event = Event;
    }
    public void SetWalkToCashboxEvent(UnityEvent Event)
    {
        onWalkToCashbox.Event = Event;
    }
}
[System.Serializable]
public class TutorialBuyerEvent
{
    public UnityEvent Event;
    public bool IsFinish;
}
