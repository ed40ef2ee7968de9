/*
 * Saves and restores scene objects that implement ISaveStateObject. The constructor turns each
 * object marked for saving into an ObjectState and keys it by the object's id. That state holds
 * the prefab name, the 2D position, the object's own state string and a spawn flag. Loading later
 * walks that dictionary, spawns prefabs from Resources for states flagged to spawn and asks each
 * one to load its state by the saved id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public class ObjectsData
{
    /// <summary>
    /// This dictionary is serialized with the rest of the save; ids must be unique because Add
    /// throws on a duplicate key.
    /// </summary>
    public Dictionary<int, ObjectState> GetStateByID;   

    public ObjectState[] states;

    public ObjectsData(ISaveStateObject[] objects)
    {
        GetStateByID = new Dictionary<int, ObjectState>();
        //Массив для хранения состояний
        states = new ObjectState[objects.Length];
        // states is indexed like objects, so the slots of objects with save turned off stay null.
        for (int i = 0; i < objects.Length; i++)
        {
            if (objects[i].save)
            {
                GameObject currentObject = (objects[i] as MonoBehaviour)?.gameObject;

                ObjectState saveState = new ObjectState
                {
                    prefabName = objects[i].GetPrefabName(),
                    positionX = currentObject.transform.position.x,
                    positionY = currentObject.transform.position.y,
                    data = objects[i].GetState(),
                    IsInit = objects[i].InitializateOnPlay
                };
                GetStateByID.Add(objects[i].id, saveState);
                states[i] = saveState;
                Debug.Log(states[i] + " " + objects[i].id);
            }
        }
        Debug.Log(GetStateByID.Count);
    }

    public void Loading()
    {
        foreach (var kvp in GetStateByID)
        {
            int objectId = kvp.Key;
            ObjectState state = kvp.Value;

            // The lookup uses the name from GetPrefabName, which is the object's name without the
            // "(Clone)" suffix, under a Prefabs folder in Resources.
            GameObject prefab = Resources.Load<GameObject>("Prefabs/" + state.prefabName);
            Debug.Log("Prefabs/" + state.prefabName);
            if (prefab == null)
            {
                Debug.LogWarning($"Не найден префаб {state.prefabName}");
                continue;
            }
            Debug.Log(state.IsInit);
            if (state.IsInit)
            {
                GameObject newObj = Object.Instantiate(prefab, new Vector2(state.positionX, state.positionY), Quaternion.identity);
                // Восстанавливаем доп. данные через интерфейс
                var saveable = newObj.GetComponent<ISaveStateObject>();
                if (saveable != null)
                {
                    // Init runs before LoadState so the new object is set up before its saved data
                    // is applied.
                    saveable.Init();
                    saveable.LoadState(objectId);
                }
            }
        }
    }
}

[Serializable]
public class ObjectState
{
    public string prefabName;
    public float positionX;
    public float positionY;
    public string data;
    public bool IsInit;
}
