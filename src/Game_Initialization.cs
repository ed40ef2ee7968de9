/*
 * The first instance to wake becomes the static instance. GameInitializate raises the event set in
 * the inspector.
 */
using UnityEngine;
using UnityEngine.Events;

public class Game_Initialization : MonoBehaviour
{
    public static Game_Initialization instance;

    [SerializeField] private UnityEvent onGameInitializate;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    public void GameInitializate()
    {
        onGameInitializate.Invoke();
    }
}
