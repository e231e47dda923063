using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Keeps every ISaveable on an object with a SaveableTransform, writes their state to a JSON file
/// and restores it when the scene starts. It starts after the other scripts, so their Start does not
/// overwrite the restored state.
/// </summary>
[DefaultExecutionOrder(100)]
public class SavingSystem : MonoBehaviour
{
    public static SavingSystem Instance;

    private List<(int id, ISaveable saveable)> saveables = new List<(int id, ISaveable saveable)>();

    private string SavePath => Path.Combine(Application.persistentDataPath, "save.json");

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        foreach (MonoBehaviour behaviour in FindObjectsByType<MonoBehaviour>(FindObjectsSortMode.None))
        {
            if (behaviour is ISaveable saveable && behaviour.TryGetComponent(out SaveableTransform saveableTransform))
            {
                saveables.Add((saveableTransform.GetID(), saveable));
            }
        }

        if (!File.Exists(SavePath))
        {
            return;
        }

        SaveData data = JsonUtility.FromJson<SaveData>(File.ReadAllText(SavePath));
        foreach ((int id, ISaveable saveable) in saveables)
        {
            Entry entry = data.entries.Find(e => e.id == id);
            if (entry != null)
            {
                saveable.RestoreState(entry.values.ConvertAll(v => v.GetValue()));
            }
        }
    }

    /// <summary>
    /// Saveables destroyed since the start are written too: their last state, such as a defeated
    /// enemy's zero health, is what keeps them gone after loading.
    /// </summary>
    public void Save()
    {
        SaveData data = new SaveData();
        foreach ((int id, ISaveable saveable) in saveables)
        {
            data.entries.Add(new Entry { id = id, values = saveable.CaptureState().ConvertAll(v => new SerializableValue(v)) });
        }
        File.WriteAllText(SavePath, JsonUtility.ToJson(data));
    }

    public Transform FindWithID(int id)
    {
        foreach (SaveableTransform saveableTransform in FindObjectsByType<SaveableTransform>(FindObjectsSortMode.None))
        {
            if (saveableTransform.GetID() == id)
            {
                return saveableTransform.transform;
            }
        }
        return null;
    }

    [Serializable]
    private class SaveData
    {
        public List<Entry> entries = new List<Entry>();
    }
}
