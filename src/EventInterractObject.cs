/*
 * An interactable that adds an inspector-set UnityEvent for subclasses to raise.
 */
using UnityEngine;
using UnityEngine.Events;

public class EventInterractObject : InterractObject
{
    [SerializeField] protected UnityEvent OnInterractEvent;
}
