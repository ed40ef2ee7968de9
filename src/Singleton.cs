/*
 * Keeps the first instance of T that wakes and destroys the GameObject of any later one.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
    private static T instance;
    public static T Instance
    {
        get
        {
            return instance;
        }
    }
    /// <summary>
    /// Subclasses that override Awake must call this base version to register.
    /// </summary>
    protected virtual void Awake()
    {
        if (instance != null && gameObject != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = (T)this;
    }
}
