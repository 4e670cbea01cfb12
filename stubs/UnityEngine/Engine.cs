// Stand-in for the Unity engine's player loop, time, scenes, files and logging (Time, Application,
// PlayerPrefs, Debug, SceneManager) and for its serializer (the copies Instantiate makes, the field values
// a script gets before Awake). Engine is the one stand-in-only type: the host runs frames through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 0.02f;

        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<Behaviour> pendingStart = new List<Behaviour>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<Routine> invokes = new List<Routine>();
        static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
        static float fixedTime;

        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator routine;
            public string methodName;
            public float resumeTime;
            public int resumeFrame;
            public bool stopped;
        }

        internal static IEnumerable<GameObject> AllObjects()
        {
            return roots.ToArray().SelectMany(Tree);
        }

        static IEnumerable<GameObject> Tree(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.children.ToArray())
            {
                foreach (GameObject g in Tree(child.gameObject))
                    yield return g;
            }
        }

        internal static MethodInfo FindMessage(Type type, string name, int argumentCount)
        {
            string key = type.FullName + "." + name + "/" + argumentCount;
            MethodInfo method;
            if (!messages.TryGetValue(key, out method))
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethods(flags).Where(m => m.Name == name && m.GetParameters().Length <= argumentCount)
                        .OrderByDescending(m => m.GetParameters().Length).FirstOrDefault();
                }
                messages[key] = method;
            }
            return method;
        }

        #region life cycle

        internal static void ActivationChanged(GameObject go, bool active)
        {
            foreach (GameObject g in Tree(go).Where(g => ActiveUpTo(g, go)).ToList())
            {
                if (active && !g.activeInHierarchy)
                    continue;
                foreach (Component component in g.components.ToArray())
                {
                    if (active)
                    {
                        if (g.activeInHierarchy)
                            Wake(component);
                    }
                    else
                    {
                        if (component.awoken && component is Behaviour && ((Behaviour)component).enabled)
                            component.SendToSelf("OnDisable");
                        StopCoroutines(component);
                    }
                }
            }
        }

        // Whether g and its parents below top are activeSelf: g follows top's change of activity.
        static bool ActiveUpTo(GameObject g, GameObject top)
        {
            for (GameObject t = g; t != top; t = t.transform.parent.gameObject)
            {
                if (!t.activeSelf)
                    return false;
            }
            return true;
        }

        internal static void Wake(Component component)
        {
            if (!component.awoken)
            {
                component.awoken = true;
                Serializer.Fill(component);
                component.SendToSelf("Awake");
            }
            Behaviour behaviour = component as Behaviour;
            if (behaviour != null && behaviour.enabled && !behaviour.destroyed && behaviour.gameObject.activeInHierarchy)
                EnabledChanged(behaviour, true);
        }

        internal static void EnabledChanged(Behaviour behaviour, bool enabled)
        {
            if (!behaviour.awoken)
            {
                Wake(behaviour);
                return;
            }
            behaviour.SendToSelf(enabled ? "OnEnable" : "OnDisable");
            if (enabled && !behaviour.started && !pendingStart.Contains(behaviour))
                pendingStart.Add(behaviour);
        }

        static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                Behaviour behaviour = pendingStart[0];
                pendingStart.RemoveAt(0);
                if (behaviour.destroyed || behaviour.started || !behaviour.isActiveAndEnabled)
                    continue;
                behaviour.started = true;
                behaviour.SendToSelf("Start");
            }
        }

        static void SendToAll(string message)
        {
            foreach (GameObject go in AllObjects().ToList())
            {
                foreach (Component component in go.components.ToArray())
                {
                    Behaviour behaviour = component as Behaviour;
                    if (behaviour != null && behaviour.started && behaviour.isActiveAndEnabled && !behaviour.destroyed)
                        behaviour.SendToSelf(message);
                }
            }
        }

        #endregion

        #region frames

        // Runs one frame: Start, FixedUpdate, Update, Invoke, coroutines, LateUpdate.
        public static void Frame()
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = FrameTime;
            // Unity measures deltaTime from the real time each frame took, but here every frame
            // lasts exactly FrameTime (0.02 s) scaled by timeScale, so at timeScale 0.5 deltaTime
            // is 0.01 and Time.time grows by 0.01 a frame.
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.unscaledTime += FrameTime;
            Time.time += Time.deltaTime;
            RunStarts();
            while (fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                fixedTime += Time.fixedDeltaTime;
                SendToAll("FixedUpdate");
            }
            SendToAll("Update");
            foreach (Routine invoke in invokes.ToArray())
            {
                if (Time.time >= invoke.resumeTime)
                {
                    invokes.Remove(invoke);
                    if (!invoke.owner.destroyed)
                        invoke.owner.SendToSelf(invoke.methodName);
                }
            }
            foreach (Routine routine in routines.ToArray())
            {
                if (!routine.stopped && (routine.resumeTime >= 0f ? Time.time >= routine.resumeTime : Time.frameCount >= routine.resumeFrame))
                    Step(routine);
            }
            SendToAll("LateUpdate");
            RunStarts();
        }

        // Runs frames for that many seconds of real (unscaled) time.
        public static void Run(float seconds)
        {
            for (float t = 0f; t < seconds - 1e-4f; t += FrameTime)
                Frame();
        }

        // Ends every object, DontDestroyOnLoad ones too, and every pending call.
        public static void Reset()
        {
            foreach (GameObject go in roots.ToArray())
                Object.Destroy(go);
            roots.Clear();
            pendingStart.Clear();
            routines.Clear();
            invokes.Clear();
            Time.timeScale = 1f;
            Time.time = 0f;
            Time.unscaledTime = 0f;
            fixedTime = 0f;
        }

        internal static void DestroyScene()
        {
            foreach (GameObject go in roots.Where(g => !g.dontDestroyOnLoad).ToArray())
                Object.Destroy(go);
        }

        #endregion

        #region coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogWarning("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Routine r = new Routine { owner = owner, routine = routine, methodName = methodName };
            routines.Add(r);
            Step(r);
            return new Coroutine();
        }

        static void Step(Routine r)
        {
            if (r.owner.destroyed || !MoveNext(r.routine))
            {
                r.stopped = true;
                routines.Remove(r);
                return;
            }
            WaitForSeconds wait = r.routine.Current as WaitForSeconds;
            // Only WaitForSeconds delays by time in this stub. Any other yielded value, including
            // WaitForEndOfFrame, WaitForFixedUpdate or another coroutine, resumes on the next
            // frame after Update. Unity would instead wait for the end of the frame, the next
            // FixedUpdate or the nested coroutine's end.
            r.resumeTime = wait != null ? Time.time + wait.seconds : -1f;
            r.resumeFrame = Time.frameCount + 1;
        }

        // As in Unity, an exception in a coroutine is logged and ends that coroutine.
        static bool MoveNext(IEnumerator routine)
        {
            try
            {
                return routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return false;
            }
        }

        internal static void StopCoroutines(Component owner, Func<Routine, bool> which = null)
        {
            foreach (Routine r in routines.Where(r => r.owner == (object)owner && (which == null || which(r))).ToArray())
            {
                r.stopped = true;
                routines.Remove(r);
            }
        }

        internal static void Invoke(MonoBehaviour owner, string methodName, float time)
        {
            invokes.Add(new Routine { owner = owner, methodName = methodName, resumeTime = Time.time + time });
        }

        #endregion
    }

    public static class Time
    {
        /// <summary>
        /// In Unity, time, deltaTime, unscaledTime, unscaledDeltaTime and frameCount are read-only
        /// properties. Here they are plain fields that Frame and Reset write and that any code can
        /// change.
        /// </summary>
        public static float time;
        public static float deltaTime;
        public static float unscaledTime;
        public static float unscaledDeltaTime;
        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1f;
        public static int frameCount;
    }

    public static class Debug
    {
        /// <summary>
        /// This is always false in the stub, while in Unity it is true in the Editor and in
        /// development builds.
        /// </summary>
        public static bool isDebugBuild { get { return false; } }

        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    public static class Application
    {
        static string dataPath;

        // A real folder; setting it is the stand-in's own call, so that tests can use a temporary one.
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                    dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), "unity3d", "Farm");
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            set
            {
                dataPath = value;
            }
        }

        // Sends OnApplicationQuit to the active objects and saves PlayerPrefs.
        public static void Quit()
        {
            foreach (GameObject go in Engine.AllObjects().Where(g => g.activeInHierarchy).ToList())
                go.SendMessage("OnApplicationQuit", null);
            PlayerPrefs.Save();
        }
    }

    // Kept in a file in Application.persistentDataPath, one "key=value" a line.
    public static class PlayerPrefs
    {
        /// <summary>
        /// Only int values are kept in this stub, whereas Unity's PlayerPrefs also stores floats
        /// and strings.
        /// </summary>
        static Dictionary<string, int> values;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, int> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = new Dictionary<string, int>();
                    if (File.Exists(loadedFrom))
                    {
                        foreach (string line in File.ReadAllLines(loadedFrom).Where(l => l.Contains("=")))
                            values[line.Substring(0, line.LastIndexOf('='))] = int.Parse(line.Substring(line.LastIndexOf('=') + 1));
                    }
                }
                return values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static int GetInt(string key)
        {
            int value;
            return Values.TryGetValue(key, out value) ? value : 0;
        }

        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void DeleteAll() { Values.Clear(); Save(); }

        public static void Save()
        {
            File.WriteAllLines(FilePath, Values.Select(p => p.Key + "=" + p.Value));
        }
    }

    // What Unity's serializer does to a script's fields: Instantiate's copies, and the values it gives before Awake.
    static class Serializer
    {
        static readonly object Skip = new object();
        static readonly Assembly engine = typeof(Object).Assembly;

        static bool IsSerializedClass(Type t)
        {
            return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t)
                && !typeof(Object).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System", StringComparison.Ordinal);
        }

        // The fields Unity keeps: all of the engine's own, a script's public or [SerializeField] ones.
        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType))
                        continue;
                    if (t.Assembly == engine || f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                        yield return f;
                }
            }
        }

        // Unity never leaves a serialized string, array, list or serializable class null.
        internal static void Fill(object target, int depth = 0)
        {
            if (depth > 7 || target.GetType().Assembly == engine)
                return;
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                Type t = f.FieldType;
                object value = f.GetValue(target);
                if (value == null)
                {
                    if (t == typeof(string))
                        value = "";
                    else if (t.IsArray && t.GetArrayRank() == 1)
                        value = Array.CreateInstance(t.GetElementType(), 0);
                    else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                        value = Activator.CreateInstance(t);
                    else if (IsSerializedClass(t))
                        value = New(t);
                    f.SetValue(target, value);
                }
                if (value != null && IsSerializedClass(t))
                    Fill(value, depth + 1);
                else if (value is Array && IsSerializedClass(t.GetElementType()))
                {
                    foreach (object element in (Array)value)
                    {
                        if (element != null)
                            Fill(element, depth + 1);
                    }
                }
            }
        }

        static object New(Type t)
        {
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
        }

        internal static Object Clone(Object original, Transform parent, Vector3? position = null, Quaternion? rotation = null)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(source, map);
            copy.name = source.name + "(Clone)";
            copy.SetActiveQuietly(false);
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
            {
                if (pair.Key is Component)
                    CopyFields(pair.Key, pair.Value, map);
            }
            if (parent != null)
                copy.transform.SetParent(parent, false);
            if (position.HasValue)
                copy.transform.position = position.Value;
            if (rotation.HasValue)
                copy.transform.rotation = rotation.Value;
            copy.SetActive(source.activeSelf);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.SetActiveQuietly(source.activeSelf);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component component in source.components.Skip(1))
            {
                Component c = (Component)Activator.CreateInstance(component.GetType(), true);
                c.Attach(copy);
                copy.components.Add(c);
                map[component] = c;
            }
            foreach (Transform child in source.transform.children)
                CloneTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
            {
                object value = CopyValue(f.GetValue(from), map);
                if (value != Skip)
                    f.SetValue(to, value);
            }
            if (from is Behaviour)
                ((Behaviour)to).enabled = ((Behaviour)from).enabled;
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value == null || value is string || value.GetType().IsValueType)
                return value;
            Object o = value as Object;
            if (!ReferenceEquals(o, null))
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type t = value.GetType();
            if (t.IsArray && t.GetArrayRank() == 1)
            {
                Array source = (Array)value;
                Array array = Array.CreateInstance(t.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    object element = CopyValue(source.GetValue(i), map);
                    array.SetValue(element == Skip ? null : element, i);
                }
                return array;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object element in (IList)value)
                {
                    object copied = CopyValue(element, map);
                    list.Add(copied == Skip ? null : copied);
                }
                return list;
            }
            if (IsSerializedClass(t))
            {
                object copy = New(t);
                CopyFields(value, copy, map);
                return copy;
            }
            return Skip;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static string activeScene = "";

        public static Scene GetActiveScene()
        {
            return new Scene { name = activeScene };
        }

        // Ends the scene's objects but the DontDestroyOnLoad ones; the host then builds the new scene's objects.
        public static void LoadScene(string sceneName)
        {
            Engine.DestroyScene();
            activeScene = sceneName;
        }
    }
}
