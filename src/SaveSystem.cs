using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public static class SaveSystem
{
    public static void SaveData(GameData gameData)
    {
        BinaryFormatter binaryFormatter = new BinaryFormatter();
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
            FileStream stream = new FileStream(path, FileMode.Open);

            GameData json = binaryFormatter.Deserialize(stream) as GameData;
            stream.Close();

            return json;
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
}
