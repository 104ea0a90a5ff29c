// Stand-in for the maker's framework: the singleton base for scripts that get the Photon callbacks.
using Photon;

/// <summary>
/// Same contract as FSGSingleton: Instance is the one live instance of T, or null; a second one that wakes while the
/// first lives is destroyed with its object.
/// </summary>
public class FSGPunSingleton<T> : PunBehaviour where T : PunBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get
        {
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
