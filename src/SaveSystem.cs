/*
 * Writes and reads the single save file SaveData.dat in Unity's persistent data folder using
 * BinaryFormatter. Saving always recreates the file. Loading returns null when the file is missing
 * or cannot be deserialized, and a binder limits the types the file may name to those allowed by
 * IsSaveDataType.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public static class SaveSystem
{
    public static void SaveData(GameData gameData)
    {
        BinaryFormatter binaryFormatter = new BinaryFormatter();
        // FileMode.Create truncates an existing save, so each save replaces the whole file.
        FileStream stream = new FileStream(Application.persistentDataPath + "/SaveData.dat", FileMode.Create);

        binaryFormatter.Serialize(stream, gameData);
        stream.Close();

    }

    public static GameData LoadData()
    {
        string path = Application.persistentDataPath + "/SaveData.dat";
        if (File.Exists(path))
        {
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            binaryFormatter.Binder = new SaveDataBinder();
            using (FileStream stream = new FileStream(path, FileMode.Open))
            {
                try
                {
                    // A stream whose root is not a GameData gives null through the as cast.
                    GameData gameData = binaryFormatter.Deserialize(stream) as GameData;
                    stream.Close();

                    return gameData;
                }
                catch (SerializationException exception)
                {
                    Debug.LogError("Could not read the save file " + path + ": " + exception.Message);
                    return null;
                }
            }
        }
        else
        {
            Debug.LogError("Not Found a save file in" + path);
            return null;
        }
    }

    public static void DeleteData()
    {
        File.Delete(Application.persistentDataPath + "/SaveData.dat");
    }

    // Lets the save file name only the game's own data types, the primitives and the dictionary that they hold.
    private sealed class SaveDataBinder : SerializationBinder
    {
        /// <summary>
        /// Resolves the name the stream gives and rejects it when it cannot be found or is not
        /// allowed.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type == null || !IsSaveDataType(type))
            {
                throw new SerializationException("The save file names a type that is not save data: " + typeName);
            }
            return type;
        }

        private static bool IsSaveDataType(Type type)
        {
            // Arrays are judged by their element type; for example, RackData[] passes because
            // RackData is in the game's assembly.
            if (type.IsArray)
            {
                return IsSaveDataType(type.GetElementType());
            }
            if (type.IsGenericType)
            {
                Type definition = type.GetGenericTypeDefinition();
                // Generic types pass only if their definition is one of these three and every type
                // argument passes too; Dictionary<int, ObjectState> passes because int is
                // primitive and ObjectState is game data.
                return (definition == typeof(Dictionary<,>) || definition == typeof(KeyValuePair<,>)
                    || definition.FullName == "System.Collections.Generic.GenericEqualityComparer`1")
                    && Array.TrueForAll(type.GetGenericArguments(), IsSaveDataType);
            }
            // Enums declared in the game's assembly also pass through the assembly check.
            return type.IsPrimitive || type == typeof(string) || type.Assembly == typeof(GameData).Assembly;
        }
    }
}
