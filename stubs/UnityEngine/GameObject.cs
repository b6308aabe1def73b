// Stand-in for the Unity engine's scene objects (the engine itself is not rebuilt): just what the
// project's scripts call, and what a host needs to drive them as the engine does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
  public class Object
  {
  }

  public class Component : Object
  {
    public GameObject gameObject { get; internal set; }
  }

  public class MonoBehaviour : Component
  {
  }

  [AttributeUsage(AttributeTargets.Class)]
  public sealed class ExecuteInEditModeAttribute : Attribute
  {
  }

  public sealed class GameObject : Object
  {
    public string name;

    private readonly List<Component> m_components = new List<Component>();
    private readonly HashSet<Component> m_awoken = new HashSet<Component>();
    private bool m_active = true;

    public GameObject(string name)
    {
      this.name = name;
    }

    /// <summary>
    /// On an active object the new component wakes (Awake, then OnEnable) at once; on an inactive
    /// one it wakes when the object is activated, so its fields can be set in between.
    /// </summary>
    public T AddComponent<T>() where T : Component, new()
    {
      var component = new T();
      component.gameObject = this;
      m_components.Add(component);
      if (m_active)
      {
        Enable(component);
      }
      return component;
    }

    public T[] GetComponents<T>()
    {
      return m_components.OfType<T>().ToArray();
    }

    public void SetActive(bool value)
    {
      if (value && !m_active)
      {
        m_active = true;
        foreach (Component component in m_components.ToArray())
        {
          Enable(component);
        }
      }
      m_active = value;
    }

    /// <summary>
    /// Calls the named method, public or not, on every component that has one.
    /// </summary>
    public void SendMessage(string methodName)
    {
      foreach (Component component in m_components.ToArray())
      {
        Invoke(component, methodName);
      }
    }

    private void Enable(Component component)
    {
      if (m_awoken.Add(component))
      {
        Invoke(component, "Awake");
      }
      Invoke(component, "OnEnable");
    }

    /// <summary>
    /// As in the engine, an exception thrown by a script is logged and the caller goes on.
    /// </summary>
    private static void Invoke(Component component, string methodName)
    {
      MethodInfo method = component.GetType().GetMethod(methodName,
        BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
      try
      {
        method?.Invoke(component, null);
      }
      catch (TargetInvocationException e)
      {
        Debug.LogException(e.InnerException);
      }
    }
  }
}
