// Stand-in for the maker's framework: the MonoBehaviour singleton base.
using UnityEngine;

/// <summary>
/// Instance is the one live instance of T, or null when there is none; it is never created on demand. Awake registers
/// the instance; a second one that wakes while the first lives is destroyed with its object.
/// </summary>
public class FSGSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            // A subclass that does not call base.Awake is found among the live objects.
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
            }
            return _instance;
        }
    }

    protected virtual void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this as T;
    }
}
