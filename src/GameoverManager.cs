/*
 * The first instance to wake is kept as the static instance. Gameover sets the flag, shows the
 * panel and deletes the save data. GetGameoverState reports that flag.
 */
using UnityEngine;

public class GameoverManager : MonoBehaviour
{
    public static GameoverManager instance;

    [SerializeField] private GameObject gameoverPanel;

    private bool isGameover;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    public void Gameover()
    {
        isGameover = true;
        gameoverPanel.SetActive(true);
        SaveSystem.DeleteData();
    }

    public bool GetGameoverState()
    {
        return isGameover;
    }
}
