using UnityEngine;

/// <summary>
/// Base for components reached through Instance: the scene's object of type T, or a new one when
/// the scene has none. It is looked up on every call, so a reloaded scene is always the one used.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T Instance
    {
        get
        {
            T instance = FindObjectOfType<T>();
            if (instance == null)
            {
                instance = new GameObject(typeof(T).Name).AddComponent<T>();
            }
            return instance;
        }
    }
}
