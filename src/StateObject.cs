/*
 * Base component for scene objects with savable state. It supplies the id, save and spawn flags
 * and prefab name that ObjectsData records, plus a guarded LoadState that subclasses extend
 * through OnLoadState and GetState.
 */
using System;
using System.Linq;
using UnityEngine;

public class StateObject : MonoBehaviour, ISaveStateObject
{
    public int ID;
    public bool SaveState = true;
    public bool initOnPlay;

    public int id => ID;
    public bool save => SaveState;
    public bool InitializateOnPlay => initOnPlay;

    protected virtual void Start()
    {
        CheckIDIdentity();
    }

    /// <summary>
    /// Objects left with save turned on must override this, since ObjectsData calls it for each of
    /// them.
    /// </summary>
    public virtual string GetState()
    {
        throw new NotImplementedException();
    }
    /// <summary>
    /// Метод загрузки состояния объекта
    /// </summary>
    public void LoadState(int ID = -1)
    {
        if (Singleton<Save>.Instance.GetGameData() == null) return;
        if (Singleton<Save>.Instance.GetGameData().objectsData == null) return;
        // With the default -1 the object's own id is looked up, but OnLoadState still receives the
        // argument as passed.
        if (!Singleton<Save>.Instance.GetGameData().objectsData.GetStateByID.ContainsKey(ID == -1 ? id : ID)) return;

        try
        {
            OnLoadState(ID);
        }
        catch (Exception ex)
        {
            Debug.LogError($"Ошибка при загрузке состояния объекта {name}: {ex}");
        }
    }

    /// <summary>
    /// Вспомогательный метод: вызывается после стандартной загрузки
    /// </summary>
    public virtual void OnLoadState(int ID) { }

    private void OnValidate()
    {
        CheckIDIdentity();
    }

    /// <summary>
    /// Метод для поиска в сцене и исправления ID если они повторяются
    /// </summary>
    public void CheckIDIdentity()
    {
        // Scans all ISaveStateObjects, inactive ones included. On a clash, ID is raised by one and
        // the check reruns, so ids 3 and 3 make this one 4, then 5 if 4 is taken.
        var allIds = FindObjectsOfType<MonoBehaviour>(true)
            .OfType<ISaveStateObject>()
            .ToArray();

        foreach (var stateObj in allIds)
        {
            if (stateObj.id == this.id)
            {
                if (!this.Equals(stateObj))
                {
                    ID++;
                    OnValidate();
                }
            }
        }
    }

    public virtual void Init()
    {

    }

    /// <summary>
    /// Метод для получения имени объекта
    /// </summary>
    public string GetPrefabName()
    {
        // Strips "(Clone)" so spawned copies save under their prefab's name.
        return gameObject.name.Replace("(Clone)", "");
    }
}
