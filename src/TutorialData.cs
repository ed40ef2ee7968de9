/*
 * Saves whether the tutorial is running, its current step and a finished flag for each tutorial
 * object, with index i matching TutorialObjects[i].
 */
using System;

[Serializable]
public class TutorialData
{
    public bool isTutorialActive;
    public bool[] TutorialStepFinish;
    public int TutorialStep;

    public TutorialData(TutorialManager tutorialManager)
    {
        isTutorialActive = tutorialManager.IsTutorialActive;
        TutorialStepFinish = new bool[tutorialManager.TutorialObjects.Length];
        TutorialStep = tutorialManager.TutorialStep;
        for (int i = 0; i < TutorialStepFinish.Length; i++)
        {
            TutorialStepFinish[i] = tutorialManager.TutorialObjects[i].IsFinish;
        }
    }
}
