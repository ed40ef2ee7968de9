/*
 * Wraps the Animator and AudioSource on the same object, both cached in Awake. The overloads set a
 * named bool, the Horizontal and Vertical floats from a direction's x and y, and Magnitude from
 * its length. PlayAnimation sets a bool and plays a clip; EndAnimation clears that bool and stops
 * the sound.
 */
using UnityEngine;

public class PlayerAnimation : MonoBehaviour
{
    private Animator animator;
    private AudioSource audioSource;

    private void Awake()
    {
        animator = GetComponent<Animator>();
        audioSource = GetComponent<AudioSource>();
    }

    public void SetAnimationProperties(string name, bool value)
    {
        animator.SetBool(name, value);
    }

    public void SetAnimationProperties(Vector3 direction, string name, bool value)
    {
        animator.SetFloat("Horizontal", direction.x);
        animator.SetFloat("Vertical", direction.y);
        animator.SetBool(name, value);
    }

    public void SetAnimationProperties(Vector3 direction)
    {
        animator.SetFloat("Horizontal", direction.x);
        animator.SetFloat("Vertical", direction.y);
        // For direction (3, 4, 0), Horizontal is 3, Vertical is 4 and Magnitude is 5.
        animator.SetFloat("Magnitude", direction.magnitude);
    }

    public void PlayAnimation(string name, AudioClip clip)
    {
        animator.SetBool(name, true);
        audioSource.clip = clip;
        audioSource.Play();
    }

    public void EndAnimation(string name)
    {
        animator.SetBool(name, false);
        audioSource.Stop();
    }
}
