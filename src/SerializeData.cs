/*
 * Writes a save's data as indented JSON to the path, replacing any existing file.
 */
using System.IO;
using UnityEngine;

public class SerializeData
{
    public void DoSerializeData(DataToSave dataToSave, string path)
    {
        File.WriteAllText(path, JsonUtility.ToJson(dataToSave.Data, true));
    }
}
