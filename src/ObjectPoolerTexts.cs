using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The stage's pool of TextPrice copies; Pop returns null once max are in use.
/// </summary>
public class ObjectPoolerTexts : MonoBehaviour
{
    // Made in Init, not in the field, so a copy of this component never shares its prefab's pool.
    private ObjectPooler<TextPrice> objectPooler;

    public void Init(TextPrice prefab, int count, Transform parent, int max)
    {
        objectPooler = new ObjectPooler<TextPrice>();
        objectPooler.Init(prefab, count, parent, max);
    }

    public TextPrice Pop()
    {
        return objectPooler != null ? objectPooler.Pop() : null;
    }

    public List<TextPrice> GetList()
    {
        return objectPooler != null ? objectPooler.GetList() : new List<TextPrice>();
    }
}
