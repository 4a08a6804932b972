// Not a Unity API: the host side of the engine stand-in (frame loop, lifecycle, scenes, prefabs, input feeding, output).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>
        /// Each Frame advances time by exactly this step, so time is the frame count over 60,
        /// whatever targetFrameRate or the wall clock say, unlike Unity's measured frame time;
        /// Run(0.5f) rounds 0.5 / (1/60) to 30 frames.
        /// </summary>
        internal const float FrameTime = 1f / 60f;
        internal const int TemplateScene = -1;
        internal const int DontDestroyScene = 0;

        public static Action<string> Output = Console.WriteLine;
        public static event Action Tweens;
        public static bool QuitRequested { get; set; }
        public static RuntimePlatform Platform { get; set; } = RuntimePlatform.IPhonePlayer;

        static string s_persistent = Path0();
        static List<GameObject> s_objects = new List<GameObject>();
        static List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static List<Coroutine> s_routines = new List<Coroutine>();
        static List<KeyValuePair<Object, double>> s_destroys = new List<KeyValuePair<Object, double>>();
        static List<Action> s_nextFrame = new List<Action>();
        static Dictionary<int, KeyValuePair<string, Action>> s_scenes = new Dictionary<int, KeyValuePair<string, Action>>();
        static Dictionary<string, Func<GameObject>> s_prefabBuilders = new Dictionary<string, Func<GameObject>>();
        static Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();
        static List<KeyValuePair<int, AsyncOperation>> s_loads = new List<KeyValuePair<int, AsyncOperation>>();
        static Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
        static List<GameObject> s_built = new List<GameObject>();
        static int s_building;
        static int s_templateMode;
        static int s_sceneCounter;
        internal static int s_sceneId = 1;
        internal static string s_sceneName = "";

        static string Path0()
        {
            // Unity derives persistentDataPath from the company and product names; this stub uses
            // a fixed folder under local application data until PersistentDataPath is set.
            return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity3d", "Game");
        }

        public static void Print(string line)
        {
            Output(line);
        }

        // Setting it reads the PlayerPrefs saved there.
        public static string PersistentDataPath
        {
            get { return s_persistent; }
            set
            {
                s_persistent = value;
                PlayerPrefs.Load();
            }
        }

        public static void Reset()
        {
            foreach (GameObject root in Roots())
            {
                DestroyNow(root);
            }
            // Whatever OnDestroy handlers created on the way out goes too.
            foreach (GameObject go in s_objects)
            {
                go.m_destroyed = true;
                foreach (Component c in go.m_components)
                {
                    c.m_destroyed = true;
                }
            }
            s_objects.Clear();
            s_behaviours.Clear();
            s_routines.Clear();
            s_destroys.Clear();
            s_nextFrame.Clear();
            s_scenes.Clear();
            s_prefabBuilders.Clear();
            s_prefabs.Clear();
            s_loads.Clear();
            s_built.Clear();
            s_building = 0;
            s_templateMode = 0;
            s_sceneCounter = 0;
            s_sceneId = ++s_sceneCounter;
            s_sceneName = "";
            Tweens = null;
            QuitRequested = false;
            Platform = RuntimePlatform.IPhonePlayer;
            Time.s_time = 0;
            Time.s_frame = 0;
            Application.targetFrameRate = -1;
            Input.Reset();
            // Seeding with 0 makes every run after Reset draw the same numbers, where Unity seeds
            // its generator differently at each start.
            Random.InitState(0);
            Resources.Clear();
            PlayerPrefs.Load();
        }

        public static void RegisterScene(int buildIndex, string name, Action build)
        {
            s_scenes[buildIndex] = new KeyValuePair<string, Action>(name, build);
        }

        public static void RegisterPrefab(string resourcesPath, Func<GameObject> build)
        {
            s_prefabBuilders[resourcesPath] = build;
            s_prefabs.Remove(resourcesPath);
        }

        public static void LoadFirstScene()
        {
            LoadScene(0);
        }

        public static void NextFrame(Action a)
        {
            s_nextFrame.Add(a);
        }

        public static GameObject[] Roots()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in s_objects)
            {
                if (!go.m_destroyed && (object)go.m_transform.m_parent == null)
                {
                    roots.Add(go);
                }
            }
            return roots.ToArray();
        }

        internal static List<GameObject> Live
        {
            get { return s_objects; }
        }

        // Depth first from each root, so searches meet parents before children.
        internal static List<GameObject> AllObjects()
        {
            List<GameObject> all = new List<GameObject>();
            foreach (GameObject root in Roots())
            {
                Collect(root, all);
            }
            return all;
        }

        static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform c in go.m_transform.m_children.ToArray())
            {
                Collect(c.m_gameObject, all);
            }
        }

        // The PlayerPrefs values as they stand, by key (for the host's "prefs" command).
        public static SortedDictionary<string, object> Prefs()
        {
            return new SortedDictionary<string, object>(PlayerPrefs.Values, StringComparer.Ordinal);
        }

        // ---- input feeding ----

        public static void SetMouse(Vector2 screenPos, bool pressed)
        {
            Input.s_mouse = screenPos;
            Input.s_pressed = pressed;
        }

        // Touch 0 also drives the mouse, as Unity's mouse simulation does.
        public static void SetTouches(params Touch[] touches)
        {
            Input.s_touches = new List<Touch>(touches);
            if (touches.Length > 0)
            {
                Input.s_mouse = touches[0].position;
                Input.s_pressed = touches[0].phase != TouchPhase.Ended && touches[0].phase != TouchPhase.Canceled;
            }
            else
            {
                Input.s_pressed = false;
            }
        }

        public static void PressKey(KeyCode key)
        {
            Input.s_keys.Add(key);
        }

        // ---- frame loop ----

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames && !QuitRequested; i++)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            Time.s_frame++;
            Time.s_time = Time.s_frame / 60.0;

            Action[] next = s_nextFrame.ToArray();
            s_nextFrame.Clear();
            foreach (Action a in next)
            {
                Guard(a);
            }

            KeyValuePair<int, AsyncOperation>[] loads = s_loads.ToArray();
            s_loads.Clear();
            foreach (KeyValuePair<int, AsyncOperation> load in loads)
            {
                LoadScene(load.Key);
                // The scene is loaded whole in the frame after LoadSceneAsync and progress jumps
                // straight to 1, where Unity loads over several frames and raises progress as it
                // goes.
                load.Value.m_progress = 1f;
                load.Value.m_isDone = true;
            }

            bool started = true;
            while (started)
            {
                started = false;
                foreach (MonoBehaviour mb in s_behaviours.ToArray())
                {
                    if (!mb.m_started && mb.m_awoken && mb.isActiveAndEnabled)
                    {
                        mb.m_started = true;
                        Message(mb, "Start");
                        started = true;
                    }
                }
            }

            // Only Start, Update and OnPostRender go out each frame; LateUpdate, FixedUpdate and
            // Unity's other per-frame messages are never sent by this loop.
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
            {
                if (mb.m_started && mb.isActiveAndEnabled)
                {
                    Message(mb, "Update");
                }
            }

            StepRoutines(false);

            if (Tweens != null)
            {
                Guard(Tweens);
            }

            // No camera draws anything here: OnPostRender is only sent once per frame, after the
            // coroutines that wait on null, to scripts that share an object with an enabled
            // Camera.
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
            {
                Camera cam = mb.isActiveAndEnabled ? mb.GetComponent<Camera>() : null;
                if (cam != null && cam.enabled)
                {
                    Message(mb, "OnPostRender");
                }
            }

            StepRoutines(true);

            foreach (KeyValuePair<Object, double> d in s_destroys.ToArray())
            {
                if (d.Value <= Time.s_time + 1e-6 && s_destroys.Remove(d))
                {
                    DestroyNow(d.Key);
                }
            }

            Input.EndFrame();
        }

        // ---- scenes and prefabs ----

        internal static AsyncOperation LoadSceneAsync(int buildIndex)
        {
            if (!s_scenes.ContainsKey(buildIndex))
            {
                Debug.LogError("Scene with build index: " + buildIndex + " couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            AsyncOperation op = new AsyncOperation();
            s_loads.Add(new KeyValuePair<int, AsyncOperation>(buildIndex, op));
            return op;
        }

        // Unloads the active scene's roots (DontDestroyOnLoad ones stay), builds the new one whole, then Awake/OnEnable.
        static void LoadScene(int buildIndex)
        {
            KeyValuePair<string, Action> scene;
            if (!s_scenes.TryGetValue(buildIndex, out scene))
            {
                Debug.LogError("Scene with build index: " + buildIndex + " couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (GameObject root in Roots())
            {
                if (root.m_scene == s_sceneId)
                {
                    DestroyNow(root);
                }
            }
            s_sceneId = ++s_sceneCounter;
            s_sceneName = scene.Key;
            BeginBuild();
            try
            {
                scene.Value();
            }
            finally
            {
                EndBuild();
            }
        }

        // The template GameObject of a registered prefab: built once, never awake, in no scene.
        internal static GameObject Prefab(string path)
        {
            GameObject go;
            if (s_prefabs.TryGetValue(path, out go))
            {
                return go;
            }
            Func<GameObject> build;
            if (!s_prefabBuilders.TryGetValue(path, out build))
            {
                return null;
            }
            s_templateMode++;
            try
            {
                go = build();
            }
            finally
            {
                s_templateMode--;
            }
            s_prefabs[path] = go;
            return go;
        }

        internal static IEnumerable<string> PrefabPaths()
        {
            return s_prefabBuilders.Keys;
        }

        static void BeginBuild()
        {
            s_building++;
        }

        static void EndBuild()
        {
            if (--s_building > 0)
            {
                return;
            }
            List<GameObject> built = s_built;
            s_built = new List<GameObject>();
            foreach (GameObject go in built)
            {
                if (go.activeInHierarchy)
                {
                    Wake(go, true);
                }
            }
        }

        // ---- lifecycle ----

        internal static void ObjectCreated(GameObject go)
        {
            if (s_templateMode > 0)
            {
                go.m_scene = TemplateScene;
                return;
            }
            go.m_scene = s_sceneId;
            s_objects.Add(go);
            if (s_building > 0)
            {
                s_built.Add(go);
            }
        }

        internal static void ComponentAdded(Component c)
        {
            GameObject go = c.m_gameObject;
            MonoBehaviour mb = c as MonoBehaviour;
            if (go.m_scene == TemplateScene || (object)mb == null)
            {
                return;
            }
            s_behaviours.Add(mb);
            if (s_building > 0)
            {
                if (!s_built.Contains(go))
                {
                    s_built.Add(go);
                }
            }
            else if (go.activeInHierarchy)
            {
                Wake(go, true);
            }
        }

        // Awake then OnEnable per script; onlyNew leaves scripts that already woke alone.
        static void Wake(GameObject go, bool onlyNew)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if ((object)mb == null || mb.m_destroyed || (onlyNew && mb.m_awoken))
                {
                    continue;
                }
                if (!mb.m_awoken)
                {
                    mb.m_awoken = true;
                    Message(mb, "Awake");
                }
                if (mb.m_enabled && !mb.m_destroyed && go.activeInHierarchy)
                {
                    Message(mb, "OnEnable");
                }
            }
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (go.m_scene == TemplateScene || s_building > 0)
            {
                return;
            }
            if (nowActive)
            {
                Activate(go, true);
            }
            else
            {
                Deactivate(go, true);
            }
        }

        static void Activate(GameObject go, bool root)
        {
            if (!root && !go.m_activeSelf)
            {
                return;
            }
            Wake(go, false);
            foreach (Transform c in go.m_transform.m_children.ToArray())
            {
                Activate(c.m_gameObject, false);
            }
        }

        // OnDisable, and the object's coroutines stop, as in Unity.
        static void Deactivate(GameObject go, bool root)
        {
            if (!root && !go.m_activeSelf)
            {
                return;
            }
            foreach (Component c in go.m_components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if ((object)mb == null)
                {
                    continue;
                }
                StopRoutines(mb, null);
                if (mb.m_awoken && mb.m_enabled && !mb.m_destroyed)
                {
                    Message(mb, "OnDisable");
                }
            }
            foreach (Transform c in go.m_transform.m_children.ToArray())
            {
                Deactivate(c.m_gameObject, false);
            }
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            s_destroys.Add(new KeyValuePair<Object, double>(obj, Time.s_time + t));
        }

        // OnDisable and OnDestroy, then the object (and its children) are gone and compare equal to null.
        internal static void DestroyNow(Object obj)
        {
            if (obj.m_destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            if ((object)go == null && (object)comp == null)
            {
                obj.m_destroyed = true;
                return;
            }
            if (comp is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + comp.name + "'.");
                return;
            }
            List<GameObject> all = new List<GameObject>();
            if ((object)go != null)
            {
                Collect(go, all);
            }
            bool active = ((object)go != null ? go : comp.m_gameObject).activeInHierarchy;
            List<MonoBehaviour> scripts = new List<MonoBehaviour>();
            if ((object)comp != null)
            {
                if (comp is MonoBehaviour)
                {
                    scripts.Add((MonoBehaviour)comp);
                }
            }
            foreach (GameObject g in all)
            {
                foreach (Component c in g.m_components)
                {
                    if (c is MonoBehaviour)
                    {
                        scripts.Add((MonoBehaviour)c);
                    }
                }
            }
            foreach (MonoBehaviour mb in scripts)
            {
                StopRoutines(mb, null);
                if (active && mb.m_awoken && mb.m_enabled && mb.m_gameObject.activeInHierarchy)
                {
                    Message(mb, "OnDisable");
                }
            }
            foreach (MonoBehaviour mb in scripts)
            {
                if (mb.m_awoken)
                {
                    Message(mb, "OnDestroy");
                }
            }
            if ((object)comp != null)
            {
                comp.m_gameObject.m_components.Remove(comp);
                comp.m_destroyed = true;
            }
            else
            {
                Transform p = go.m_transform.m_parent;
                if ((object)p != null)
                {
                    p.m_children.Remove(go.m_transform);
                }
                foreach (GameObject g in all)
                {
                    g.m_destroyed = true;
                    s_objects.Remove(g);
                    foreach (Component c in g.m_components)
                    {
                        c.m_destroyed = true;
                    }
                }
            }
            foreach (MonoBehaviour mb in scripts)
            {
                s_behaviours.Remove(mb);
            }
        }

        // ---- messages ----

        // paramCount -1: a method with no parameter or one.
        internal static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            string key = type.FullName + ":" + name + ":" + paramCount;
            MethodInfo found;
            if (s_methods.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    int n = m.GetParameters().Length;
                    if (m.Name == name && !m.IsGenericMethodDefinition && (n == paramCount || (paramCount < 0 && n <= 1)))
                    {
                        found = m;
                        break;
                    }
                }
            }
            s_methods[key] = found;
            return found;
        }

        internal static void Message(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, 0);
            if (m != null)
            {
                object r = Call(mb, m, null);
                // Any message that returns an IEnumerator, Awake and Update included, goes on as a
                // coroutine here, while Unity allows this for Start but not for Awake or Update.
                if (r is IEnumerator && !mb.m_destroyed && mb.gameObject.activeInHierarchy)
                {
                    StartRoutine(mb, (IEnumerator)r);
                }
            }
        }

        // Exceptions are logged and the frame goes on, as in Unity.
        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Print("[error] " + e.InnerException);
                return null;
            }
        }

        static void Guard(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                Print("[error] " + e);
            }
        }

        // ---- coroutines and Invoke ----

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine();
            co.m_owner = owner;
            co.m_routine = routine;
            co.m_stack.Push(routine);
            s_routines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopRoutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in s_routines)
            {
                if (co.m_owner == owner && (routine == null || co.m_routine == routine))
                {
                    co.m_done = true;
                }
            }
        }

        // Runs the coroutine to its next yield; a yielded IEnumerator runs nested at once.
        static void Step(Coroutine co)
        {
            while (!co.m_done)
            {
                if (co.m_stack.Count == 0)
                {
                    co.m_done = true;
                    return;
                }
                IEnumerator top = co.m_stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Print("[error] " + e);
                    co.m_done = true;
                    return;
                }
                if (!more)
                {
                    co.m_stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator)
                {
                    co.m_stack.Push((IEnumerator)y);
                    continue;
                }
                co.m_wait = y;
                co.m_frame = Time.s_frame;
                if (y is WaitForSeconds)
                {
                    co.m_resumeAt = Time.s_time + ((WaitForSeconds)y).m_seconds;
                }
                return;
            }
        }

        static void StepRoutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_routines.ToArray())
            {
                if (co.m_done || co.m_owner.m_destroyed)
                {
                    co.m_done = true;
                    continue;
                }
                object w = co.m_wait;
                bool ready;
                if (w is WaitForEndOfFrame)
                {
                    ready = endOfFrame;
                }
                else if (endOfFrame || co.m_frame >= Time.s_frame)
                {
                    ready = false;
                }
                else if (w is WaitForSeconds)
                {
                    ready = Time.s_time >= co.m_resumeAt - 1e-6;
                }
                else if (w is Coroutine)
                {
                    ready = ((Coroutine)w).m_done;
                }
                else if (w is AsyncOperation)
                {
                    ready = ((AsyncOperation)w).isDone;
                }
                else
                {
                    ready = true;
                }
                if (ready)
                {
                    Step(co);
                }
            }
            s_routines.RemoveAll(c => c.m_done);
        }

        // ---- Instantiate ----

        // Copies the whole hierarchy, built whole before Awake/OnEnable; references inside it point at the copies.
        internal static Object Clone(Object original, Transform parent)
        {
            if ((object)original == null || original.m_destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject src = original as GameObject;
            if ((object)src == null && original is Component)
            {
                src = ((Component)original).m_gameObject;
            }
            if ((object)src == null)
            {
                Object asset = original.ShallowCopy();
                asset.name = original.name + "(Clone)";
                return asset;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            Vector3 pos = src.m_transform.position;
            Quaternion rot = src.m_transform.rotation;
            Vector3 scale = src.m_transform.lossyScale;
            BeginBuild();
            try
            {
                GameObject copy = CopyTree(src, map);
                foreach (object c in new List<object>(map.Values))
                {
                    if (c is Component && !(c is Transform))
                    {
                        FixFields(c, map);
                    }
                }
                copy.name = src.name + "(Clone)";
                Transform t = copy.m_transform;
                if (parent == null)
                {
                    t.m_localPosition = pos;
                    t.m_localRotation = rot;
                    t.m_localScale = scale;
                }
                else
                {
                    t.m_parent = parent;
                    parent.m_children.Add(t);
                    copy.SetScene(parent.m_gameObject.m_scene);
                }
            }
            finally
            {
                EndBuild();
            }
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            GameObject go = (GameObject)src.ShallowCopy();
            go.m_components = new List<Component>();
            map[src] = go;
            ObjectCreated(go);
            foreach (Component c in src.m_components)
            {
                Component cc = (Component)c.ShallowCopy();
                cc.m_gameObject = go;
                map[c] = cc;
                go.m_components.Add(cc);
                if (cc is Transform)
                {
                    Transform t = (Transform)cc;
                    t.m_parent = null;
                    t.m_children = new List<Transform>();
                    go.m_transform = t;
                }
                else if (cc is MonoBehaviour)
                {
                    ((MonoBehaviour)cc).m_awoken = false;
                    ((MonoBehaviour)cc).m_started = false;
                    ComponentAdded(cc);
                }
            }
            foreach (Transform child in src.m_transform.m_children)
            {
                GameObject cg = CopyTree(child.m_gameObject, map);
                cg.m_transform.m_parent = go.m_transform;
                go.m_transform.m_children.Add(cg.m_transform);
            }
            return go;
        }

        static void FixFields(object obj, Dictionary<object, object> map)
        {
            for (Type t = obj.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(obj);
                    object nv = CopyValue(v, map);
                    if (!ReferenceEquals(v, nv))
                    {
                        f.SetValue(obj, nv);
                    }
                }
            }
        }

        static readonly MethodInfo s_memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        // Unity copies serialized data: objects inside the copy are remapped, arrays and lists are the copy's own,
        // delegates (runtime listeners) are not copied.
        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string)
            {
                return v;
            }
            object mapped;
            if (map.TryGetValue(v, out mapped))
            {
                return mapped;
            }
            Type type = v.GetType();
            if (v is Object || type.IsValueType)
            {
                return v;
            }
            if (v is Delegate)
            {
                return null;
            }
            if (type.IsArray && type.GetElementType().IsValueType)
            {
                return ((Array)v).Clone();
            }
            if (type.IsArray)
            {
                Array a = (Array)v;
                Array na = Array.CreateInstance(type.GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++)
                {
                    na.SetValue(CopyValue(a.GetValue(i), map), i);
                }
                return na;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                map[v] = list;
                foreach (object e in (IList)v)
                {
                    if (!(e is Delegate))
                    {
                        list.Add(CopyValue(e, map));
                    }
                }
                return list;
            }
            string ns = type.Namespace ?? "";
            bool serializable = type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly;
            if (serializable || ns == "UnityEngine.Events" || ns == "UnityEngine.EventSystems" || ns == "UnityEngine.UI")
            {
                object copy = s_memberwiseClone.Invoke(v, null);
                map[v] = copy;
                FixFields(copy, map);
                return copy;
            }
            return v;
        }
    }
}
