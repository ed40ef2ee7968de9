/*
 * Fires its event once, the first time a collider tagged Player enters this object's 2D trigger.
 */
using UnityEngine;
using UnityEngine.Events;

public class TutorialTrigger : MonoBehaviour
{
    [SerializeField] UnityEvent onTriggerEvent;
    bool isFinish;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Player" && !isFinish)
        {
            isFinish = true;
            onTriggerEvent.Invoke();
        }
    }
}
