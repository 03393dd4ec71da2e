// Stand-in for the Unity engine: objects, components, messages, time and the clipboard.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    public string name { get; set; }

    /// <summary>
    /// Only this one object is copied here, its components as shallow member copies, and the copies
    /// get no Awake; Unity clones the whole hierarchy and calls Awake on the clone.
    /// </summary>
    public static GameObject Instantiate(GameObject original, Transform parent)
    {
        GameObject copy = new(original.name + "(Clone)") { m_active = original.m_active };

        foreach (Component component in original.m_components)
        {
            copy.Attach((Component)component.Copy());
        }

        copy.transform.parent = parent;

        return copy;
    }

    /// <summary>
    /// Here a component is removed and its OnDestroy runs at once, and a GameObject passed in is
    /// not destroyed at all; Unity destroys both, at the end of the frame.
    /// </summary>
    public static void Destroy(Object obj)
    {
        if (obj is Component component && component.gameObject.m_components.Remove(component))
        {
            GameObject.Send(component, "OnDestroy");
        }
    }

    internal object Copy() => MemberwiseClone();
}

public class GameObject : Object
{
    private static readonly List<GameObject> s_all = new();
    internal readonly List<Component> m_components = new();
    internal bool m_active = true;

    public GameObject(string name)
    {
        this.name = name;
        s_all.Add(this);
        Attach(new Transform());
    }

    public Transform transform { get; private set; }

    public bool activeInHierarchy => m_active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    public void SetActive(bool value) => m_active = value;

    public T GetComponent<T>() where T : Component => (T)m_components.Find(component => component is T);

    public T AddComponent<T>() where T : Component, new()
    {
        T component = Attach(new T());
        Send(component, "Awake");

        return component;
    }

    public void SendMessage(string methodName)
    {
        foreach (Component component in m_components.ToArray())
        {
            Send(component, methodName);
        }
    }

    internal static GameObject Find(Transform parent, string name) =>
        s_all.Find(gameObject => gameObject.transform.parent == parent && gameObject.name == name);

    internal static void Send(Component component, string methodName) =>
        component.GetType()
            .GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            ?.Invoke(component, null);

    internal T Attach<T>(T component) where T : Component
    {
        component.gameObject = this;

        // A Transform, or a RectTransform added to a UI object, is the object's one transform.
        if (component is Transform added)
        {
            added.parent = transform?.parent;
            m_components.Remove(transform);
            transform = added;
        }

        m_components.Add(component);

        return component;
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
}

public class Transform : Component
{
    public Transform parent { get; set; }

    public Transform Find(string name) => GameObject.Find(this, name)?.transform;
}

public class RectTransform : Transform
{
    public Vector2 anchoredPosition { get; set; }
    public Rect rect { get; set; }
}

public struct Rect
{
    public float height;
}

public record struct Vector2(float x, float y)
{
    public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
}

public class Behaviour : Component
{
    public bool enabled { get; set; } = true;
    public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
}

public class MonoBehaviour : Behaviour
{
}

public class Animator : Behaviour
{
}

public static class Time
{
    public static float time;
}

public static class GUIUtility
{
    public static string systemCopyBuffer { get; set; } = "";
}
