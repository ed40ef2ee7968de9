/*
 * An asset holding one localized notification text, which NatificationSystem displays.
 */
using UnityEngine;
using UnityEngine.Localization;

[CreateAssetMenu(fileName = "Natification", menuName = "Market/Natification")]
public class Natification : ScriptableObject
{
    [SerializeField] private LocalizedString natificationText;

    public LocalizedString NatificationText => natificationText;
}
