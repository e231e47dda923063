/*
 * Stores loosely typed values in a form JsonUtility can serialize. Each SerializableValue keeps a
 * type-name tag and the value as text, and GetValue uses that tag to parse the text back.
 */
using UnityEngine;
using System;

[Serializable]
public class Entry
{
    public int id;
    /// <summary>
    /// Starts out null, so a new Entry has no list until one is assigned.
    /// </summary>
    public System.Collections.Generic.List<SerializableValue> values = null;
}

[Serializable]
public class SerializableValue
{
    /// <summary>
    /// Holds "Int32", "Single", "Boolean", "String", "Vector3", "Vector2" or "null", and the
    /// strings are the same constants that GetValue switches on.
    /// </summary>
    public string type;   // 保存类型名
    public string data;   // JSON化后的数据

    public SerializableValue(object obj)
    {
        if (obj == null)
        {
            // The "null" tag marks a null input, so GetValue can tell it apart from an empty
            // string.
            type = "null";
            data = null;
            return;
        }
        switch (obj)
        {
            case int intVal:
                type = nameof(Int32);
                // Example: 5 is stored as type "Int32" and data "5".
                data = intVal.ToString();
                break;
            case float floatVal:
                type = nameof(Single);
                data = floatVal.ToString();
                break;
            case bool boolVal:
                type = nameof(Boolean);
                data = boolVal.ToString();
                break;
            case string stringVal:
                type = nameof(String);
                data = stringVal;
                break;
            case Vector3 vecVal:
                type = nameof(Vector3);
                data = JsonUtility.ToJson(vecVal);
                break;
            case Vector2 vec2Val:
                type = nameof(Vector2);
                data = JsonUtility.ToJson(vec2Val);
                break;
            default:
                // An unsupported type leaves type and data unset, so GetValue later logs a load
                // error and returns null.
                Debug.LogError($"Unsupported save type: {obj.GetType()}");
                break;
        }
    }

    public object GetValue()
    {
        if (type == "null")
            return null;
        switch (type)
        {
            case nameof(Int32):
                return int.Parse(data);
            case nameof(Single):
                return float.Parse(data);
            case nameof(Boolean):
                return bool.Parse(data);
            case nameof(String):
                return data;
            case nameof(Vector3):
                // Vectors go through JsonUtility in both directions, as an object with x, y and z
                // fields.
                return JsonUtility.FromJson<Vector3>(data);
            case nameof(Vector2):
                return JsonUtility.FromJson<Vector2>(data);
            default:
                Debug.LogError("Unsupported load type: " + type);
                return null;
        }
    }
}
