using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A stage's pool as a component; Pop returns null once max are in use.
/// </summary>
public class ObjectPoolerComponent<T> : MonoBehaviour where T : Component
{
    // Made in Init, not in the field, so a copy of this component never shares its prefab's pool.
    private ObjectPooler<T> objectPooler;

    public void Init(T prefab, int count, Transform parent, int max)
    {
        objectPooler = new ObjectPooler<T>();
        objectPooler.Init(prefab, count, parent, max);
    }

    public T Pop()
    {
        return objectPooler != null ? objectPooler.Pop() : null;
    }

    public List<T> GetList()
    {
        return objectPooler != null ? objectPooler.GetList() : new List<T>();
    }
}
