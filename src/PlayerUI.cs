/*
 * Exposes show, hide and update calls for the player's walk indicator, energy slider panel and
 * energy-spend particle effect. Each call only toggles or sets the scene object it references.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerUI : MonoBehaviour
{
    #region Walk

    [Header("Walk")] [SerializeField] private GameObject walkUI;

    #endregion

    [SerializeField]
    private Slider energySlider;


    [SerializeField] private GameObject EnergyUI;

    [SerializeField] private ParticleSystem energySpendParticle;

    public void UpdateEnergySliderValue(float value)
    {
        // The slider clamps the assigned value to its own minimum and maximum.
        energySlider.value = value;
    }

    public void ShowEnergySlider()
    {
        EnergyUI.SetActive(true);
    }

    public void UnShowEnergySlider()
    {
        EnergyUI.SetActive(false);
    }


    public void ActivateEnergySpendParticle()
    {
        // The isPlaying check stops repeated calls from restarting a particle effect that is
        // already running.
        if (!energySpendParticle.isPlaying)
        {
            energySpendParticle.Play();
        }
    }

    public void DisableEnergySpendParticle()
    {
        // The matching check here means Stop is only issued when the effect is actually running.
        if (energySpendParticle.isPlaying)
        {
            energySpendParticle.Stop();
        }
    }


    public void ShowWalkUI()
    {
        walkUI.SetActive(true);
    }

    public void UnShowWalkUI()
    {
        walkUI.SetActive(false);
    }
}
