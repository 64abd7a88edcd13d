// Stand-in for Unity's object model: Object, GameObject, Component, Transform, Behaviour, MonoBehaviour.
// A real tree of objects with active state, components, messages called by name, Instantiate and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's object model: every GameObject sits in one static list, components are
    /// attached in order, and activation walks the transform tree, calling Awake, OnEnable and
    /// OnDisable through reflection by method name. Instantiate builds the copy by walking the
    /// source tree and copying component fields through reflection.
    /// </summary>
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSave = 52, HideAndDontSave = 61 }
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        static int nextId = 1;
        readonly int instanceId = nextId++;
        internal bool destroyed;
        string objName = "";
        public virtual string name { get { return objName; } set { objName = value; } }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() { return instanceId; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && destroyed); }
        public override int GetHashCode() { return instanceId; }

        static bool Dead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (ReferenceEquals(b, null)) return a.destroyed;
            if (ReferenceEquals(a, null)) return b.destroyed;
            return false;
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !Dead(o); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (Dead(obj)) return;
            if (t > 0f) Frames.At(Time.time + t, () => Destroy(obj, 0f));
            else Frames.MarkForDestroy(obj);
        }
        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        /// <summary>
        /// allowDestroyingAssets is ignored here, and any live object is destroyed at once; Unity
        /// refuses to destroy an asset unless that flag is true and logs an error instead.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { if (!Dead(obj)) obj.DestroyNow(); }
        public static void DestroyObject(Object obj) { Destroy(obj); }
        internal virtual void DestroyNow() { destroyed = true; }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in GameObject.all.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.components)
                    if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
            }
            return found.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object copy = Instantiate(original);
            Transform t = (copy as GameObject)?.transform ?? (copy as Component)?.transform;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return copy;
        }
        public static Object Instantiate(Object original, Transform parent) { return Instantiate(original, parent, false); }
        /// <summary>
        /// worldPositionStays is ignored in this stub. Clone always copies the source's local
        /// position, rotation and scale under the new parent, which matches Unity only for false;
        /// with true, Unity keeps the source's world position, rotation and scale.
        /// </summary>
        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) return Instantiate(original);
            GameObject clone = Clone(src, parent);
            return original is Component c ? clone.GetComponent(c.GetType()) : (Object)clone;
        }
        public static Object Instantiate(Object original)
        {
            if (Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                var copy = (Object)original.MemberwiseClone();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            // Here the clone goes under the source's parent, while Unity's Instantiate without a
            // parent puts the new object at the scene root.
            GameObject clone = Clone(src, src.transform.parent);
            return original is Component oc ? clone.GetComponent(oc.GetType()) : (Object)clone;
        }

        // Copies a GameObject tree with its components' fields; references inside the tree point at the copies.
        static GameObject Clone(GameObject src, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            GameObject root = CloneTree(src, map);
            root.name = src.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component oc && !(oc is Transform)) CopyFields(oc, (Component)pair.Value, map);
            root.transform.SetParent(parent, false);
            root.transform.localPosition = src.transform.localPosition;
            root.transform.localRotation = src.transform.localRotation;
            root.transform.localScale = src.transform.localScale;
            foreach (var pair in map)
                if (pair.Value is GameObject g) g.AwakeIfActive();
            return root;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { layer = src.layer, tag = src.tag };
            go.selfActive = src.selfActive;
            go.creating = true;
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.CopyLocal(src.transform);
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.transform.children.ToArray())
            {
                GameObject cc = CloneTree(child.gameObject, map);
                cc.transform.SetParent(go.transform, false);
                cc.transform.CopyLocal(child);
            }
            return go;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            // Every instance field is copied, including private ones without SerializeField, and
            // references of types Remap does not copy are shared. Unity's Instantiate copies only
            // serialized fields, so in Unity such a private field keeps its initializer value in
            // the clone but here it gets the source's value.
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!(f.IsInitOnly && f.DeclaringType.Namespace == "UnityEngine")) f.SetValue(to, Remap(f.GetValue(from), map));
            ((Behaviour)(to as Behaviour))?.CopyEnabled(from as Behaviour);
        }

        // Unity serializes references to objects, arrays and lists, and [Serializable] plain classes by value.
        static bool Copied(Type t) { return typeof(Object).IsAssignableFrom(t) || (t.IsClass && t.IsSerializable && t != typeof(string) && !typeof(Delegate).IsAssignableFrom(t)); }
        static object Remap(object v, Dictionary<Object, Object> map, int depth = 0)
        {
            if (v == null || depth > 8) return v;
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : v;
            Type t = v.GetType();
            if (v is Array arr && Copied(t.GetElementType()))
            {
                var copy = (Array)arr.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (v is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object e in list) copy.Add(Remap(e, map, depth + 1));
                return copy;
            }
            if (t.IsClass && t.IsSerializable && t.Namespace?.StartsWith("System") != true && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
            {
                object copy = Activator.CreateInstance(t);
                for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
                    foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        f.SetValue(copy, Remap(f.GetValue(v), map, depth + 1));
                return copy;
            }
            return v;
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool selfActive = true, keepOnLoad, creating, isAsset;
        readonly Transform tr;
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public bool isStatic { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            all.Add(this);
            tr = new Transform();
            Attach(tr);
            foreach (Type t in types) AddComponent(t);
        }

        public Transform transform { get { return tr; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return selfActive; } }
        public bool activeInHierarchy { get { return !destroyed && !isAsset && selfActive && (tr.parent == null || tr.parent.gameObject.activeInHierarchy); } }
        [Obsolete] public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
        public bool CompareTag(string t) { return tag == t; }

        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            bool was = activeInHierarchy;
            selfActive = value;
            bool now = activeInHierarchy;
            if (!was && now) Activated();
            else if (was && !now) Deactivated();
        }

        void Activated()
        {
            foreach (Component c in components.ToArray()) if (c is MonoBehaviour mb && !mb.destroyed) mb.HierarchyActivated();
            foreach (Transform ch in tr.children.ToArray()) if (ch.gameObject.selfActive) ch.gameObject.Activated();
        }
        internal void Deactivated()
        {
            foreach (Component c in components.ToArray()) if (c is MonoBehaviour mb && !mb.destroyed) mb.HierarchyDeactivated();
            foreach (Transform ch in tr.children.ToArray()) if (ch.gameObject.selfActive) ch.gameObject.Deactivated();
        }
        internal void AwakeIfActive()
        {
            creating = false;
            if (!activeInHierarchy) return;
            foreach (Component c in components.ToArray()) if (c is MonoBehaviour mb && !mb.destroyed) mb.HierarchyActivated();
        }

        internal void Attach(Component c) { c.go = this; components.Add(c); }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && GetComponent(req) == null) AddComponent(req);
            // A script with no parameterless constructor still gets created; its constructor runs with default arguments.
            ConstructorInfo ctor = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).OrderBy(k => k.GetParameters().Length).First();
            var c = (Component)ctor.Invoke(ctor.GetParameters().Select(p => p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray());
            Attach(c);
            if (!creating && activeInHierarchy && c is MonoBehaviour mb) mb.HierarchyActivated();
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
        public Component GetComponent(string type) { return components.FirstOrDefault(c => !c.destroyed && (c.GetType().Name == type || c.GetType().FullName == type)); }
        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }
        public Component[] GetComponents(Type type) { return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray(); }
        public void GetComponents<T>(List<T> result) { result.Clear(); result.AddRange(GetComponents<T>()); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
        public Component GetComponentInChildren(Type type, bool includeInactive) { return Descendants(includeInactive).Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Descendants(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray(); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return Descendants(includeInactive).SelectMany(g => g.GetComponents(type)).ToArray(); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { result.Clear(); result.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
        public Component GetComponentInParent(Type type) { for (Transform t = tr; t != null; t = t.parent) { Component c = t.gameObject.GetComponent(type); if (c != null) return c; } return null; }
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (Transform t = tr; t != null; t = t.parent) if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }

        IEnumerable<GameObject> Descendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (Transform ch in tr.children.ToArray())
                foreach (GameObject g in ch.gameObject.Descendants(includeInactive)) yield return g;
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool any = false;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) any |= Messages.Call(mb, methodName, value, true);
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            for (Transform t = tr; t != null; t = t.parent)
                foreach (Component c in t.gameObject.components.ToArray())
                    if (c is MonoBehaviour mb && !mb.destroyed) any |= Messages.Call(mb, methodName, value, true);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            foreach (GameObject g in Descendants(false).ToArray())
                foreach (Component c in g.components.ToArray())
                    if (c is MonoBehaviour mb && !mb.destroyed) any |= Messages.Call(mb, methodName, value, true);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                GameObject r = all.FirstOrDefault(g => !g.destroyed && g.activeInHierarchy && g.tr.parent == null && g.name == parts[0]);
                Transform t = r != null ? r.tr.Find(parts[1]) : null;
                return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
            }
            return all.FirstOrDefault(g => !g.destroyed && g.activeInHierarchy && g.name == name);
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        public static GameObject FindGameObjectWithTag(string tag) { return all.FirstOrDefault(g => !g.destroyed && g.activeInHierarchy && g.tag == tag); }
        public static GameObject[] FindGameObjectsWithTag(string tag) { return all.Where(g => !g.destroyed && g.activeInHierarchy && g.tag == tag).ToArray(); }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            foreach (Transform ch in tr.children.ToArray()) ch.gameObject.DestroyNow();
            bool wasActive = activeInHierarchy;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) mb.Destroying(wasActive);
            foreach (Component c in components) c.destroyed = true;
            destroyed = true;
            tr.DetachFromParent();
            all.Remove(this);
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go?.transform; } }
        public override string name { get { return go != null ? go.name : base.name; } set { if (go != null) go.name = value; else base.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public bool CompareTag(string t) { return go.tag == t; }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public Component GetComponent(string type) { return go.GetComponent(type); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public Component[] GetComponents(Type type) { return go.GetComponents(type); }
        public void GetComponents<T>(List<T> result) { go.GetComponents(result); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return go.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInChildren(Type type) { return go.GetComponentInChildren(type); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return go.GetComponentsInChildren(type, includeInactive); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { go.GetComponentsInChildren(includeInactive, result); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
        public Component GetComponentInParent(Type type) { return go.GetComponentInParent(type); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return go.GetComponentsInParent<T>(includeInactive); }
        public void SendMessage(string methodName) { go.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.SendMessageUpwards(methodName, value, options); }
        public void SendMessageUpwards(string methodName, SendMessageOptions options) { go.SendMessageUpwards(methodName, options); }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.BroadcastMessage(methodName, value, options); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { go.BroadcastMessage(methodName, options); }

        internal override void DestroyNow()
        {
            if (destroyed || go == null) { destroyed = true; return; }
            if (this is Transform) { go.DestroyNow(); return; }
            if (this is MonoBehaviour mb) mb.Destroying(go.activeInHierarchy);
            destroyed = true;
            go.components.Remove(this);
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform par;
        Vector3 lpos, lscale = Vector3.one;
        Quaternion lrot = Quaternion.identity;
        public bool hasChanged { get; set; }

        internal void CopyLocal(Transform t) { lpos = t.lpos; lrot = t.lrot; lscale = t.lscale; }

        public Transform parent { get { return par; } set { SetParent(value, true); } }
        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == this) return;
            Vector3 wp = position; Quaternion wr = rotation; Vector3 ws = lossyScale;
            bool was = gameObject.activeInHierarchy;
            DetachFromParent();
            par = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                Vector3 ps = p != null ? p.lossyScale : Vector3.one;
                lscale = new Vector3(ps.x != 0 ? ws.x / ps.x : ws.x, ps.y != 0 ? ws.y / ps.y : ws.y, ps.z != 0 ? ws.z / ps.z : ws.z);
            }
            bool now = gameObject.activeInHierarchy;
            if (!gameObject.creating)
            {
                if (!was && now) gameObject.AwakeIfActive();
                else if (was && !now) gameObject.Deactivated();
            }
            hasChanged = true;
        }
        internal void DetachFromParent() { if (par != null) par.children.Remove(this); par = null; }

        public Transform root { get { Transform t = this; while (t.par != null) t = t.par; return t; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
        public int GetSiblingIndex() { return par != null ? par.children.IndexOf(this) : 0; }
        public void SetSiblingIndex(int i) { if (par == null) return; par.children.Remove(this); par.children.Insert(Mathf.Clamp(i, 0, par.children.Count), this); }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { if (par != null) SetSiblingIndex(par.children.Count); }
        public void DetachChildren() { foreach (Transform c in children.ToArray()) c.SetParent(null); }
        public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.par) if (t == p) return true; return false; }
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
        public Transform FindChild(string path) { return Find(path); }

        public Vector3 localPosition { get { return lpos; } set { lpos = value; hasChanged = true; } }
        public Quaternion localRotation { get { return lrot; } set { lrot = value; hasChanged = true; } }
        public Vector3 localScale { get { return lscale; } set { lscale = value; hasChanged = true; } }
        public Vector3 localEulerAngles { get { return lrot.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
        public Vector3 position
        {
            get { return par != null ? par.TransformPoint(lpos) : lpos; }
            set { localPosition = par != null ? par.InverseTransformPoint(value) : value; }
        }
        public Quaternion rotation
        {
            get { return par != null ? par.rotation * lrot : lrot; }
            set { localRotation = par != null ? Quaternion.Inverse(par.rotation) * value : value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return par != null ? Vector3.Scale(par.lossyScale, lscale) : lscale; } }
        public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.LookRotation(Vector3.Cross(value, Vector3.forward) == Vector3.zero ? Vector3.forward : Vector3.forward, value); } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
        public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(rotation) * (p - position), s = lossyScale;
            return new Vector3(s.x != 0 ? v.x / s.x : v.x, s.y != 0 ? v.y / s.y : v.y, s.z != 0 ? v.z / s.z : v.z);
        }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
        public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
        public Vector3 TransformVector(Vector3 v) { return rotation * Vector3.Scale(lossyScale, v); }
        public void Translate(Vector3 d) { Translate(d, Space.Self); }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
        public void Translate(Vector3 d, Space space) { position += space == Space.Self ? TransformDirection(d) : d; }
        public void Rotate(Vector3 euler) { Rotate(euler, Space.Self); }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
        public void Rotate(Vector3 euler, Space space)
        {
            Quaternion q = Quaternion.Euler(euler);
            if (space == Space.Self) localRotation = lrot * q; else rotation = q * rotation;
        }
        public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }
        public void Rotate(Vector3 axis, float angle, Space space)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            if (space == Space.Self) localRotation = lrot * q; else rotation = q * rotation;
        }
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
        public void LookAt(Transform target) { LookAt(target.position); }
        public void LookAt(Vector3 worldPosition) { rotation = Quaternion.LookRotation(worldPosition - position); }
    }

    public enum Space { World, Self }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        internal void CopyEnabled(Behaviour from) { if (from != null) isEnabled = from.isEnabled; }
        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (this is MonoBehaviour mb) mb.EnabledChanged();
            }
        }
        public bool isActiveAndEnabled { get { return isEnabled && go != null && go.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, onEnableCalled;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        public bool useGUILayout { get; set; } = true;

        internal void HierarchyActivated()
        {
            if (!awoken)
            {
                awoken = true;
                Frames.Register(this);
                Messages.Call(this, "Awake");
                if (destroyed) return;
            }
            if (enabled && !onEnableCalled) { onEnableCalled = true; Messages.Call(this, "OnEnable"); }
        }
        internal void HierarchyDeactivated()
        {
            if (onEnableCalled) { onEnableCalled = false; Messages.Call(this, "OnDisable"); }
            StopAllCoroutines();
        }
        internal void EnabledChanged()
        {
            if (go == null || !go.activeInHierarchy || !awoken) return;
            if (enabled && !onEnableCalled) { onEnableCalled = true; Messages.Call(this, "OnEnable"); }
            else if (!enabled && onEnableCalled) { onEnableCalled = false; Messages.Call(this, "OnDisable"); }
        }
        internal void Destroying(bool wasActive)
        {
            if (onEnableCalled) { onEnableCalled = false; Messages.Call(this, "OnDisable"); }
            StopAllCoroutines();
            Frames.CancelInvokes(this, null);
            if (awoken) Messages.Call(this, "OnDestroy");
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (go == null || !go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return new Coroutine(this, routine) { done = true };
            }
            var co = new Coroutine(this, routine);
            coroutines.Add(co);
            co.Step();
            return co;
        }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Messages.Find(GetType(), methodName);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null);
            Coroutine co = StartCoroutine(routine);
            if (co != null) co.methodName = methodName;
            return co;
        }
        public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopCoroutine(IEnumerator routine) { foreach (Coroutine c in coroutines.ToArray()) if (c.Runs(routine)) c.Stop(); }
        public void StopCoroutine(string methodName) { foreach (Coroutine c in coroutines.ToArray()) if (c.methodName == methodName) c.Stop(); }
        public void StopAllCoroutines() { foreach (Coroutine c in coroutines.ToArray()) c.Stop(); }

        public void Invoke(string methodName, float time) { Frames.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Frames.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Frames.CancelInvokes(this, null); }
        public void CancelInvoke(string methodName) { Frames.CancelInvokes(this, methodName); }
        public bool IsInvoking() { return Frames.IsInvoking(this, null); }
        public bool IsInvoking(string methodName) { return Frames.IsInvoking(this, methodName); }
        public static void print(object message) { Debug.Log(message); }
    }

    // Finds and calls the messages that Unity calls by name (Awake, Start, Update, ...), public or not.
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition)
                    .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return cache[(type, name)] = m;
        }
        internal static bool Has(MonoBehaviour mb, string name) { return Find(mb.GetType(), name) != null; }
        internal static bool Call(MonoBehaviour mb, string name, object arg = null, bool withArg = false)
        {
            MethodInfo m = Find(mb.GetType(), name);
            if (m == null) return false;
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            try
            {
                object r = m.Invoke(mb, args);
                if (r is IEnumerator e && mb.gameObject != null && mb.gameObject.activeInHierarchy) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
            return true;
        }
    }
}
