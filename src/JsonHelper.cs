using System;
using UnityEngine;

public static class JsonHelper
{
    /// <summary>
    /// Reads a top-level JSON array: JsonUtility only reads objects, so the array is wrapped in one.
    /// </summary>
    public static T[] GetJsonArray<T>(string json)
    {
        Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>("{\"array\":" + json + "}");
        return wrapper.array;
    }

    [Serializable]
    private class Wrapper<T>
    {
        public T[] array;
    }
}
