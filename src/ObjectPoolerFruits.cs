using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The stage's pool of Fruit copies; Pop returns null once max are in use.
/// </summary>
public class ObjectPoolerFruits : MonoBehaviour
{
    // Made in Init, not in the field, so a copy of this component never shares its prefab's pool.
    private ObjectPooler<Fruit> objectPooler;

    public void Init(Fruit prefab, int count, Transform parent, int max)
    {
        objectPooler = new ObjectPooler<Fruit>();
        objectPooler.Init(prefab, count, parent, max);
    }

    public Fruit Pop()
    {
        return objectPooler != null ? objectPooler.Pop() : null;
    }

    public List<Fruit> GetList()
    {
        return objectPooler != null ? objectPooler.GetList() : new List<Fruit>();
    }
}
