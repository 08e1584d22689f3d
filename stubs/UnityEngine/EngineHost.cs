// Stands in for the Unity player loop (stand-in only, no Unity counterpart): the host's side that runs frames, life-cycle messages, coroutines, Invoke, Instantiate/Destroy and the prefab registry.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>
        /// Game time does not follow real time here: after each Frame the clock gains FrameStep
        /// times Time.timeScale, so at the default step 30 frames make one second.
        /// </summary>
        const float DefaultFrameStep = 1f / 30f;
        static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<Invocation> s_invocations = new List<Invocation>();
        static readonly List<KeyValuePair<Object, double>> s_laterDestroys = new List<KeyValuePair<Object, double>>();
        static readonly List<GameObject> s_pendingDetach = new List<GameObject>();
        static readonly Dictionary<(Type, string), MethodInfo> s_messages = new Dictionary<(Type, string), MethodInfo>();
        static string s_persistentDataPath;
        static bool s_inFrame, s_inEndOfFrame;

        public static float FrameStep { get; set; } = DefaultFrameStep;

        public static string PersistentDataPath
        {
            get
            {
                string path = s_persistentDataPath ?? Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "puzzle-cafe");
                Directory.CreateDirectory(path);
                return path;
            }
            set { s_persistentDataPath = value; }
        }

        // One frame: pending Start()s, Update() of active and enabled behaviours, due Invokes, coroutines, end-of-frame waits, due destroys; then the clock moves on.
        public static void Frame()
        {
            Time.s_frameCount++;
            s_inFrame = true;
            try
            {
                foreach (MonoBehaviour behaviour in Behaviours())
                {
                    if (behaviour.m_started || !behaviour.m_awoken || !behaviour.isActiveAndEnabled) continue;
                    behaviour.m_started = true;
                    if (Send(behaviour, "Start") is IEnumerator routine) StartCoroutine(behaviour, routine, "Start");
                }
                // Unlike Unity, FixedUpdate runs exactly once per frame rather than on its own
                // fixed clock.
                foreach (string message in new[] { "FixedUpdate", "Update", "LateUpdate" })
                    foreach (MonoBehaviour behaviour in Behaviours())
                        if (behaviour.m_started && behaviour.isActiveAndEnabled) Send(behaviour, message);
                foreach (Invocation invocation in s_invocations.ToArray())
                {
                    // The 1e-5 slack keeps float rounding in the summed steps from delaying an
                    // Invoke by a frame. Invoke(m, 0.1f) made at clock 0 fires on the fourth
                    // frame, whose clock is three steps of 1/30.
                    if (invocation.m_due > Time.s_time + 1e-5) continue;
                    s_invocations.Remove(invocation);
                    Send(invocation.m_owner, invocation.m_methodName);
                }
                // Coroutines resume after LateUpdate here, whereas Unity resumes yield null and
                // WaitForSeconds before LateUpdate.
                foreach (Coroutine coroutine in s_coroutines.ToArray())
                    if (!coroutine.m_endOfFrame && IsReady(coroutine)) Step(coroutine);
                s_inEndOfFrame = true;
                foreach (Coroutine coroutine in s_coroutines.ToArray())
                    if (coroutine.m_endOfFrame && IsReady(coroutine)) Step(coroutine);
                foreach (KeyValuePair<Object, double> later in s_laterDestroys.ToArray())
                {
                    if (later.Value > Time.s_time + 1e-5) continue;
                    s_laterDestroys.Remove(later);
                    Object.Destroy(later.Key);
                }
                // An object destroyed without immediate leaves its parent's child list only here,
                // so the rest of the frame still finds it under its parent.
                foreach (GameObject go in s_pendingDetach) go.transform.m_parent?.m_children.Remove(go.transform);
                s_pendingDetach.Clear();
            }
            finally
            {
                s_inFrame = s_inEndOfFrame = false;
                Time.s_time += FrameStep * Time.timeScale;
            }
        }

        // The player leaves the app (true) or comes back to it (false): OnApplicationPause to every behaviour.
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour behaviour in Behaviours())
                if (behaviour.m_awoken) Send(behaviour, "OnApplicationPause", paused);
        }

        // The app closes: OnApplicationQuit to every behaviour.
        public static void Quit()
        {
            foreach (MonoBehaviour behaviour in Behaviours())
                if (behaviour.m_awoken) Send(behaviour, "OnApplicationQuit");
        }

        public static int RunFrames(int maxFrames, Func<bool> until = null)
        {
            int frames = 0;
            while (frames < maxFrames && (until == null || !until()))
            {
                Frame();
                frames++;
            }
            return frames;
        }

        // A blank placeholder asset named after the path's last segment, its serialized references filled as a loaded prefab's are; it gets no messages until Instantiate copies it into the scene.
        public static GameObject RegisterPrefab(string resourcesPath, params Type[] components)
        {
            var prefab = new GameObject(resourcesPath.Split('/').Last(), true);
            foreach (Type type in components) prefab.AddComponent(type);
            foreach (Component component in prefab.m_components.ToArray()) Fill(prefab, component, 0);
            s_prefabs[resourcesPath] = prefab;
            return prefab;
        }

        const int FillDepth = 4;

        // Unity loads no prefab with an empty serialized reference: each points at one of the prefab's own objects, an asset or an instance of a [Serializable] class.
        // So each unset public or [SerializeField] field gets a blank child object (a UI object under a UI object, carrying the field's component, filled alike), a blank asset, or a filled instance; lists and arrays stay.
        static void Fill(GameObject owner, object target, int depth)
        {
            for (Type type = target.GetType(); type != null && type != typeof(object); type = type.BaseType)
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Fields Unity would not serialize are skipped: readonly fields,
                    // [NonSerialized] fields, and non-public fields without [SerializeField].
                    if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false) || !(field.IsPublic || field.IsDefined(typeof(SerializeField), false))) continue;
                    object value = field.GetValue(target);
                    if (value is Object asset ? asset != null : value != null)
                    {
                        if (IsPlainSerializable(value.GetType()) && depth < FillDepth) Fill(owner, value, depth + 1);
                        continue;
                    }
                    value = Blank(owner, field.FieldType, field.Name, depth);
                    if (value != null) field.SetValue(target, value);
                }
        }

        static bool IsPlainSerializable(Type type)
        {
            return type.IsClass && !type.IsArray && type.Assembly != typeof(object).Assembly && !typeof(Object).IsAssignableFrom(type) && type.IsDefined(typeof(SerializableAttribute), false);
        }

        static object Blank(GameObject owner, Type type, string name, int depth)
        {
            if (type.IsAbstract || depth >= FillDepth) return null;
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var child = new GameObject(name, true);
                child.transform.SetParent(owner.transform, false);
                if (owner.transform is RectTransform) child.AddComponent<RectTransform>();
                if (type == typeof(GameObject)) return child;
                Component component = child.AddComponent(type);
                foreach (Component part in child.m_components.ToArray()) Fill(child, part, depth + 1);
                return component;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                var blank = (Object)NewInstance(type);
                blank.name = name;
                return blank;
            }
            if (!IsPlainSerializable(type)) return null;
            object instance = NewInstance(type);
            Fill(owner, instance, depth + 1);
            return instance;
        }

        /// <summary>
        /// This has no Unity counterpart. It marks every scene object destroyed, forgets prefabs,
        /// coroutines, Invokes and pending destroys, and puts back the clock, PlayerPrefs, screen
        /// size and loaded level.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in s_objects)
            {
                go.m_destroyed = true;
                foreach (Component component in go.m_components) component.m_destroyed = true;
            }
            s_objects.Clear();
            s_prefabs.Clear();
            s_coroutines.Clear();
            s_invocations.Clear();
            s_laterDestroys.Clear();
            s_pendingDetach.Clear();
            PlayerPrefs.s_values = null;
            Time.s_time = 0;
            Time.s_frameCount = 0;
            Time.timeScale = 1f;
            FrameStep = DefaultFrameStep;
            Application.Reset();
            Screen.width = Screen.DefaultWidth;
            Screen.height = Screen.DefaultHeight;
        }

        internal static GameObject LoadPrefab(string path)
        {
            GameObject prefab;
            return path != null && s_prefabs.TryGetValue(path, out prefab) ? prefab : null;
        }

        internal static void AddToScene(GameObject go) { s_objects.Add(go); }

        internal static IEnumerable<GameObject> SceneObjects() { return s_objects.ToArray(); }

        static MonoBehaviour[] Behaviours() { return s_objects.SelectMany(go => go.m_components.OfType<MonoBehaviour>()).ToArray(); }

        // ---- messages and the life cycle ----

        // Calls a message method (public or not, declared on the class or a base) with no argument or with `value`; returns what it returned.
        internal static object Send(MonoBehaviour target, string methodName, object value = null)
        {
            MethodInfo method;
            var key = (target.GetType(), methodName);
            // Lookups are cached per type and name, misses included. Among methods of the same
            // name, the one with the fewest parameters wins, so Foo() is chosen over Foo(bool).
            if (!s_messages.TryGetValue(key, out method))
            {
                for (Type type = target.GetType(); type != null && method == null; type = type.BaseType)
                    method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == methodName && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition).OrderBy(m => m.GetParameters().Length).FirstOrDefault();
                s_messages[key] = method;
            }
            if (method == null) return null;
            try
            {
                ParameterInfo[] parameters = method.GetParameters();
                // A one-parameter method given no value gets null, or the default of a value-type
                // parameter, for example false for bool.
                return method.Invoke(target, parameters.Length == 0 ? null : new[] { value ?? (parameters[0].ParameterType.IsValueType ? Activator.CreateInstance(parameters[0].ParameterType) : null) });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        // Brings a behaviour's Awake / OnEnable / OnDisable up to date with its object's active state and its enabled flag.
        internal static void Refresh(MonoBehaviour behaviour)
        {
            if (behaviour.m_destroyed || behaviour.m_gameObject.m_isAsset) return;
            if (!behaviour.m_awoken && behaviour.m_gameObject.activeInHierarchy)
            {
                behaviour.m_awoken = true;
                Send(behaviour, "Awake");
            }
            bool live = behaviour.m_awoken && behaviour.isActiveAndEnabled;
            if (live == behaviour.m_live) return;
            behaviour.m_live = live;
            Send(behaviour, live ? "OnEnable" : "OnDisable");
        }

        internal static void RefreshHierarchy(GameObject root)
        {
            if (root.m_isAsset) return;
            foreach (GameObject go in root.Descendants(true))
                foreach (MonoBehaviour behaviour in go.m_components.OfType<MonoBehaviour>().ToArray())
                {
                    Refresh(behaviour);
                    if (!go.activeInHierarchy) StopCoroutines(behaviour, c => true);
                }
        }

        // ---- Destroy ----

        internal static void Destroy(Object obj, bool immediate)
        {
            if ((object)obj == null || obj.m_destroyed) return;
            if (obj is GameObject go)
            {
                if (go.m_isAsset) { Debug.LogError("Destroying assets is not permitted: " + go.name); return; }
                // Unity delays a plain Destroy until after the current Update loop. Here OnDisable
                // and OnDestroy are sent and the whole tree counts as destroyed at once; only
                // leaving the parent's child list waits for the frame's end, unless immediate.
                foreach (GameObject part in go.Descendants(true).Where(part => !part.m_destroyed).ToArray())
                {
                    foreach (Component component in part.m_components.ToArray()) DestroyComponent(component);
                    part.m_destroyed = true;
                    s_objects.Remove(part);
                }
                if (immediate) go.transform.m_parent?.m_children.Remove(go.transform);
                else s_pendingDetach.Add(go);
            }
            else if (obj is Transform) Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
            else if (obj is Component component)
            {
                DestroyComponent(component);
                component.m_gameObject.m_components.Remove(component);
            }
            else obj.m_destroyed = true;
        }

        static void DestroyComponent(Component component)
        {
            var behaviour = component as MonoBehaviour;
            if (behaviour != null && behaviour.m_live)
            {
                behaviour.m_live = false;
                Send(behaviour, "OnDisable");
            }
            if (behaviour != null && behaviour.m_awoken) Send(behaviour, "OnDestroy");
            component.m_destroyed = true;
            if (behaviour == null) return;
            StopCoroutines(behaviour, c => true);
            CancelInvoke(behaviour, null);
        }

        /// <summary>
        /// The due time is checked only in the frame-end pass, so even a zero delay waits until the
        /// end of the current or next Frame.
        /// </summary>
        internal static void DestroyLater(Object obj, float delay) { s_laterDestroys.Add(new KeyValuePair<Object, double>(obj, Time.s_time + delay)); }

        // ---- Instantiate ----

        // Deep-copies a GameObject tree (or the tree of a component's GameObject) with the serialized field values of its components;
        // references into the original tree are pointed at the copies. The copy joins the scene and gets Awake/OnEnable.
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if ((object)original == null || original.m_destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (!(original is GameObject) && !(original is Component))
            {
                object copy = NewInstance(original.GetType());
                CopyFields(original, copy, map, 0);
                ((Object)copy).name = original.name + "(Clone)";
                return (Object)copy;
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            GameObject root = CopyNode(source, null, map);
            foreach (KeyValuePair<object, object> pair in map.ToArray())
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map, 0);
            root.name = source.name + "(Clone)";
            Transform rootTransform = root.transform;
            if (parent == null || worldPositionStays)
            {
                rootTransform.position = source.transform.position;
                rootTransform.rotation = source.transform.rotation;
            }
            if (parent != null) rootTransform.SetParent(parent, worldPositionStays);
            if (position.HasValue) rootTransform.position = position.Value;
            if (rotation.HasValue) rootTransform.rotation = rotation.Value;
            foreach (GameObject go in map.Values.OfType<GameObject>())
            {
                go.m_isAsset = false;
                AddToScene(go);
            }
            RefreshHierarchy(root);
            return (Object)map[original];
        }

        static GameObject CopyNode(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name, true) { tag = source.tag, layer = source.layer, hideFlags = source.hideFlags, m_activeSelf = source.m_activeSelf };
            if (source.transform is RectTransform) copy.m_components[0] = new RectTransform { m_gameObject = copy };
            map[source] = copy;
            map[source.transform] = copy.transform;
            // Skip(1) passes over component 0, the transform, which the new GameObject already
            // has.
            foreach (Component component in source.m_components.Skip(1).Where(c => !c.m_destroyed))
            {
                var componentCopy = (Component)Activator.CreateInstance(component.GetType(), true);
                componentCopy.m_gameObject = copy;
                copy.m_components.Add(componentCopy);
                map[component] = componentCopy;
            }
            if (parent != null)
            {
                copy.transform.m_parent = parent;
                parent.m_children.Add(copy.transform);
            }
            foreach (Transform child in source.transform.m_children.Where(t => !t.m_destroyed)) CopyNode(child.gameObject, copy.transform, map);
            return copy;
        }

        static readonly object Skip = new object();

        // Engine classes copy all their fields except [NonSerialized]; the project's classes copy what Unity serializes: public or [SerializeField], not readonly.
        static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
        {
            for (Type type = source.GetType(); type != null && type != typeof(object); type = type.BaseType)
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    bool engine = type.Assembly == typeof(EngineHost).Assembly;
                    if (!engine && (field.IsInitOnly || !(field.IsPublic || field.IsDefined(typeof(SerializeField), false)))) continue;
                    object value = CopyValue(field.GetValue(source), map, depth);
                    if (value != Skip) field.SetValue(target, value);
                }
        }

        static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null) return null;
            object mapped;
            if (value is Object) return map.TryGetValue(value, out mapped) ? mapped : value;
            Type type = value.GetType();
            // Every struct is copied whole here, where Unity keeps only [Serializable] ones, and
            // references held inside a struct are not pointed at the copies.
            if (type.IsPrimitive || type.IsEnum || value is string || type.IsValueType) return value;
            if (!IsSerializable(type) || depth > 10) return Skip;
            if (value is Array array)
            {
                Array arrayCopy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object element = CopyValue(array.GetValue(i), map, depth + 1);
                    arrayCopy.SetValue(element == Skip ? null : element, i);
                }
                return arrayCopy;
            }
            if (value is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var listCopy = (IList)Activator.CreateInstance(type);
                foreach (object item in list)
                {
                    object element = CopyValue(item, map, depth + 1);
                    listCopy.Add(element == Skip ? null : element);
                }
                return listCopy;
            }
            object copy = NewInstance(type);
            CopyFields(value, copy, map, depth + 1);
            return copy;
        }

        static bool IsSerializable(Type type)
        {
            if (type.IsArray) return IsSerializable(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(type.GetGenericArguments()[0]);
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return true;
            if (typeof(Delegate).IsAssignableFrom(type) || type.IsInterface || type.Assembly == typeof(object).Assembly) return false;
            return type.IsValueType || type.IsDefined(typeof(SerializableAttribute), false) || type.Assembly == typeof(EngineHost).Assembly;
        }

        static object NewInstance(Type type)
        {
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (owner.m_destroyed || owner.m_gameObject.m_isAsset || !owner.m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine { m_owner = owner, m_root = routine, m_methodName = methodName };
            coroutine.m_stack.Push(routine);
            s_coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine coroutine in s_coroutines.ToArray())
                if (coroutine.m_owner == (object)owner && match(coroutine)) Finish(coroutine);
        }

        static void Finish(Coroutine coroutine)
        {
            coroutine.m_done = true;
            s_coroutines.Remove(coroutine);
        }

        static bool IsReady(Coroutine coroutine)
        {
            if (coroutine.m_done) return false;
            MonoBehaviour owner = coroutine.m_owner;
            if (owner.m_destroyed || !owner.m_gameObject.activeInHierarchy)
            {
                Finish(coroutine);
                return false;
            }
            // yield null waits for the next frame. WaitForSeconds also waits for a clock within
            // 1e-5 of its end, and a yielded Coroutine waits until that one is done.
            return Time.s_frameCount >= coroutine.m_resumeFrame && Time.s_time + 1e-5 >= coroutine.m_resumeTime && (coroutine.m_waitFor == null || coroutine.m_waitFor.m_done);
        }

        // Runs the innermost enumerator up to its next yield and turns what it yields into the next wait; a yielded IEnumerator runs as a child.
        static void Step(Coroutine coroutine)
        {
            while (!coroutine.m_done)
            {
                IEnumerator top = coroutine.m_stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(coroutine);
                    return;
                }
                if (coroutine.m_done) return;
                if (!moved)
                {
                    coroutine.m_stack.Pop();
                    if (coroutine.m_stack.Count == 0) Finish(coroutine);
                    continue;
                }
                object yielded = top.Current;
                // A yielded IEnumerator runs inline at once, and when it ends the parent goes on
                // in the same step without waiting a frame.
                if (yielded is IEnumerator nested)
                {
                    coroutine.m_stack.Push(nested);
                    continue;
                }
                coroutine.m_resumeFrame = Time.s_frameCount + 1;
                coroutine.m_resumeTime = 0;
                coroutine.m_waitFor = yielded as Coroutine;
                coroutine.m_endOfFrame = yielded is WaitForEndOfFrame;
                if (yielded is WaitForSeconds wait) coroutine.m_resumeTime = Time.s_time + wait.m_seconds;
                // WaitForEndOfFrame yielded before this frame's end-of-frame pass resumes in that
                // pass. Yielded during that pass or outside a frame, it resumes at the next
                // frame's end.
                if (coroutine.m_endOfFrame && s_inFrame && !s_inEndOfFrame) coroutine.m_resumeFrame = Time.s_frameCount;
                return;
            }
        }

        // ---- Invoke ----

        sealed class Invocation
        {
            public MonoBehaviour m_owner;
            public string m_methodName;
            public double m_due;
        }

        internal static void Invoke(MonoBehaviour owner, string methodName, float time)
        {
            // The call is due at the current clock plus time. With time 0 during Start or Update,
            // it fires in the same frame's Invoke pass.
            s_invocations.Add(new Invocation { m_owner = owner, m_methodName = methodName, m_due = Time.s_time + time });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string methodName)
        {
            s_invocations.RemoveAll(i => i.m_owner == (object)owner && (methodName == null || i.m_methodName == methodName));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string methodName)
        {
            return s_invocations.Any(i => i.m_owner == (object)owner && (methodName == null || i.m_methodName == methodName));
        }
    }
}
