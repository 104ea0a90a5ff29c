// Stand-in for the Unity engine's player loop: scenes built in code, script messages, frames, Destroy, Instantiate.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>What the host, the tests and the other stand-ins use to drive the engine.</summary>
    public static class EngineHost
    {
        internal const int DontDestroyScene = 1;
        internal static readonly List<Transform> s_Roots = new List<Transform>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Object> s_ToDestroy = new List<Object>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly ConcurrentQueue<Action> s_Posted = new ConcurrentQueue<Action>();
        static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
        internal static readonly List<AsyncOperation> s_Loads = new List<AsyncOperation>();
        internal static readonly Dictionary<int, string> s_SceneNames = new Dictionary<int, string>();
        internal static int s_ActiveScene;
        static int s_NextScene = DontDestroyScene, s_Quiet;
        static bool s_Building;
        static readonly List<MonoBehaviour> s_Built = new List<MonoBehaviour>();
        static readonly Dictionary<Type, MethodInfo[]> s_Messages = new Dictionary<Type, MethodInfo[]>();
        static readonly string[] s_MessageNames = { "Awake", "OnEnable", "OnDisable", "Start", "FixedUpdate", "Update", "LateUpdate", "OnDestroy", "OnApplicationQuit" };
        const int AWAKE = 0, ON_ENABLE = 1, ON_DISABLE = 2, START = 3, FIXED_UPDATE = 4, UPDATE = 5, LATE_UPDATE = 6, ON_DESTROY = 7, ON_APPLICATION_QUIT = 8;

        /// <summary>The player's data folder: GAME_DATA_DIR, default ./gamedata.</summary>
        public static string DataDir { get { return Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? "gamedata"); } }

        public static void RegisterScene(string name, Action build) { s_Builders[name] = build; }
        internal static bool HasScene(string name) { return s_Builders.ContainsKey(name); }
        public static void Post(Action action) { s_Posted.Enqueue(action); }
        public static void PressKey(KeyCode key) { Input.Press(key); }

        /// <summary>Root objects of the loaded scenes and of DontDestroyOnLoad, hidden ones left out.</summary>
        public static IEnumerable<GameObject> Roots
        {
            get
            {
                foreach (Transform t in s_Roots.ToArray())
                    if (!t.m_Destroyed && (t.m_GameObject.hideFlags & HideFlags.HideInHierarchy) == 0) yield return t.m_GameObject;
            }
        }

        /// <summary>A GameObject by its name path from a root, e.g. "UIManager/HomeScreenUI/StatsButton"; of siblings that
        /// share a name, NAME is the first and NAME#2, NAME#3, ... the later ones; null when none.</summary>
        public static GameObject Find(string path)
        {
            List<Transform> level = Roots.Select(r => r.m_Transform).ToList();
            Transform found = null;
            foreach (string part in path.Split('/'))
            {
                int mark = part.LastIndexOf('#');
                int nth = mark > 0 && int.TryParse(part.Substring(mark + 1), out int n) && n >= 2 ? n : 1;
                string name = nth > 1 ? part.Substring(0, mark) : part;
                found = level.FindAll(t => t.name == name).ElementAtOrDefault(nth - 1);
                if (found == null) return null;
                level = found.m_Children;
            }
            return found.m_GameObject;
        }

        /// <summary>The object's part of a path as Find reads it: its name, with #N when it is the Nth sibling of that name.</summary>
        public static string PathName(Transform t)
        {
            IEnumerable<Transform> siblings = t.m_Parent != null ? t.m_Parent.m_Children : Roots.Select(r => r.m_Transform);
            int nth = siblings.TakeWhile(s => s != t).Count(s => s.name == t.name) + 1;
            return nth > 1 ? t.name + "#" + nth : t.name;
        }

        /// <summary>Makes Resources.Load(path) give this asset, e.g. a prefab that PhotonNetwork.Instantiate loads by name.</summary>
        public static void AddResource(string path, Object asset) { Resources.Add(path, asset); }

        /// <summary>Turns a root object a scene builder made into a prefab: out of the scene, no messages, not found; Instantiate gives a live copy.</summary>
        public static void MakeAsset(GameObject go)
        {
            s_Roots.Remove(go.transform);
            go.m_Asset = true;
        }

        /// <summary>One frame: posted actions, scene loads, Start, FixedUpdate, Update, coroutines, LateUpdate, end-of-frame destroys.</summary>
        public static void Step(float deltaTime)
        {
            Time.Advance(deltaTime);
            Input.NextFrame();
            while (s_Posted.TryDequeue(out Action action))
            {
                try { action(); }
                catch (Exception e) { Debug.LogException(e); }
            }
            ProcessLoads();
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
            {
                if (b.m_OnEnabled && !b.m_Started && !b.m_Destroyed)
                {
                    b.m_Started = true;
                    Send(b, START);
                }
            }
            SendAll(FIXED_UPDATE);
            SendAll(UPDATE);
            TickCoroutines();
            SendAll(LATE_UPDATE);
            EndOfFrame();
        }

        static void SendAll(int message)
        {
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
                if (b.m_OnEnabled && b.m_Started && !b.m_Destroyed) Send(b, message);
        }

        /// <summary>OnApplicationQuit to every live script, then the scenes are torn down and PlayerPrefs saved.</summary>
        public static void Quit()
        {
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
                if (b.m_Awoken && !b.m_Destroyed) Send(b, ON_APPLICATION_QUIT);
            foreach (Transform root in s_Roots.ToArray()) DestroyGameObject(root.m_GameObject);
            PlayerPrefs.Save();
        }

        /// <summary>Forgets every object, scene, builder, time, input and cache, so that a test can boot again.</summary>
        public static void Reset()
        {
            // Destroyed as objects are (OnDisable, OnDestroy), so that no script of the last game stays on a static event.
            foreach (Transform root in s_Roots.ToArray()) DestroyGameObject(root.m_GameObject);
            foreach (Transform root in s_Roots) Forget(root.m_GameObject);
            s_Roots.Clear();
            s_Behaviours.Clear();
            s_ToDestroy.Clear();
            s_Coroutines.Clear();
            while (s_Posted.TryDequeue(out Action _)) { }
            s_Builders.Clear();
            s_Loads.Clear();
            s_ActiveScene = 0;
            s_Building = false;
            s_Quiet = 0;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reset();
            Resources.Reset();
            PlayFab.PlayFabClientAPI.ForgetAllCredentials();
            Facebook.Unity.FB.LogOut();
            PhotonNetwork.Disconnect();
            SceneManager.ClearEvents();
            EventSystem.current = null;
        }

        static void Forget(GameObject go)
        {
            go.m_Destroyed = true;
            foreach (Component c in go.m_Components) c.m_Destroyed = true;
            foreach (Transform child in go.m_Transform.m_Children) Forget(child.m_GameObject);
        }

        // ---- objects and components ----

        internal static void Created(GameObject go)
        {
            go.m_Scene = s_ActiveScene;
            s_Roots.Add(go.m_Transform);
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type) && go.m_Transform != null) return go.m_Transform;
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("AddComponent: " + type.Name + " is not a component that can be added");
                return null;
            }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!r.m_Type0.IsAbstract && go.GetComponent(r.m_Type0) == null) AddComponent(go, r.m_Type0);

            GameObject previous = GameObject.s_Adding;
            GameObject.s_Adding = go;
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            finally { GameObject.s_Adding = previous; }
            go.m_Components.Add(c);
            if (c is MonoBehaviour b)
            {
                s_Behaviours.Add(b);
                if (s_Building) s_Built.Add(b);
                else if (s_Quiet == 0 && go.activeInHierarchy) Wake(b);
            }
            return c;
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.m_Active == value) return;
            bool was = go.activeInHierarchy;
            go.m_Active = value;
            if (s_Building || s_Quiet > 0 || go.m_Destroyed) return;
            bool now = go.activeInHierarchy;
            if (was && !now) Deactivate(go);
            else if (!was && now) Activate(go);
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (!(behaviour is MonoBehaviour b) || s_Building || s_Quiet > 0 || !b.m_GameObject.activeInHierarchy) return;
            if (b.enabled) Wake(b);
            else if (b.m_OnEnabled)
            {
                b.m_OnEnabled = false;
                Send(b, ON_DISABLE);
            }
        }

        internal static void SetParent(Transform t, Transform parent, bool worldPositionStays)
        {
            if (parent == t.m_Parent) return;
            for (Transform p = parent; p != null; p = p.m_Parent)
            {
                if (p == t)
                {
                    Debug.LogError("SetParent: " + t.name + " cannot become a child of its own child");
                    return;
                }
            }
            bool was = t.m_GameObject.activeInHierarchy;
            Vector3 position = t.position, scale = t.lossyScale;
            Quaternion rotation = t.rotation;
            int scene = t.root.m_GameObject.m_Scene;
            if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
            else s_Roots.Remove(t);
            t.m_Parent = parent;
            if (parent != null) parent.m_Children.Add(t);
            else
            {
                s_Roots.Add(t);
                t.m_GameObject.m_Scene = scene;
            }
            if (worldPositionStays)
            {
                t.position = position;
                t.rotation = rotation;
                Vector3 ps = parent != null ? parent.lossyScale : Vector3.one;
                t.localScale = new Vector3(ps.x == 0 ? scale.x : scale.x / ps.x, ps.y == 0 ? scale.y : scale.y / ps.y, ps.z == 0 ? scale.z : scale.z / ps.z);
            }
            if (s_Building || s_Quiet > 0) return;
            bool now = t.m_GameObject.activeInHierarchy;
            if (was && !now) Deactivate(t.m_GameObject);
            else if (!was && now) Activate(t.m_GameObject);
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.m_GameObject;
            if (go == null) return;
            if (go.m_Transform.m_Parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.m_Scene = DontDestroyScene;
        }

        // ---- messages ----

        static MethodInfo[] MessagesOf(Type type)
        {
            if (!s_Messages.TryGetValue(type, out MethodInfo[] found))
            {
                found = new MethodInfo[s_MessageNames.Length];
                for (int i = 0; i < found.Length; i++)
                {
                    for (Type t = type; t != null && t != typeof(MonoBehaviour) && found[i] == null; t = t.BaseType)
                        found[i] = t.GetMethod(s_MessageNames[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                s_Messages[type] = found;
            }
            return found;
        }

        static void Send(MonoBehaviour b, int message)
        {
            MethodInfo method = MessagesOf(b.GetType())[message];
            if (method == null) return;
            try
            {
                object result = method.Invoke(b, null);
                if (result is IEnumerator routine) StartCoroutine(b, routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        static void Wake(MonoBehaviour b)
        {
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                Send(b, AWAKE);
            }
            if (b.enabled && !b.m_OnEnabled && !b.m_Destroyed && b.m_GameObject.activeInHierarchy)
            {
                b.m_OnEnabled = true;
                Send(b, ON_ENABLE);
            }
        }

        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (c is MonoBehaviour b && !b.m_Destroyed) Wake(b);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                if (child.m_GameObject.activeInHierarchy) Activate(child.m_GameObject);
        }

        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour b && b.m_OnEnabled)
                {
                    b.m_OnEnabled = false;
                    StopCoroutines(b);
                    Send(b, ON_DISABLE);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                if (child.m_GameObject.m_Active) Deactivate(child.m_GameObject);
        }

        // ---- destroy ----

        internal static void Destroy(Object obj)
        {
            if (obj == null || obj.m_DestroyPending) return;
            obj.m_DestroyPending = true;
            s_ToDestroy.Add(obj);
        }

        static void EndOfFrame()
        {
            while (s_ToDestroy.Count > 0)
            {
                Object[] batch = s_ToDestroy.ToArray();
                s_ToDestroy.Clear();
                foreach (Object obj in batch) DestroyNow(obj);
            }
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
        }

        static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            if (obj is GameObject go) DestroyGameObject(go);
            else if (obj is Transform) Debug.LogError("Destroying the Transform component is not permitted; destroy the GameObject instead.");
            else if (obj is Component c)
            {
                if (c is MonoBehaviour b) Unload(b);
                c.m_Destroyed = true;
                c.m_GameObject.m_Components.Remove(c);
            }
            else obj.m_Destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.m_Destroyed) return;
            if (go.activeInHierarchy) Deactivate(go);
            DestroyTree(go);
            Transform t = go.m_Transform;
            if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
            else s_Roots.Remove(t);
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour b) Unload(b);
                c.m_Destroyed = true;
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) DestroyTree(child.m_GameObject);
            go.m_Destroyed = true;
        }

        static void Unload(MonoBehaviour b)
        {
            if (b.m_OnEnabled)
            {
                b.m_OnEnabled = false;
                Send(b, ON_DISABLE);
            }
            StopCoroutines(b);
            if (b.m_Awoken && !b.m_Destroyed) Send(b, ON_DESTROY);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { m_Owner = owner, m_Routine = routine };
            s_Coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_Coroutines)
                if (c.m_Owner == owner) c.m_Done = true;
        }

        static void Advance(Coroutine c)
        {
            try
            {
                if (!c.m_Routine.MoveNext())
                {
                    c.m_Done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                c.m_Done = true;
                return;
            }
            object yielded = c.m_Routine.Current;
            c.m_Frame = Time.frameCount;
            // Any other yielded value, WaitForEndOfFrame included, waits for the next frame's
            // coroutine pass, where Unity resumes WaitForEndOfFrame at the end of the same frame.
            c.m_ResumeAt = yielded is WaitForSeconds w ? Time.time + w.m_Seconds : 0;
            c.m_WaitFor = yielded;
        }

        static void TickCoroutines()
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Done || c.m_Frame >= Time.frameCount || Time.time < c.m_ResumeAt) continue;
                if (c.m_WaitFor is Coroutine inner && !inner.m_Done) continue;
                if (c.m_WaitFor is AsyncOperation op && !op.isDone) continue;
                Advance(c);
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        // ---- scenes ----

        internal static void ProcessLoads()
        {
            while (s_Loads.Count > 0)
            {
                AsyncOperation op = s_Loads[0];
                if (op.m_Progress < 0.9f)
                {
                    // From its starting progress, a load climbs a fixed 0.3 each frame up to 0.9
                    // and activates on a later frame; in Unity progress follows the real load.
                    op.m_Progress = Mathf.Min(0.9f, op.m_Progress + 0.3f);
                    return;
                }
                if (!op.allowSceneActivation) return;
                s_Loads.RemoveAt(0);
                LoadNow(op.m_SceneName);
                op.Complete();
            }
        }

        static void LoadNow(string name)
        {
            Scene previous = SceneManager.GetActiveScene();
            int handle = ++s_NextScene;
            s_SceneNames[handle] = name;
            foreach (Transform root in s_Roots.ToArray())
                if (root.m_GameObject.m_Scene != DontDestroyScene) DestroyGameObject(root.m_GameObject);
            s_ActiveScene = handle;
            Build(s_Builders[name]);
            SceneManager.RaiseActiveSceneChanged(previous, new Scene(handle));
        }

        /// <summary>Runs a builder with Awake/OnEnable held back, fills the unset engine-typed fields of the scripts it added,
        /// then wakes every active object.</summary>
        static void Build(Action build)
        {
            s_Building = true;
            s_Built.Clear();
            try
            {
                build();
                for (int i = 0; i < s_Built.Count; i++) Fill(s_Built[i]);
            }
            catch (Exception e) { Debug.LogException(e); }
            finally { s_Building = false; }
            foreach (Transform root in s_Roots.ToArray())
                if (root.m_GameObject.activeInHierarchy) Activate(root.m_GameObject);
        }

        static bool IsEngineType(Type t)
        {
            return t.Assembly == typeof(Object).Assembly && t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
        }

        /// <summary>As a loaded scene arrives with its references set: each unset public field of a game script gets a value.
        /// An engine component type gets the nearest descendant named after the field (a new child if there is none) with
        /// that component (added if missing); a GameObject field that object; an engine asset type (Sprite, Texture,
        /// Material, ...) a blank one named after the field; null strings, arrays, lists and serializable classes
        /// (GUIStyle, AnimationCurve, ...) become empty ones.</summary>
        static void Fill(MonoBehaviour b)
        {
            Type type = b.GetType();
            if (IsEngineType(type)) return;
            foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || f.GetValue(b) != null) continue;
                Type ft = f.FieldType;
                object value = null;
                if (typeof(Object).IsAssignableFrom(ft))
                {
                    if (IsEngineType(ft)) value = Make(b.m_GameObject, f.Name, ft);
                }
                else if (ft == typeof(string)) value = "";
                else if (ft.IsArray) value = Array.CreateInstance(ft.GetElementType(), 0);
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(ft);
                else if (ft.IsClass && IsSerializedClass(ft) && !ft.IsAbstract && ft.GetConstructor(Type.EmptyTypes) != null) value = Activator.CreateInstance(ft);
                if (value != null) f.SetValue(b, value);
            }
        }

        static bool IsSerialized(FieldInfo f)
        {
            return !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField)));
        }

        static bool IsSerializedClass(Type t)
        {
            return t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System") && !typeof(Delegate).IsAssignableFrom(t);
        }

        static Object Make(GameObject owner, string name, Type type)
        {
            if (type.IsAbstract || type == typeof(Object) || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)) return null;
            if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))
            {
                Object asset = (Object)Activator.CreateInstance(type, true);
                asset.name = name;
                return asset;
            }
            GameObject child = null;
            Queue<Transform> next = new Queue<Transform>(owner.m_Transform.m_Children);
            while (child == null && next.Count > 0)
            {
                Transform t = next.Dequeue();
                if (t.name == name) child = t.m_GameObject;
                foreach (Transform c in t.m_Children) next.Enqueue(c);
            }
            if (child == null)
            {
                child = new GameObject(name);
                child.m_Transform.SetParent(owner.m_Transform, false);
            }
            if (type == typeof(GameObject)) return child;
            return child.GetComponent(type) ?? child.AddComponent(type);
        }

        // ---- instantiate ----

        internal static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.m_GameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            s_Quiet++;
            GameObject clone;
            try
            {
                clone = CloneTree(source, map);
                clone.name = source.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map) CopyFields(pair.Key, pair.Value, map);
                if (parent != null) clone.m_Transform.SetParent(parent, worldPositionStays);
            }
            finally { s_Quiet--; }
            if (s_Quiet == 0 && !s_Building && clone.activeInHierarchy) Activate(clone);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject clone = new GameObject(source.name);
            map[source] = clone;
            map[source.m_Transform] = clone.m_Transform;
            clone.m_Active = source.m_Active;
            clone.layer = source.layer;
            clone.tag = source.tag;
            foreach (Component c in source.m_Components)
                if (!(c is Transform)) map[c] = clone.AddComponent(c.GetType());
            foreach (Transform child in source.m_Transform.m_Children)
                CloneTree(child.m_GameObject, map).m_Transform.SetParent(clone.m_Transform, false);
            return clone;
        }

        // Copies what the engine serializes: public fields and [SerializeField] ones, object references inside the copied
        // hierarchy pointing at their copies, events without their runtime listeners.
        static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            if (source is GameObject) return;
            for (Type t = source.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f) && !(IsEngineType(t) && f.Name.EndsWith("k__BackingField"))) continue;
                    if (CloneValue(f.GetValue(source), map, 0, out object value)) f.SetValue(target, value);
                }
            }
        }

        static bool CloneValue(object value, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = value;
            if (value == null || value is string || value.GetType().IsValueType) return true;
            if (value is Object o)
            {
                if (map.TryGetValue(o, out Object mapped)) result = mapped;
                return true;
            }
            Type type = value.GetType();
            if (value is UnityEventBase)
            {
                result = Activator.CreateInstance(type, true);
                return true;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    if (!CloneValue(array.GetValue(i), map, depth, out object item)) return false;
                    copy.SetValue(item, i);
                }
                result = copy;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object element in (IList)value)
                {
                    if (!CloneValue(element, map, depth, out object item)) return false;
                    copy.Add(item);
                }
                result = copy;
                return true;
            }
            if (IsSerializedClass(type) && depth < 7)
            {
                object copy = Activator.CreateInstance(type, true);
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!IsSerialized(f)) continue;
                        if (CloneValue(f.GetValue(value), map, depth + 1, out object item)) f.SetValue(copy, item);
                    }
                }
                result = copy;
                return true;
            }
            return false;
        }
    }
}
