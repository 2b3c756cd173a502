// Stand-in for the Unity engine (UnityEngine): objects, components, the scripts' messages,
// coroutines and the frame loop that the host (example/) drives. Not Unity: only what the game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    public string name;
    internal bool destroyed;

    public static implicit operator bool(Object o) => o is not null && !o.destroyed;
    public static bool operator ==(Object a, Object b) => a ? (object)a == b : !b;
    public static bool operator !=(Object a, Object b) => !(a == b);

    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent = null)
    {
        // Fields are copied shallowly here, so a copied script's reference to another part of the
        // original still points at the original. Unity's Instantiate points references inside the
        // cloned hierarchy at the copies.
        var clone = original.Copy(original.name + "(Clone)", parent);
        clone.transform.position = position;
        clone.transform.rotation = rotation;
        Host.Log(clone.name + " made at " + position);
        return clone;
    }

    /// <summary>
    /// Here Destroy acts at once and only on a GameObject with its children. Unity delays
    /// destruction until after the current Update loop and also removes a component passed to it.
    /// </summary>
    public static void Destroy(Object obj) => (obj as GameObject)?.Kill();
}

public sealed class GameObject : Object
{
    internal static List<GameObject> scene = new List<GameObject>();
    internal readonly List<Component> components = new List<Component>();
    public readonly Transform transform;
    public string tag = "Untagged";
    public int layer;
    public bool activeSelf { get; private set; } = true;

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
        scene.Add(this);
    }

    public bool activeInHierarchy => this && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    public T AddComponent<T>() where T : Component, new()
    {
        var c = new T { gameObject = this };
        components.Add(c);
        return c;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    /// <summary>
    /// Unity also sends OnDisable or OnEnable to the object's scripts. Here only a line is logged
    /// and coroutines of objects now inactive end.
    /// </summary>
    public void SetActive(bool value)
    {
        if (activeSelf == value) return;
        activeSelf = value;
        Host.Log(name + (value ? " shown" : " hidden"));
        Host.EndCoroutines();
    }

    public void SendMessage(string methodName) => Host.Send(this, methodName, null, 0);
    public void SendMessage(string methodName, object value) => Host.Send(this, methodName, value, 1);

    public static GameObject Find(string name)
    {
        var path = name.Split('/');
        // Here a first name without '/' matches only a root object, whereas Unity's Find matches
        // an active object of that name at any depth.
        var found = scene.FirstOrDefault(g => g.activeInHierarchy && g.transform.parent == null && g.name == path[0]);
        foreach (var part in path.Skip(1))
            found = found?.transform.children.Select(c => c.gameObject).FirstOrDefault(g => g.activeInHierarchy && g.name == part);
        return found;
    }

    public static GameObject[] FindGameObjectsWithTag(string tag) => scene.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
    public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

    internal IEnumerable<GameObject> Tree() => transform.children.SelectMany(c => c.gameObject.Tree()).Prepend(this);

    internal GameObject Copy(string copyName, Transform parent)
    {
        var copy = new GameObject(copyName) { tag = tag, layer = layer, activeSelf = activeSelf };
        copy.transform.parent = parent;
        copy.transform.localPosition = transform.localPosition;
        copy.transform.localRotation = transform.localRotation;
        foreach (var c in components.Skip(1))
        {
            var n = c.Copy();
            n.gameObject = copy;
            copy.components.Add(n);
        }
        foreach (var child in transform.children.ToList())
            child.gameObject.Copy(child.gameObject.name, copy.transform);
        return copy;
    }

    internal void Kill()
    {
        foreach (var g in Tree().ToList())
        {
            g.destroyed = true;
            g.components.ForEach(c => c.destroyed = true);
            scene.Remove(g);
        }
        transform.parent?.children.Remove(transform);
        Host.EndCoroutines();
    }
}

public class Component : Object
{
    public GameObject gameObject;
    public Transform transform => gameObject.transform;

    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T[] GetComponents<T>() => gameObject.components.OfType<T>().ToArray();
    /// <summary>
    /// This includes components on inactive children. Unity's GetComponentsInChildren with no
    /// argument skips inactive objects.
    /// </summary>
    public T[] GetComponentsInChildren<T>() => gameObject.Tree().SelectMany(g => g.components.OfType<T>()).ToArray();

    public T GetComponentInParent<T>()
    {
        for (var t = transform; t; t = t.parent)
            if (t.GetComponent<T>() is T found) return found;
        return default;
    }

    internal virtual Component Copy() => (Component)MemberwiseClone();
}

public class Behaviour : Component
{
    bool isEnabled = true;

    public bool enabled
    {
        get => isEnabled;
        set
        {
            // Changing enabled sends no OnEnable or OnDisable here, unlike Unity.
            if (isEnabled != value && (this is Renderer || this is UI.RawImage || this is cakeslice.Outline))
                Host.Log($"{gameObject.name} {GetType().Name} {(value ? "enabled" : "disabled")}");
            isEnabled = value;
        }
    }
}

public class MonoBehaviour : Behaviour
{
    internal bool awoken, started;

    public void StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine, null);
    public void StartCoroutine(string methodName, object value = null) =>
        Host.StartCoroutine(this, Host.Call(this, methodName, value, value == null ? 0 : 1) as IEnumerator, methodName);
    public void StopCoroutine(string methodName) => Host.coroutines.RemoveAll(c => c.owner == this && c.name == methodName);
    public void StopAllCoroutines() => Host.coroutines.RemoveAll(c => c.owner == this && c.routine != null);
    public void Invoke(string methodName, float time) =>
        Host.coroutines.Add(new Host.Coroutine { owner = this, method = methodName, frame = Host.frame, time = Time.time + time });

    internal override Component Copy()
    {
        var copy = (MonoBehaviour)base.Copy();
        // Awake waits for the next frame's Wake here, whereas Unity runs Awake on an active clone
        // during Instantiate itself.
        copy.awoken = copy.started = false;
        return copy;
    }
}

public class Transform : Component
{
    Transform parentTransform;
    internal readonly List<Transform> children = new List<Transform>();
    internal Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;

    public Transform parent
    {
        get => parentTransform;
        set
        {
            Vector3 p = position;
            Quaternion r = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
            position = p;
            rotation = r;
        }
    }

    public Vector3 position
    {
        get => parent ? parent.TransformPoint(localPosition) : localPosition;
        set => localPosition = parent ? Quaternion.Inverse(parent.rotation) * (value - parent.position) : value;
    }

    public Quaternion rotation
    {
        get => parent ? parent.rotation * localRotation : localRotation;
        set => localRotation = parent ? Quaternion.Inverse(parent.rotation) * value : value;
    }

    public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
    public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
    public Vector3 forward => rotation * new Vector3(0, 0, 1);
    public Vector3 up => rotation * new Vector3(0, 1, 0);
    public Transform GetChild(int index) => children[index];
    public Vector3 TransformPoint(Vector3 position) => this.position + rotation * position;
}

public class WaitForSeconds
{
    internal readonly float seconds;
    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public class WaitForEndOfFrame { }

public class HideInInspector : Attribute { }

public class HeaderAttribute : Attribute
{
    public HeaderAttribute(string header) { }
}

public class RequireComponent : Attribute
{
    public RequireComponent(Type type) { }
}

/// <summary>
/// The host's side of the stand-in: what Unity's player does around the scripts. The host
/// registers scene builders, makes prefabs, presses buttons (Input) and runs frames.
/// </summary>
public static class Host
{
    internal class Coroutine
    {
        public MonoBehaviour owner;
        public string name, method;
        public IEnumerator routine;
        public int frame;
        public float time;
    }

    public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
    internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
    internal static readonly List<AudioSource> played = new List<AudioSource>();
    static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
    static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
    internal static int frame;
    internal static bool inFrame, quiet;
    internal static string pendingScene;

    /// <summary>Keeps an object and its children out of the scene: it runs nothing and nothing finds it.</summary>
    public static void Prefab(GameObject prefab)
    {
        foreach (var g in prefab.Tree()) GameObject.scene.Remove(g);
    }

    /// <summary>Prints a line led by the game time, after the sounds started before it; a
    /// scene's building is quiet.</summary>
    public static void Log(string line)
    {
        Flush();
        if (!quiet) Print(line);
    }

    static void Print(string line) => Console.WriteLine($"{Time.time,7:0.00} {line}");

    static void Flush()
    {
        foreach (var s in played.ToList())
        {
            played.Remove(s);
            Print($"play {s.clip?.name} on {s.outputAudioMixerGroup?.name} pitch {s.pitch:0.00}{(s.loop ? " loop" : "")}");
        }
    }

    internal static IEnumerable<T> Live<T>() =>
        GameObject.scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToList();

    static MethodInfo Find(Type type, string name, int argc)
    {
        if (methods.TryGetValue((type, name, argc), out var found)) return found;
        for (var t = type; found == null && t != null; t = t.BaseType)
            found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argc);
        return methods[(type, name, argc)] = found;
    }

    internal static object Call(MonoBehaviour script, string name, object arg = null, int argc = 0)
    {
        var method = Find(script.GetType(), name, argc);
        try
        {
            return method?.Invoke(script, argc == 0 ? null : new[] { arg is double d ? Convert.ChangeType(d, method.GetParameters()[0].ParameterType) : arg });
        }
        catch (TargetInvocationException e) { Report(e.InnerException); }
        return null;
    }

    static void Report(Exception e)
    {
        Flush();
        Print($"{e.GetType().Name}: {e.Message}");
    }

    internal static void Send(GameObject target, string name, object arg, int argc, bool required = true)
    {
        var receivers = target.components.OfType<MonoBehaviour>().Where(s => Find(s.GetType(), name, argc) != null).ToList();
        if (required && receivers.Count == 0) Log($"SendMessage {name} has no receiver!");
        receivers.ForEach(s => Call(s, name, arg, argc));
    }

    internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
    {
        if (routine == null) return;
        var c = new Coroutine { owner = owner, routine = routine, name = name };
        coroutines.Add(c);
        Resume(c);
    }

    static void Resume(Coroutine c)
    {
        bool more = false;
        try { more = c.routine.MoveNext(); }
        catch (Exception e) { Report(e); }
        c.frame = frame;
        // Any yielded value other than WaitForSeconds, including WaitForEndOfFrame, resumes on the
        // next frame here. Unity resumes WaitForEndOfFrame at the end of the same frame.
        c.time = c.routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
        if (!more) coroutines.Remove(c);
    }

    /// <summary>Coroutines end with their object's life or activity; Invokes only with its life.</summary>
    internal static void EndCoroutines() =>
        coroutines.RemoveAll(c => !c.owner || c.routine != null && !c.owner.gameObject.activeInHierarchy);

    static bool Runs(MonoBehaviour s) => s && s.started && s.enabled && s.gameObject.activeInHierarchy;

    static void Wake()
    {
        foreach (var s in Live<MonoBehaviour>().Where(s => !s.awoken))
        {
            s.awoken = true;
            Call(s, "Awake");
        }
        foreach (var s in Live<MonoBehaviour>().Where(s => s.awoken && !s.started && s.enabled))
        {
            s.started = true;
            Call(s, "Start");
        }
    }

    static void Touch(GameObject target, string message, Collider other) => Send(target, message, other, 1, false);

    static void Triggers()
    {
        var colliders = Live<Collider>().Where(c => c.enabled).ToList();
        var now = new HashSet<(Collider, Collider)>();
        foreach (var t in colliders.Where(c => c.isTrigger))
            foreach (var o in colliders)
                if (o.gameObject != t.gameObject && (o.GetComponent<Rigidbody>() || o.GetComponent<CharacterController>()) && t.Overlaps(o))
                    now.Add((t, o));
        foreach (var (t, o) in now.Except(contacts))
        {
            Touch(t.gameObject, "OnTriggerEnter", o);
            Touch(o.gameObject, "OnTriggerEnter", t);
        }
        foreach (var (t, o) in contacts.Except(now).Where(p => colliders.Contains(p.Item1) && colliders.Contains(p.Item2)))
        {
            Touch(t.gameObject, "OnTriggerExit", o);
            Touch(o.gameObject, "OnTriggerExit", t);
        }
        contacts = now;
    }

    /// <summary>Runs one frame of Time.deltaTime.</summary>
    public static void Frame()
    {
        inFrame = true;
        Wake();
        Triggers();
        foreach (var s in Live<MonoBehaviour>()) if (Runs(s)) Call(s, "Update");
        foreach (var a in Live<AI.NavMeshAgent>()) if (a.enabled) a.Advance();
        foreach (var a in Live<Animator>()) if (a.enabled) a.Advance();
        foreach (var c in coroutines.ToList())
        {
            if (!coroutines.Contains(c) || c.frame >= frame || Time.time + 1e-4f < c.time) continue;
            if (c.routine != null) Resume(c);
            else
            {
                coroutines.Remove(c);
                Call(c.owner, c.method);
            }
        }
        foreach (var s in Live<MonoBehaviour>()) if (Runs(s)) Call(s, "LateUpdate");
        Flush();
        Input.pressed.Clear();
        Time.time = ++frame * Time.deltaTime;
        inFrame = false;
        if (pendingScene != null) Load(pendingScene);
    }

    internal static void Load(string scene)
    {
        pendingScene = null;
        foreach (var g in GameObject.scene.ToList()) g.Kill();
        contacts.Clear();
        Log($"scene {scene} loaded");
        quiet = true;
        Scenes[scene]();
        Wake();
        quiet = false;
    }
}
