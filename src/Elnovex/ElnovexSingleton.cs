using UnityEngine;

/// <summary>
/// Scene singleton: every scene holds its own copy, and the copy that wakes last is the instance.
/// Before any copy has woken, the first one found in the scene is taken.
/// </summary>
public class ElnovexSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = (T)FindObjectOfType(typeof(T));
            }
            return _instance;
        }
    }

    protected virtual void Awake()
    {
        _instance = this as T;
    }
}
