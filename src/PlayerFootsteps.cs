/*
 * Holds an inspector-assigned AudioSource reference for the player and defines no methods.
 */
using UnityEngine;

public class PlayerFootsteps : MonoBehaviour
{
    [SerializeField] private AudioSource AU;
}
