// Stand-in for the Unity player loop: scenes registered by the start, frames with a simulated
// clock (Awake, Start, FixedUpdate, Update, coroutines, LateUpdate, OnGUI, end-of-frame
// destroys and level loads), SendMessage dispatch and Instantiate's cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static class Runtime
    {
        /// <summary>
        /// Every frame advances the clock by exactly this, unlike Unity, where deltaTime follows
        /// real elapsed time.
        /// </summary>
        public const float FrameTime = 1f / 30f;
        public const float FixedStep = 0.02f;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Component> toAwake = new List<Component>();
        static readonly List<Component> toStart = new List<Component>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
        static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        static int pendingLevel = -1;
        static bool templates;
        internal static int currentLevel = -1;
        internal static float time, fixedTime, levelLoadTime;
        internal static int frameCount;

        // Building a scene or a template defers Awake until the build is done, as a scene's
        // saved objects get their inspector values before Awake.
        public static bool Building { get; private set; }

        class Routine
        {
            public MonoBehaviour owner;
            public Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public Coroutine handle = new Coroutine();
            public object waitingOn;
            public float wakeAt;
        }

        public static void RegisterScene(string name, Action build) { scenes.Add(new KeyValuePair<string, Action>(name, build)); }
        public static int SceneCount { get { return scenes.Count; } }
        internal static int SceneIndex(string name) { return scenes.FindIndex(s => s.Key == name); }
        internal static string SceneName(int i) { return i >= 0 && i < scenes.Count ? scenes[i].Key : ""; }
        internal static void RequestLevel(int index) { if (index >= 0 && index < scenes.Count) pendingLevel = index; }
        internal static bool LevelPending { get { return pendingLevel >= 0; } }

        /// Loads the scene now: everything but DontDestroyOnLoad objects goes, the scene's build runs.
        public static void LoadScene(int index)
        {
            pendingLevel = -1;
            foreach (GameObject go in objects.ToArray())
                if (!go.transform.root.gameObject.keptOnLoad) DestroyNow(go);
            currentLevel = index;
            levelLoadTime = time;
            Build(scenes[index].Value);
        }

        /// Runs build with Awake deferred, then awakes what it made.
        public static void Build(Action build)
        {
            bool was = Building;
            Building = true;
            try { build(); }
            finally { Building = was; }
            if (!was) AwakePending();
        }

        /// Makes a template (a prefab) from what build returns: it runs nothing until instantiated.
        public static GameObject Prefab(Func<GameObject> build)
        {
            bool was = templates;
            templates = true;
            int first = objects.Count;
            GameObject root;
            bool building = Building;
            Building = true;
            try { root = build(); }
            finally { templates = was; Building = building; }
            foreach (GameObject go in objects.GetRange(first, objects.Count - first)) go.isTemplate = true;
            objects.RemoveRange(first, objects.Count - first);
            toAwake.RemoveAll(c => c.gameObject.isTemplate);
            return root;
        }

        internal static void Register(GameObject go) { go.isTemplate = templates; objects.Add(go); go.scene = currentLevel; }
        internal static IEnumerable<GameObject> LiveObjects()
        {
            foreach (GameObject go in objects.ToArray()) if (!go.destroyed) yield return go;
        }

        internal static void Added(Component c)
        {
            if (c.gameObject.isTemplate) return;
            if (Building) toAwake.Add(c);
            else Awake(c);
        }

        static void AwakePending()
        {
            Component[] pending = toAwake.ToArray();
            toAwake.Clear();
            foreach (Component c in pending) Awake(c);
        }

        static void Awake(Component c)
        {
            if (!(c is MonoBehaviour)) return;
            Call(c, "Awake");
            toStart.Add(c);
        }

        internal static Type TypeNamed(string name)
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = a.GetType(name) ?? a.GetType("UnityEngine." + name);
                if (t != null && typeof(Component).IsAssignableFrom(t)) return t;
            }
            throw new ArgumentException("no component type " + name);
        }

        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        internal static MethodInfo MethodNamed(Type type, string name, object value)
        {
            MethodInfo zero = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(Any | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) return m;
                    if (ps.Length == 0) zero = m;
                }
            return zero;
        }

        /// Calls a message method the way SendMessage does; true when the object has one.
        internal static bool Invoke(Component c, string method, object value)
        {
            MethodInfo m = MethodNamed(c.GetType(), method, value);
            if (m == null) return false;
            object result;
            try { result = m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return true; }
            if (result is IEnumerator) StartCoroutine((MonoBehaviour)c, (IEnumerator)result);
            return true;
        }

        static void Call(Component c, string method)
        {
            if (c.destroyed) return;
            Invoke(c, method, null);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator e)
        {
            Routine r = new Routine { owner = owner };
            r.stack.Push(e);
            Advance(r);
            if (!r.handle.done) routines.Add(r);
            return r.handle;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Routine r in routines) if (r.owner == (object)owner) r.handle.done = true;
        }

        internal static IEnumerator Delayed(MonoBehaviour owner, string method, float delay)
        {
            yield return new WaitForSeconds(delay);
            Call(owner, method);
        }

        static bool Waiting(Routine r)
        {
            if (r.waitingOn is WaitForSeconds) return time < r.wakeAt;
            if (r.waitingOn is WWW) return !((WWW)r.waitingOn).isDone;
            if (r.waitingOn is Coroutine) return !((Coroutine)r.waitingOn).done;
            // Any other yield value, WaitForEndOfFrame and WaitForFixedUpdate included, waits one
            // frame and resumes after Update, unlike Unity, which resumes those after rendering
            // and after the fixed step.
            return false;
        }

        // Runs the routine until its next yield that has to wait.
        static void Advance(Routine r)
        {
            r.waitingOn = null;
            while (r.stack.Count > 0 && !r.handle.done)
            {
                if (r.owner.destroyed) { r.handle.done = true; break; }
                IEnumerator top = r.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); r.handle.done = true; break; }
                if (!more) { r.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator) { r.stack.Push((IEnumerator)y); continue; }
                r.waitingOn = y;
                if (y is WaitForSeconds) r.wakeAt = time + ((WaitForSeconds)y).seconds;
                return;
            }
            r.handle.done = true;
        }

        static IEnumerable<MonoBehaviour> Behaviours()
        {
            foreach (GameObject go in LiveObjects())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray())
                    {
                        MonoBehaviour b = c as MonoBehaviour;
                        if (b != null && b.enabled && !toStart.Contains(b)) yield return b;
                    }
        }

        /// One frame of the player loop.
        public static void Frame()
        {
            frameCount++;
            time += FrameTime;
            WWW.Settle();
            Time.deltaTime = FrameTime;
            foreach (Component c in toStart.ToArray())
                if (!c.destroyed && c.gameObject.activeInHierarchy && ((Behaviour)c).enabled)
                {
                    toStart.Remove(c);
                    Call(c, "Start");
                }
            Time.deltaTime = FixedStep;
            while (fixedTime + FixedStep <= time)
            {
                fixedTime += FixedStep;
                // Physics steps before FixedUpdate here; Unity calls FixedUpdate first and then
                // steps the physics.
                Physics.Step(FixedStep);
                foreach (MonoBehaviour b in Behaviours()) Call(b, "FixedUpdate");
            }
            Time.deltaTime = FrameTime;
            foreach (MonoBehaviour b in Behaviours()) Call(b, "Update");
            // Routines keep running while their object is deactivated; Unity stops a behaviour's
            // coroutines when its GameObject is deactivated.
            foreach (Routine r in routines.ToArray())
                if (r.handle.done || r.owner.destroyed) routines.Remove(r);
                else if (!Waiting(r)) { Advance(r); if (r.handle.done) routines.Remove(r); }
            foreach (MonoBehaviour b in Behaviours()) Call(b, "LateUpdate");
            GUI.Frame(Behaviours);
            Input.EndFrame();
            EndOfFrame();
        }

        static void EndOfFrame()
        {
            foreach (KeyValuePair<Object, float> d in toDestroy.ToArray())
                if (d.Value <= time) { toDestroy.Remove(d); DestroyNow(d.Key); }
            if (pendingLevel >= 0) LoadScene(pendingLevel);
        }

        internal static void ScheduleDestroy(Object o, float delay) { toDestroy.Add(new KeyValuePair<Object, float>(o, time + delay)); }

        internal static void DestroyNow(Object o)
        {
            if (o == null) return;
            GameObject go = o as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                // Only OnDisable is sent; no OnDestroy is called, unlike Unity, which calls it on
                // destroyed behaviours that had been active.
                foreach (Component c in go.components.ToArray()) Disable(c);
                foreach (Component c in go.components) c.destroyed = true;
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                objects.Remove(go);
            }
            else if (o is Component)
            {
                if (o is Transform) { DestroyNow(((Component)o).gameObject); return; }
                Disable((Component)o);
                ((Component)o).gameObject.components.Remove((Component)o);
            }
            o.destroyed = true;
        }

        // A live behaviour that is destroyed is disabled first, as the engine calls OnDisable.
        static void Disable(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null && b.enabled && !b.gameObject.isTemplate && b.gameObject.activeInHierarchy) Call(b, "OnDisable");
        }

        /// Forgets every object, scene and clock reading: a fresh player.
        public static void Reset()
        {
            objects.Clear(); toAwake.Clear(); toStart.Clear(); routines.Clear(); toDestroy.Clear(); scenes.Clear();
            pendingLevel = -1; currentLevel = -1; time = fixedTime = levelLoadTime = 0; frameCount = 0;
            Input.Reset();
        }
    }

    /// Instantiate: copies a GameObject hierarchy with its components and their field values;
    /// references into the copied hierarchy point at the copies.
    static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.NonPublic | BindingFlags.Instance);

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = Copy(source, null, map);
            foreach (object o in map.Values)
                if (o is Component) Remap(o, map);
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            copy.name = source.name + "(Clone)";
            foreach (object o in map.Values)
                if (o is Component) Runtime.Added((Component)o);
            return (Object)map[original];
        }

        static GameObject Copy(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(source.name);
            go.SetActive(source.activeSelf);
            go.tag = source.tag; go.layer = source.layer;
            map[source] = go;
            go.components.Clear();
            foreach (Component c in source.components)
            {
                // MemberwiseClone copies every field, private and non-serialized ones too, and
                // shares reference-typed values such as lists or non-Object arrays with the
                // original; Unity's Instantiate copies serialized fields only, as fresh values.
                Component cc = (Component)memberwise.Invoke(c, null);
                cc.owner = go;
                if (cc is Transform) ((Transform)cc).ResetChildren();
                go.components.Add(cc);
                map[c] = cc;
            }
            go.transform.ParentRaw = parent;
            foreach (Transform child in source.transform) Copy(child.gameObject, go.transform, map);
            return go;
        }

        static void Remap(object o, Dictionary<object, object> map)
        {
            for (Type t = o.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields | BindingFlags.DeclaredOnly))
                {
                    if (f.Name == "owner" || f.FieldType.IsValueType) continue;
                    object v = f.GetValue(o);
                    object mapped;
                    if (v != null && map.TryGetValue(v, out mapped)) f.SetValue(o, mapped);
                    else if (v is Object[])
                    {
                        Object[] arr = (Object[])((Array)v).Clone();
                        for (int i = 0; i < arr.Length; i++)
                            if (arr[i] != null && map.TryGetValue(arr[i], out mapped)) arr[i] = (Object)mapped;
                        f.SetValue(o, arr);
                    }
                }
        }
    }
}
