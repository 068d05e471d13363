// Stand-in for the Unity engine and its networking (UNET): game objects that hold components and run their
// methods by name, the mouse state that the stand-in game sets, and a byte buffer for network messages.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
        }

        public T AddComponent<T>() where T : Component, new() => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            Run(component, "Awake");
            return component;
        }

        public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));

        public Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);

        /// <summary>
        /// A method name that no component has is skipped silently here, while Unity by default
        /// logs an error when nothing receives the message.
        /// </summary>
        public void SendMessage(string methodName)
        {
            foreach (Component component in components.ToArray())
            {
                Run(component, methodName);
            }
        }

        private static void Run(Component component, string methodName) =>
            component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(component, null);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

        public bool TryGetComponent(Type type, out Component component)
        {
            component = gameObject.GetComponent(type);
            return component != null;
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class Rigidbody : Component
    {
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public static class Input
    {
        public static readonly bool[] mouseButtons = new bool[3];

        public static bool GetMouseButton(int button) => mouseButtons[button];
    }
}

namespace UnityEngine.Networking
{
    public struct NetworkInstanceId
    {
        public NetworkInstanceId(uint value)
        {
            Value = value;
        }

        public uint Value { get; }
    }

    public class NetworkIdentity : MonoBehaviour
    {
        private static uint lastId;

        /// <summary>
        /// Ids come from a static counter when the component is made, starting at 1, while UNET has
        /// the server assign them when it spawns the object.
        /// </summary>
        public NetworkInstanceId netId { get; } = new NetworkInstanceId(++lastId);

        private void Awake()
        {
            NetworkServer.objects[netId] = gameObject;
        }
    }

    public static class NetworkServer
    {
        public static bool active;

        internal static readonly Dictionary<NetworkInstanceId, GameObject> objects = new Dictionary<NetworkInstanceId, GameObject>();
    }

    public class NetworkWriter
    {
        private readonly BinaryWriter writer = new BinaryWriter(new MemoryStream());

        public void Write(NetworkInstanceId value) => writer.Write(value.Value);

        public void Write(bool value) => writer.Write(value);

        public byte[] ToArray() => ((MemoryStream)writer.BaseStream).ToArray();
    }

    public class NetworkReader
    {
        private readonly BinaryReader reader;

        public NetworkReader(byte[] buffer)
        {
            reader = new BinaryReader(new MemoryStream(buffer));
        }

        public NetworkInstanceId ReadNetworkId() => new NetworkInstanceId(reader.ReadUInt32());

        public bool ReadBoolean() => reader.ReadBoolean();
    }
}
