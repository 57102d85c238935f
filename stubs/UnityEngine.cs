// Stand-in for Unity's engine, not Unity: called members and (host) hooks. No rendering; sphere physics.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Unity.Netcode;
using Unity.Netcode.Components;
using Num = System.Numerics;

namespace UnityEngine;

public class SerializeField : Attribute { }
public class DisallowMultipleComponent : Attribute { }
public enum KeyCode { H, Space, Alpha0, Alpha9 }
public enum CursorLockMode { None, Locked }
public enum ForceMode { Force, Impulse }

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);
    public static Vector3 zero => default;
    public static Vector3 up => new(0, 1, 0);
    internal Num.Vector3 V => new(x, y, z);
    internal static Vector3 From(Num.Vector3 v) => new(v.X, v.Y, v.Z);
    public void Normalize() => this = V.Length() > 1e-5f ? From(Num.Vector3.Normalize(V)) : zero;
    public static float Distance(Vector3 a, Vector3 b) => (a - b).V.Length();
    public static Vector3 operator +(Vector3 a, Vector3 b) => From(a.V + b.V);
    public static Vector3 operator -(Vector3 a, Vector3 b) => From(a.V - b.V);
    public static Vector3 operator -(Vector3 a) => From(-a.V);
    public static Vector3 operator *(Vector3 a, float f) => From(a.V * f);
    public static bool operator ==(Vector3 a, Vector3 b) => (a - b).V.LengthSquared() < 1e-10f;
    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
    public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
}

public struct Quaternion
{
    const float Rad = MathF.PI / 180;
    Num.Quaternion q;
    Quaternion(Num.Quaternion q) => this.q = q;
    internal static Quaternion identity => new(Num.Quaternion.Identity);
    internal static Quaternion Inverse(Quaternion a) => new(Num.Quaternion.Inverse(a.q));
    // about z, then x, then y, as Unity turns
    public static Quaternion Euler(Vector3 e) => new(Num.Quaternion.CreateFromYawPitchRoll(e.y * Rad, e.x * Rad, e.z * Rad));
    public static Quaternion LookRotation(Vector3 f) =>
        Euler(new Vector3(-MathF.Atan2(f.y, MathF.Sqrt(f.x * f.x + f.z * f.z)) / Rad, MathF.Atan2(f.x, f.z) / Rad, 0));
    public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => new(Num.Quaternion.Slerp(a.q, b.q, Math.Clamp(t, 0, 1)));
    public static Quaternion operator *(Quaternion a, Quaternion b) => new(a.q * b.q);
    public static Vector3 operator *(Quaternion a, Vector3 v) => Vector3.From(Num.Vector3.Transform(v.V, a.q));
}

public record struct Color(float r, float g, float b);
public record struct Ray(Vector3 origin, Vector3 direction);

public static class Mathf
{
    public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
    public static float Abs(float value) => Math.Abs(value);
    public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
}

public static class Random
{
    public static float Range(float min, float max) => min + System.Random.Shared.NextSingle() * (max - min);
}

public static class Time
{
    /// <summary>
    /// deltaTime is a fixed 0.02 in every callback here, where Unity's Update sees the real,
    /// varying frame time.
    /// </summary>
    public const float deltaTime = 0.02f;
}

public static class Cursor
{
    public static CursorLockMode lockState;
    public static bool visible;
}

public static class Input
{
    // (host) the keys and buttons held now and in the frame before
    public static HashSet<string> held = new(), before = new();
    public static Dictionary<string, float> axes = new();
    public static Vector3 mousePosition;
    /// <summary>
    /// GetAxis returns the host's value as set, the same as GetAxisRaw; Unity smooths keyboard and
    /// joystick axes in GetAxis.
    /// </summary>
    public static float GetAxis(string name) => axes.GetValueOrDefault(name);
    public static float GetAxisRaw(string name) => GetAxis(name);
    public static bool GetKey(KeyCode key) => held.Contains(key.ToString());
    public static bool GetKeyDown(KeyCode key) => GetButtonDown(key.ToString());
    public static bool GetMouseButton(int button) => held.Contains("Mouse" + button);
    public static bool GetButtonDown(string name) => held.Contains(name) && !before.Contains(name);
}

public class Object
{
    internal object Clone() => MemberwiseClone();
    /// <summary>
    /// Destroy removes the object from the scene at once and casts to GameObject, so a component
    /// can't be passed; Unity defers destruction to the end of the frame and accepts components.
    /// </summary>
    public static void Destroy(Object obj) => Scene.Remove((GameObject)obj);
    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) => Scene.Copy(original, position, rotation);
}

public class GameObject : Object
{
    public string tag = "Untagged";
    public int layer;
    public bool activeSelf = true;
    public Transform transform;
    internal GameObject parent;
    internal List<Component> comps = new();
    internal List<GameObject> children = new();

    // (host) a child, a root of the scene, or a prefab outside it
    public GameObject(GameObject parent = null, bool prefab = false)
    {
        transform = AddComponent<Transform>();
        this.parent = parent;
        if (parent != null)
            parent.children.Add(this);
        else if (!prefab)
            Scene.roots.Add(this);
    }

    /// <summary>
    /// SetActive only sets the flag, with none of the OnEnable or OnDisable calls Unity makes.
    /// </summary>
    public void SetActive(bool value) => activeSelf = value;
    public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();
    /// <summary>
    /// A tag no object has gives null here even when undefined; Unity throws for a tag not defined
    /// in the project.
    /// </summary>
    public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
    public static GameObject[] FindGameObjectsWithTag(string tag) => Scene.All().Where(g => g.tag == tag).ToArray();

    public T AddComponent<T>() where T : Component, new()
    {
        var component = new T { gameObject = this };
        comps.Add(component);
        return component;
    }
}

public class Component : Object
{
    public GameObject gameObject;
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class Behaviour : Component
{
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
    internal bool awake, started;
}

public class Transform : Component
{
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;
    Transform Parent => gameObject.parent?.transform;
    public Vector3 forward => rotation * new Vector3(0, 0, 1);
    public Vector3 right => rotation * new Vector3(1, 0, 0);
    public Vector3 TransformPoint(float x, float y, float z) => position + rotation * new Vector3(x, y, z);
    public void LookAt(Vector3 target) => rotation = Quaternion.LookRotation(target - position);

    public Vector3 position
    {
        get => Parent == null ? localPosition : Parent.TransformPoint(localPosition.x, localPosition.y, localPosition.z);
        set => localPosition = Parent == null ? value : Quaternion.Inverse(Parent.rotation) * (value - Parent.position);
    }

    public Quaternion rotation
    {
        get => Parent == null ? localRotation : Parent.rotation * localRotation;
        set => localRotation = Parent == null ? value : Quaternion.Inverse(Parent.rotation) * value;
    }
}

public class Material
{
    public Color color;
}

public class Animator : Behaviour
{
    Dictionary<string, bool> bools;
    public void SetBool(string name, bool value) => (bools ??= new())[name] = value;
    public bool GetBool(string name) => bools?.GetValueOrDefault(name) ?? false;
}

public class Camera : Behaviour
{
    // a screen of 800 x 600, 60 degrees high
    public Ray ScreenPointToRay(Vector3 point)
    {
        float tan = MathF.Tan(MathF.PI / 6);
        // The ray's direction is left unnormalised here; Unity normalises a Ray's direction.
        return new Ray(transform.position, transform.rotation * new Vector3((point.x / 400 - 1) * tan * 4 / 3, (point.y / 300 - 1) * tan, 1));
    }
}

public struct LayerMask
{
    public int value;
    public static implicit operator LayerMask(int value) => new() { value = value };
}

public record struct RaycastHit(Vector3 point);
public record struct ContactPoint(Vector3 point);
public record Collision(ContactPoint[] contacts);

public class Collider : Component
{
    public float radius = 0.5f;
}

public class Rigidbody : Component
{
    public Vector3 velocity;
    public bool isKinematic;
    internal Vector3 force;

    /// <summary>
    /// With no mass here, Force and Impulse act as in Unity for a body of mass 1.
    /// </summary>
    public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
    {
        if (mode == ForceMode.Impulse)
            velocity += force;
        else
            this.force += force;
    }

    /// <summary>
    /// upwardsModifier is ignored here; Unity uses it to lift the explosion's apparent centre.
    /// </summary>
    public void AddExplosionForce(float force, Vector3 position, float radius, float upwardsModifier, ForceMode mode)
    {
        Vector3 away = transform.position - position;
        float share = 1 - away.V.Length() / radius;
        away.Normalize();
        if (share > 0)
            AddForce(away * (force * share), mode);
    }
}

public static class Physics
{
    public static Collider[] OverlapSphere(Vector3 position, float radius) =>
        Scene.Each<Collider>().Where(c => Vector3.Distance(position, c.transform.position) <= radius + c.radius).ToArray();

    public static bool Raycast(Ray ray, out RaycastHit hit) => SphereCast(ray.origin, 0, ray.direction, out hit);

    public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hit) =>
        SphereCast(origin, radius, direction, out hit, float.PositiveInfinity, -1);

    // the nearest hit; colliders touched where it starts are skipped
    public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hit, float maxDistance, LayerMask layerMask)
    {
        hit = default;
        float nearest = maxDistance;
        direction.Normalize();
        foreach (var c in Scene.Each<Collider>().Where(c => (layerMask.value & 1 << c.gameObject.layer) != 0))
        {
            Vector3 centre = c.transform.position;
            Num.Vector3 offset = (origin - centre).V;
            float reach = radius + c.radius, along = Num.Vector3.Dot(offset, direction.V);
            float outside = offset.LengthSquared() - reach * reach, distance = -along - MathF.Sqrt(along * along - outside);
            if (outside > 0 && distance >= 0 && distance < nearest)
            {
                nearest = distance;
                hit.point = centre + (origin + direction * distance - centre) * (c.radius / reach);
            }
        }
        return nearest < maxDistance;
    }
}

public static class Scene
{
    internal static List<GameObject> roots = new();
    static HashSet<(Collider, Collider)> touching = new();
    const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    public static void New() => roots.Clear();

    // the scene's active objects; prefabs are not in it
    public static IEnumerable<GameObject> All() => roots.ToArray().SelectMany(Tree);
    static IEnumerable<GameObject> Tree(GameObject g) => g.activeSelf ? g.children.SelectMany(Tree).Prepend(g) : new GameObject[0];
    public static T[] Each<T>() => All().SelectMany(g => g.comps.OfType<T>()).ToArray();
    internal static void Remove(GameObject g) => (g.parent?.children ?? roots).Remove(g);

    /// <summary>
    /// FixedUpdate runs exactly once per frame here, before Update; Unity runs it as often as the
    /// fixed timestep needs, possibly not at all.
    /// </summary>
    public static void Frame()
    {
        Send("Awake", b => !b.awake);
        Send("Start", b => b.enabled && !b.started);
        Send("FixedUpdate");
        Step();
        Send("Update");
        Send("LateUpdate");
        foreach (var networkTransform in Each<NetworkTransform>().Where(t => t.NetworkObject.IsSpawned))
            networkTransform.Sync();
        Input.before = new(Input.held);
    }

    static void Send(string message, Func<MonoBehaviour, bool> to = null)
    {
        foreach (var behaviour in Each<MonoBehaviour>().Where(to ?? (b => b.enabled)))
            Call(behaviour, message);
    }

    static void Call(MonoBehaviour behaviour, string message, params object[] args)
    {
        behaviour.awake = true;
        behaviour.started |= message == "Start";
        Try(() => behaviour.GetType().GetMethod(message, Members)?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, args, null));
    }

    // an exception is logged, as Unity logs it, and the loop goes on
    public static void Try(Action action)
    {
        try
        {
            action?.Invoke();
        }
        catch (Exception e)
        {
            Console.WriteLine($"{e.GetType().Name}: {e.Message}");
        }
    }

    /// <summary>
    /// Bodies move by velocity alone, with no gravity and no collision response, whereas Unity
    /// applies gravity by default and pushes colliding bodies apart.
    /// </summary>
    static void Step()
    {
        foreach (var body in Each<Rigidbody>().Where(b => !b.isKinematic))
        {
            body.velocity += body.force * Time.deltaTime;
            body.force = Vector3.zero;
            body.transform.position += body.velocity * Time.deltaTime;
        }
        var now = new HashSet<(Collider, Collider)>();
        foreach (var a in Each<Collider>())
            foreach (var b in Physics.OverlapSphere(a.transform.position, a.radius))
                if (a != b && now.Add((a, b)) && !touching.Contains((a, b)))
                {
                    // a's object is told that it touched b, at b's surface
                    Vector3 toA = a.transform.position - b.transform.position;
                    toA.Normalize();
                    // Only enabled behaviours are told here, and any two overlapping colliders
                    // count; Unity also tells disabled scripts and needs a non-kinematic Rigidbody
                    // on one side.
                    foreach (var behaviour in a.gameObject.comps.OfType<MonoBehaviour>().Where(m => m.enabled).ToArray())
                        Call(behaviour, "OnCollisionEnter", new Collision(new[] { new ContactPoint(b.transform.position + toA * b.radius) }));
                }
        touching = now;
    }

    internal static GameObject Copy(GameObject original, Vector3 position, Quaternion rotation)
    {
        var map = new Dictionary<object, object>();
        var copy = Clone(original, map);
        foreach (var o in map.Values)
            Remap(o, map);
        roots.Add(copy);
        copy.transform.position = position;
        copy.transform.rotation = rotation;
        foreach (var behaviour in map.Values.OfType<MonoBehaviour>())
            Call(behaviour, "Awake");
        return copy;
    }

    static GameObject Clone(GameObject original, Dictionary<object, object> map)
    {
        var copy = (GameObject)(map[original] = original.Clone());
        copy.comps = original.comps.Select(c => (Component)(map[c] = c.Clone())).ToList();
        copy.children = original.children.Select(c => Clone(c, map)).ToList();
        return copy;
    }

    // references into the original point into the copy; network variables are its own
    static void Remap(object o, Dictionary<object, object> map)
    {
        foreach (var field in o.GetType().GetFields(Members))
        {
            object value = field.GetValue(o);
            if (value != null && map.TryGetValue(value, out var mapped))
                field.SetValue(o, mapped);
            else if (value is Object[] array)
            {
                var copied = (Object[])array.Clone();
                Array.Copy(array.Select(e => map.GetValueOrDefault(e, e)).ToArray(), copied, array.Length);
                field.SetValue(o, copied);
            }
            else if (value is NetworkVariableBase variable)
                field.SetValue(o, variable.Clone());
        }
    }
}
