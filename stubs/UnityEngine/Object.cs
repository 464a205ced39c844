// Stand-in for the Unity engine: the base of its objects, and GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum HideFlags
    {
        None,
        HideAndDontSave
    }

    public class Object
    {
        public HideFlags hideFlags;

        // No scenes load here, so there is nothing to keep the object from.
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static void Destroy(Object obj)
        {
            (obj as GameObject)?.DestroyComponents();
        }
    }

    public class GameObject : Object
    {
        private readonly List<MonoBehaviour> components = new List<MonoBehaviour>();

        // The name only labels the object in the editor's hierarchy, which this stand-in has none of.
        public GameObject(string name)
        {
        }

        public T AddComponent<T>() where T : MonoBehaviour
        {
            return (T)AddComponent(typeof(T));
        }

        public MonoBehaviour AddComponent(Type componentType)
        {
            var component = (MonoBehaviour)Activator.CreateInstance(componentType);
            components.Add(component);
            FrameLoop.Enable(component);
            return component;
        }

        internal void DestroyComponents()
        {
            foreach (var component in components)
                FrameLoop.Disable(component);
            components.Clear();
        }
    }

    public class MonoBehaviour : Object
    {
        public void Invoke(string methodName, float time)
        {
            FrameLoop.Schedule(this, methodName, time);
        }
    }
}
