/*
 * Eases the camera toward a focus transform on each physics step while keeping its own z. Focus
 * can be switched by reference, by tag, or back to the player after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraTransform : MonoBehaviour
{
    [SerializeField]
    private Transform PlayerTransform;
    [SerializeField]
    private Transform FocusTransform;
    [SerializeField]
    private float LerpTime = 1f;

    void FixedUpdate()
    {

        // LerpTime is the fraction of the remaining gap covered per step: 1 snaps straight to the
        // focus, and 0.1 covers 10% each step.
        transform.position = Vector3.Lerp(transform.position, new Vector3(FocusTransform.position.x, FocusTransform.position.y, transform.position.z), LerpTime);
    }

    public void SetFocusObject(Transform transform)
    {
        FocusTransform = transform;
    }
    public void SetFocusObject(string objectTag)
    {
        FocusTransform = GameObject.FindGameObjectWithTag(objectTag).transform;
    }
    public void SetFocusObjectTimer(int Time)
    {
        StartCoroutine(SetTimerFocus(Time));
    }

    /// <summary>
    /// After waiting the given seconds, focus returns to PlayerTransform even if it was changed in
    /// the meantime.
    /// </summary>
    IEnumerator SetTimerFocus(int time)
    {
        yield return new WaitForSeconds(time);
        SetFocusObject(PlayerTransform);
    }
}
