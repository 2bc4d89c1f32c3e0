// Stands in for Unity's player: the scene, the lifecycle calls, coroutines, Invoke, Instantiate,
// Destroy, messages and the frame loop. The host (example/) registers a scene builder and runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FRAME_TIME = 1f / 30f;

        static List<GameObject> s_objects = new List<GameObject>();
        static List<GameObject> s_loaded = new List<GameObject>();
        static List<Component> s_pendingStart = new List<Component>();
        static List<CoroutineState> s_coroutines = new List<CoroutineState>();
        static List<KeyValuePair<float, Object>> s_delayedDestroys = new List<KeyValuePair<float, Object>>();
        static List<Object> s_destroyQueue = new List<Object>();
        static List<InvokeState> s_invokes = new List<InvokeState>();
        static Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
        static bool s_loading;
        static bool s_loadPending;
        static AsyncOperation s_loadOperation;

        public static Action SceneBuilder;
        public static string SceneName = "Main";
        public static List<string> Log = new List<string>();
        public static List<string> OpenedUrls = new List<string>();
        public static List<string> Errors = new List<string>();
        public static bool QuitRequested;
        public static int FrameCount;
        internal static string s_guiClick;

        class CoroutineState
        {
            public MonoBehaviour m_owner;
            public IEnumerator m_routine;
            public object m_wait;
            public int m_frame;
            public float m_resumeTime;
            public Coroutine m_handle;
        }

        class InvokeState
        {
            public MonoBehaviour m_owner;
            public string m_method;
            public float m_time;
        }

        // Clears the player's state for a fresh start (tests start the game many times in one process).
        public static void Reset()
        {
            foreach (GameObject go in s_objects.ToArray())
            {
                go.m_destroyed = true;
            }
            s_objects.Clear();
            s_pendingStart.Clear();
            s_coroutines.Clear();
            s_delayedDestroys.Clear();
            s_destroyQueue.Clear();
            s_invokes.Clear();
            Log.Clear();
            OpenedUrls.Clear();
            Errors.Clear();
            QuitRequested = false;
            s_loadPending = false;
            FrameCount = 0;
            Time.Reset();
            Input.Clear();
            AudioListener.volume = 1f;
        }

        internal static void Register(GameObject go)
        {
            go.m_awake = !s_loading;
            s_objects.Add(go);
            if (s_loading)
            {
                s_loaded.Add(go);
            }
        }

        internal static List<GameObject> SceneObjects()
        {
            return s_objects.FindAll(go => !go.m_destroyed && !go.m_isPrefab);
        }

        // Makes an object tree an asset: outside the scene, never updated or found; Instantiate copies it.
        public static GameObject MakePrefab(GameObject go)
        {
            go.m_isPrefab = true;
            s_objects.RemoveAll(o => ReferenceEquals(o, go));
            foreach (Transform child in go.transform.m_children)
            {
                MakePrefab(child.gameObject);
            }
            return go;
        }

        // Destroys the scene and builds it again through the registered builder, as Application.LoadLevel.
        public static void LoadScene()
        {
            // Every root object is destroyed, with no exception for objects that Unity would carry
            // into the new scene through DontDestroyOnLoad.
            foreach (GameObject go in SceneObjects())
            {
                if (go.transform.m_parent == null)
                {
                    DestroyNow(go);
                }
            }
            s_objects.Clear();
            s_coroutines.Clear();
            s_invokes.Clear();
            s_delayedDestroys.Clear();
            s_destroyQueue.Clear();
            s_pendingStart.Clear();
            Time.LevelLoaded();
            s_loading = true;
            try
            {
                SceneBuilder();
            }
            finally
            {
                s_loading = false;
            }
            foreach (GameObject go in s_loaded)
            {
                foreach (Component c in go.m_components)
                {
                    Normalize(c);
                }
            }
            s_loaded.Clear();
            foreach (GameObject go in SceneObjects())
            {
                if (go.transform.m_parent == null && go.activeInHierarchy)
                {
                    ActivationChanged(go, true);
                }
            }
        }

        internal static AsyncOperation RequestLoad()
        {
            s_loadPending = true;
            return s_loadOperation = new AsyncOperation();
        }

        public static void Quit()
        {
            foreach (GameObject go in SceneObjects())
            {
                Send(go, "OnApplicationFocus", false);
                Send(go, "OnApplicationQuit", null);
            }
            QuitRequested = true;
        }

        // Runs one frame of the player loop.
        public static void Frame()
        {
            FrameCount++;
            Time.Advance(FRAME_TIME);
            RunStarts();
            while (Time.StepFixed())
            {
                CallAll("FixedUpdate");
                foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
                {
                    if (!body.isKinematic)
                    {
                        // Only drag and the body's own velocity move it: Physics2D.gravity is
                        // never applied here, whereas Unity accelerates every dynamic body by
                        // gravity times its gravity scale.
                        body.velocity *= 1f / (1f + Time.fixedDeltaTime * body.drag);
                        body.transform.position += (Vector3)(body.velocity * Time.fixedDeltaTime);
                    }
                }
            }
            Time.EndFixed();
            RunStarts();
            CallAll("Update");
            ResumeCoroutines(false);
            RunInvokes();
            CallAll("LateUpdate");
            // OnGUI runs once a frame here; Unity calls it at least twice a frame, once per GUI
            // event such as layout and repaint, with clicks arriving as their own events.
            CallAll("OnGUI");
            s_guiClick = null;
            ResumeCoroutines(true);
            foreach (KeyValuePair<float, Object> d in s_delayedDestroys.ToArray())
            {
                if (d.Key <= Time.time)
                {
                    s_delayedDestroys.Remove(d);
                    s_destroyQueue.Add(d.Value);
                }
            }
            // Objects destroyed from an OnDestroy go in the same frame.
            while (s_destroyQueue.Count > 0)
            {
                Object obj = s_destroyQueue[0];
                s_destroyQueue.RemoveAt(0);
                DestroyNow(obj);
            }
            s_objects.RemoveAll(go => go.m_destroyed);
            Input.EndFrame();
            if (s_loadPending)
            {
                s_loadPending = false;
                LoadScene();
                s_loadOperation.isDone = true;
            }
        }

        public static void ClickGui(string text)
        {
            s_guiClick = text;
        }

        static void RunStarts()
        {
            while (s_pendingStart.Count > 0)
            {
                Component[] pending = s_pendingStart.ToArray();
                s_pendingStart.Clear();
                foreach (Component c in pending)
                {
                    if (!c.m_started && !c.m_destroyed && ((Behaviour)c).enabled && c.gameObject.activeInHierarchy)
                    {
                        c.m_started = true;
                        Call(c, "OnApplicationFocus", true);
                        // Start's return value is dropped, so a Start written as an IEnumerator
                        // never runs its body here, whereas Unity runs such a Start as a
                        // coroutine.
                        Call(c, "Start", null);
                    }
                }
            }
        }

        static void CallAll(string method)
        {
            foreach (GameObject go in s_objects.ToArray())
            {
                if (go.m_destroyed || go.m_isPrefab || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.m_components.ToArray())
                {
                    Behaviour b = c as Behaviour;
                    if (b != null && b.m_started && b.enabled && !b.m_destroyed && go.activeInHierarchy)
                    {
                        Call(b, method, null);
                    }
                }
            }
        }

        // Awake / OnEnable / OnDisable as an object tree becomes active or inactive.
        internal static void ActivationChanged(GameObject go, bool active)
        {
            if (s_loading || go.m_isPrefab)
            {
                return;
            }
            if (active)
            {
                go.m_awake = true;
                foreach (Component c in go.m_components.ToArray())
                {
                    Wake(c);
                }
            }
            else
            {
                foreach (Component c in go.m_components.ToArray())
                {
                    Behaviour b = c as Behaviour;
                    if (b != null && b.m_awoken && b.enabled)
                    {
                        Call(b, "OnDisable", null);
                    }
                }
                s_coroutines.RemoveAll(r => ReferenceEquals(r.m_owner.gameObject, go));
            }
            foreach (Transform child in go.transform.m_children.ToArray())
            {
                if (child.gameObject.m_active)
                {
                    ActivationChanged(child.gameObject, active);
                }
            }
        }

        static void Wake(Component c)
        {
            if (c.m_destroyed || !c.gameObject.activeInHierarchy)
            {
                return;
            }
            if (!c.m_awoken)
            {
                c.m_awoken = true;
                Call(c, "Awake", null);
            }
            Behaviour b = c as Behaviour;
            if (b != null && b.enabled && !c.m_destroyed && c.gameObject.activeInHierarchy)
            {
                Call(b, "OnEnable", null);
                if (!b.m_started)
                {
                    s_pendingStart.Add(b);
                }
            }
        }

        internal static void ComponentAdded(Component c)
        {
            if (!s_loading && !c.gameObject.m_isPrefab && c.gameObject.m_awake)
            {
                Wake(c);
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!b.m_awoken || !b.gameObject.activeInHierarchy || s_loading)
            {
                return;
            }
            if (b.enabled)
            {
                Call(b, "OnEnable", null);
                if (!b.m_started)
                {
                    s_pendingStart.Add(b);
                }
            }
            else
            {
                Call(b, "OnDisable", null);
            }
        }

        //
        // Instantiate: copies the whole tree, pointing references inside it at the copies.
        //
        internal static Object Instantiate(Object original)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CloneTree(source, map);
            foreach (KeyValuePair<object, object> pair in map)
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
                }
            }
            copy.name = source.name + "(Clone)";
            copy.transform.localPosition = source.transform.position;
            copy.transform.localRotation = source.transform.rotation;
            if (copy.m_active)
            {
                ActivationChanged(copy, true);
            }
            return (Object)map[original];
        }

        internal static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            bool active = source.m_active;
            source.m_active = false;
            Object copy = Instantiate(original);
            source.m_active = active;
            GameObject go = copy as GameObject ?? ((Component)copy).gameObject;
            go.transform.position = position;
            go.transform.rotation = rotation;
            go.SetActive(active);
            return copy;
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(source.name);
            go.m_active = source.m_active;
            go.tag = source.tag;
            go.layer = source.layer;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.m_components)
            {
                if (c is Transform || c.m_destroyed)
                {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_gameObject = go;
                go.m_components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.m_children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.m_parent = go.transform;
                go.transform.m_children.Add(childCopy.transform);
            }
            return go;
        }

        static List<FieldInfo> SerializedFields(Type type)
        {
            List<FieldInfo> fields = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Object) && t.Assembly != typeof(object).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = (f.IsPublic && !f.IsNotSerialized) || f.IsDefined(typeof(SerializeField), false);
                    if (serialized && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        fields.Add(f);
                    }
                }
            }
            return fields;
        }

        static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in SerializedFields(type))
            {
                f.SetValue(to, CloneValue(f.GetValue(from), map));
            }
        }

        // As Unity's loader does: serialized strings, arrays and lists are never null.
        static void Normalize(object obj)
        {
            // A null field whose type is a serializable class of the game's own stays null, and a
            // set one is not looked into; Unity's loader always creates such an instance and fills
            // its fields. Here only the items of lists, and of arrays of reference types, are
            // normalized in turn.
            foreach (FieldInfo f in SerializedFields(obj.GetType()))
            {
                Type t = f.FieldType;
                object value = f.GetValue(obj);
                if (value == null && t == typeof(string))
                {
                    f.SetValue(obj, "");
                }
                else if (value == null && t.IsArray)
                {
                    f.SetValue(obj, Array.CreateInstance(t.GetElementType(), 0));
                }
                else if (value == null && typeof(IList).IsAssignableFrom(t) && t.IsGenericType)
                {
                    f.SetValue(obj, Activator.CreateInstance(t));
                }
                else if (value is IList && !(value is Array && t.GetElementType().IsValueType))
                {
                    foreach (object item in (IList)value)
                    {
                        if (item != null && !(item is Object) && !(item is string) && item.GetType().IsSerializable && item.GetType().Assembly != typeof(object).Assembly)
                        {
                            Normalize(item);
                        }
                    }
                }
            }
        }

        static object CloneValue(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string)
            {
                return value;
            }
            object mapped;
            if (value is Object)
            {
                return map.TryGetValue(value, out mapped) ? mapped : value;
            }
            Type t = value.GetType();
            if (t.IsArray)
            {
                Array source = (Array)value;
                Array copy = Array.CreateInstance(t.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    copy.SetValue(CloneValue(source.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList && t.IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                {
                    copy.Add(CloneValue(item, map));
                }
                return copy;
            }
            if (!t.IsValueType && t.IsSerializable && t.Assembly != typeof(object).Assembly)
            {
                object copy = Activator.CreateInstance(t, true);
                CopyFields(value, copy, t, map);
                return copy;
            }
            // Any other reference, such as a Dictionary or HashSet in a public field, is handed
            // over as the same instance, so original and copy share it; Unity does not serialize
            // such types, and its copy keeps the value its own initializer gave.
            return value;
        }

        //
        // Destroy
        //
        internal static void Destroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null))
            {
                return;
            }
            if (t > 0)
            {
                s_delayedDestroys.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
            }
            else
            {
                s_destroyQueue.Add(obj);
            }
        }

        static void DestroyNow(Object obj)
        {
            if (obj.m_destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go == null)
            {
                Component c = (Component)obj;
                Behaviour b = c as Behaviour;
                if (b != null && b.m_awoken && b.enabled && c.gameObject.activeInHierarchy)
                {
                    Call(b, "OnDisable", null);
                }
                if (c.m_awoken)
                {
                    Call(c, "OnDestroy", null);
                }
                c.m_destroyed = true;
                c.gameObject.m_components.RemoveAll(x => ReferenceEquals(x, c));
                ForgetBehaviour(c);
                return;
            }
            if (go.transform.m_parent != null)
            {
                go.transform.m_parent.m_children.RemoveAll(x => ReferenceEquals(x, go.transform));
                go.transform.m_parent = null;
            }
            DestroyTree(go, go.activeInHierarchy);
        }

        static void DestroyTree(GameObject go, bool active)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (active && b != null && b.m_awoken && b.enabled)
                {
                    Call(b, "OnDisable", null);
                }
            }
            foreach (Component c in go.m_components.ToArray())
            {
                if (c.m_awoken)
                {
                    Call(c, "OnDestroy", null);
                }
                c.m_destroyed = true;
                ForgetBehaviour(c);
            }
            go.m_destroyed = true;
            foreach (Transform child in go.transform.m_children.ToArray())
            {
                DestroyTree(child.gameObject, active && child.gameObject.m_active);
            }
        }

        static void ForgetBehaviour(Component c)
        {
            s_coroutines.RemoveAll(r => ReferenceEquals(r.m_owner, c));
            s_invokes.RemoveAll(i => ReferenceEquals(i.m_owner, c));
        }

        //
        // Messages and reflection calls
        //
        internal static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            MethodInfo found;
            if (!s_methods.TryGetValue(key, out found))
            {
                for (Type t = type; t != null && found == null; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name && m.GetParameters().Length <= 1)
                        {
                            found = m;
                            break;
                        }
                    }
                }
                s_methods[key] = found;
            }
            return found;
        }

        // Calls a method by name on the target (private too); exceptions are logged, as Unity does.
        public static object Call(object target, string name, object value)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null)
            {
                return null;
            }
            ParameterInfo[] parameters = m.GetParameters();
            object[] args = parameters.Length == 0 ? null : new object[] { value };
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
            }
            catch (ArgumentException e)
            {
                LogException(e);
            }
            return null;
        }

        internal static void LogException(Exception e)
        {
            Errors.Add(e.ToString());
            Debug.LogError(e.GetType().Name + ": " + e.Message);
        }

        internal static void Send(GameObject go, string method, object value)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.m_components.ToArray())
            {
                if (c is MonoBehaviour && !c.m_destroyed)
                {
                    Call(c, method, value);
                }
            }
        }

        //
        // Coroutines and Invoke
        //
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            CoroutineState state = new CoroutineState();
            state.m_owner = owner;
            state.m_routine = routine;
            state.m_handle = new Coroutine();
            Step(state);
            if (!state.m_handle.m_done && owner.gameObject.activeInHierarchy)
            {
                s_coroutines.Add(state);
            }
            return state.m_handle;
        }

        static void Step(CoroutineState state)
        {
            bool more = false;
            try
            {
                more = state.m_routine.MoveNext();
            }
            catch (Exception e)
            {
                LogException(e);
            }
            if (!more)
            {
                state.m_handle.m_done = true;
                s_coroutines.Remove(state);
                return;
            }
            state.m_wait = state.m_routine.Current;
            state.m_frame = FrameCount;
            WaitForSeconds seconds = state.m_wait as WaitForSeconds;
            if (seconds != null)
            {
                state.m_resumeTime = Time.time + seconds.m_seconds;
            }
        }

        static bool Ready(CoroutineState state, bool endOfFrame)
        {
            object wait = state.m_wait;
            if (wait is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame)
            {
                return false;
            }
            if (wait is WaitForSeconds)
            {
                return Time.time >= state.m_resumeTime;
            }
            if (wait is Coroutine)
            {
                return ((Coroutine)wait).m_done;
            }
            if (wait is AsyncOperation)
            {
                return ((AsyncOperation)wait).isDone;
            }
            return state.m_frame < FrameCount;
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (CoroutineState state in s_coroutines.ToArray())
            {
                if (s_coroutines.Contains(state) && Ready(state, endOfFrame))
                {
                    Step(state);
                }
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            s_coroutines.RemoveAll(r => ReferenceEquals(r.m_owner, owner) && (routine == null || r.m_routine == routine));
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time)
        {
            InvokeState state = new InvokeState();
            state.m_owner = owner;
            state.m_method = method;
            state.m_time = Time.time + time;
            s_invokes.Add(state);
        }

        internal static void CancelInvoke(MonoBehaviour owner)
        {
            s_invokes.RemoveAll(i => ReferenceEquals(i.m_owner, owner));
        }

        static void RunInvokes()
        {
            foreach (InvokeState state in s_invokes.ToArray())
            {
                if (state.m_time <= Time.time && s_invokes.Remove(state) && state.m_owner.gameObject.activeInHierarchy)
                {
                    Call(state.m_owner, state.m_method, null);
                }
            }
        }
    }
}
