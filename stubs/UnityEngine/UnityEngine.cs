// Stand-in for Unity's UnityEngine assembly, which these machines lack. It holds only what the
// SDK calls, so that the SDK's code runs outside Unity; a program playing Unity's part drives
// the frames and events through GameObject.SendMessage.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        /// <summary>
        /// The stand-in loads no scenes, so every object already outlives them.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }
    }

    public class MonoBehaviour : Object
    {
        public GameObject gameObject { get; internal set; }
    }

    public class GameObject : Object
    {
        private readonly List<MonoBehaviour> components = new List<MonoBehaviour>();

        public string name { get; set; }

        public GameObject(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Creates the component through its non-public constructor, as Unity does, and calls its
        /// Awake.
        /// </summary>
        public T AddComponent<T>() where T : MonoBehaviour
        {
            var component = (T)Activator.CreateInstance(typeof(T), true);
            component.gameObject = this;
            components.Add(component);
            Call(component, "Awake", new object[0]);
            return component;
        }

        /// <summary>
        /// Calls the method of that name on every component that has one.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (var component in components.ToArray())
                Call(component, methodName, value == null ? new object[0] : new[] { value });
        }

        private static void Call(MonoBehaviour component, string methodName, object[] args)
        {
            var method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null && method.GetParameters().Length == args.Length)
                method.Invoke(component, args);
        }
    }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity-stand-in");
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }
}
