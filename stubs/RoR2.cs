// Stand-in for Risk of Rain 2: the body catalog, players, masters and the bodies that they spawn for the
// stand-in game, network objects and sounds played on this client or, by the server, for everyone.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2
{
    public enum BodyIndex
    {
        None = -1
    }

    public static class BodyCatalog
    {
        public static string[] bodyNames = new string[0];

        public static BodyIndex FindBodyIndex(string bodyName) => (BodyIndex)Array.IndexOf(bodyNames, bodyName);
    }

    public static class RoR2Application
    {
        public static Action onLoad;
    }

    public class NetworkUser : MonoBehaviour
    {
        public bool isLocalPlayer;
    }

    public class PlayerCharacterMasterController : MonoBehaviour
    {
        public static readonly List<PlayerCharacterMasterController> instances = new List<PlayerCharacterMasterController>();

        public static Action<PlayerCharacterMasterController> onPlayerAdded;

        public CharacterMaster master => GetComponent<CharacterMaster>();
        public NetworkUser networkUser => GetComponent<NetworkUser>();
        public CharacterBody body => master.GetBody();
        public CharacterMotor bodyMotor => body?.GetComponent<CharacterMotor>();
        public InputBankTest bodyInputs => body?.GetComponent<InputBankTest>();

        private void Awake()
        {
            instances.Add(this);
            onPlayerAdded?.Invoke(this);
        }
    }

    public class CharacterMaster : MonoBehaviour
    {
        private CharacterBody body;

        public event Action<CharacterBody> onBodyStart;

        public CharacterBody GetBody() => body;

        public CharacterBody SpawnBody(string bodyName)
        {
            GameObject bodyObject = new GameObject(bodyName);
            bodyObject.AddComponent<NetworkIdentity>();
            bodyObject.AddComponent<Rigidbody>();
            bodyObject.AddComponent<CharacterMotor>();
            bodyObject.AddComponent<InputBankTest>();
            body = bodyObject.AddComponent<CharacterBody>();
            body.bodyIndex = BodyCatalog.FindBodyIndex(bodyName);
            onBodyStart?.Invoke(body);
            return body;
        }
    }

    public class CharacterBody : MonoBehaviour
    {
        public BodyIndex bodyIndex;
        public float attackSpeed = 1;

        public Rigidbody rigidbody => GetComponent<Rigidbody>();
    }

    public class CharacterMotor : MonoBehaviour
    {
        public bool isGrounded;
    }

    public class InputBankTest : MonoBehaviour
    {
        public Vector3 aimDirection;
    }

    public static class Util
    {
        /// <summary>
        /// An unknown id throws KeyNotFoundException here, while the game returns null.
        /// </summary>
        public static GameObject FindNetworkObject(NetworkInstanceId networkInstanceId) => NetworkServer.objects[networkInstanceId];
    }

    public class NetworkSoundEventDef : ScriptableObject
    {
        public string eventName;
    }

    public static class NetworkSoundEventCatalog
    {
        public static readonly List<NetworkSoundEventDef> defs = new List<NetworkSoundEventDef>();
    }
}

namespace RoR2.Audio
{
    public struct AkEventIdArg
    {
        public readonly uint id;

        public AkEventIdArg(uint id)
        {
            this.id = id;
        }

        public static implicit operator AkEventIdArg(uint id) => new AkEventIdArg(id);
    }

    public static class EntitySoundManager
    {
        public static void EmitSoundLocal(AkEventIdArg akEventId, GameObject gameObject)
        {
            Console.Write("[On this client] ");
            AkSoundEngine.PostEvent(akEventId.id, gameObject);
        }

        public static void EmitSoundServer(AkEventIdArg akEventId, GameObject gameObject)
        {
            if (!NetworkSoundEventCatalog.defs.Exists(def => AkSoundEngine.GetIDFromString(def.eventName) == akEventId.id))
            {
                Console.WriteLine($"[Warning:RoR2] EntitySoundManager: {AkSoundEngine.names[akEventId.id]} is no network sound, not played.");
                return;
            }
            Console.Write("[Server, for everyone] ");
            AkSoundEngine.PostEvent(akEventId.id, gameObject);
        }
    }
}
