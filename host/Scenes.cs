// The scenes the game loads, built in code (there are no scene files): one builder per scene name, registered here.
using GameTypes;
using UnityEngine;

/// <summary>
/// A builder creates a scene's root objects with plain engine calls. While it runs no Awake/OnEnable is sent; afterwards
/// the unset public engine-typed fields of the scripts it added are filled (a child named after the field), then the
/// active objects wake. Builders set what must point at a shared object (game scripts, arrays, groups) themselves.
/// </summary>
public static partial class Scenes
{
    public const string START_SCENE = "Init";

    public static void Register()
    {
        // Leaving a race loads the empty scene, which holds nothing.
        EngineHost.RegisterScene(GameConstants.EMPTY_SCENE, () => { });
        EngineHost.RegisterScene(START_SCENE, BuildStart);
        EngineHost.RegisterScene(GameConstants.BOOTSTRAP_SCENE, BuildBootstrap);
        RegisterTracks();
    }

    /// <summary>A new object called name below parent, or a root of the scene when parent is null.</summary>
    public static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent.transform, false);
        }
        return go;
    }

    public static T Add<T>(GameObject parent, string name) where T : Component
    {
        return Child(parent, name).AddComponent<T>();
    }

    private static void BuildStart()
    {
        InitLoadingUI loading = Add<InitLoadingUI>(null, "InitLoadingUI");
        loading.InitLoadingCanvasGroup = loading.gameObject.AddComponent<CanvasGroup>();
        loading.WaitThenLoadInstance = Add<WaitThenLoad>(null, "WaitThenLoad");
    }
}
