using UnityEngine;
using UnityEngine.Events;

public class Game_Initialization : MonoBehaviour
{
    public static Game_Initialization instance;

    [SerializeField] private UnityEvent onGameInitializate;

    private bool isGameStarted;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    public void GameInitializate()
    {
        if (isGameStarted)
        {
            return;
        }

        isGameStarted = true;
        onGameInitializate.Invoke();
    }
}
