using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps inactive copies of a prefab. Pop hands out the first inactive one without activating it;
/// when all are in use it makes one more, up to max copies when a max is given.
/// </summary>
public class ObjectPooler<T> where T : Component
{
    private List<T> list = new List<T>();
    private T prefab;
    private Transform parent;
    private int max;

    public void Init(T prefab, int count, Transform parent, int max = 0)
    {
        this.prefab = prefab;
        this.parent = parent;
        this.max = max;
        for (int i = 0; i < count; i++)
        {
            Create();
        }
    }

    public T Pop()
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (!list[i].gameObject.activeSelf)
            {
                return list[i];
            }
        }
        if (max > 0 && list.Count >= max)
        {
            return null;
        }
        return Create();
    }

    public List<T> GetList()
    {
        return list;
    }

    private T Create()
    {
        T item = Object.Instantiate(prefab, parent);
        item.gameObject.SetActive(false);
        list.Add(item);
        return item;
    }
}
