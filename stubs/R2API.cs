// Stand-in for R2API, the Risk of Rain 2 modding library: sound banks, network sounds and network messages,
// sent in the one process that is both client and server.
using System;
using System.Collections.Generic;
using RoR2;
using UnityEngine.Networking;

namespace R2API
{
    public static class ItemAPI
    {
    }

    public static class SoundAPI
    {
        public static class SoundBanks
        {
            public static readonly List<byte[]> banks = new List<byte[]>();

            /// <summary>
            /// This stub only keeps the bytes, while R2API also loads the bank into Wwise.
            /// </summary>
            public static void Add(byte[] bank) => banks.Add(bank);
        }
    }

    public static class ContentAddition
    {
        public static void AddNetworkSoundEventDef(NetworkSoundEventDef networkSoundEventDef) => NetworkSoundEventCatalog.defs.Add(networkSoundEventDef);
    }
}

namespace R2API.Utils
{
    public class R2APISubmoduleDependency : Attribute
    {
        public R2APISubmoduleDependency(params string[] submodules)
        {
        }
    }
}

namespace R2API.Networking
{
    public enum NetworkDestination
    {
        Server = 2
    }

    public static class NetworkingAPI
    {
        public static readonly Dictionary<string, Type> messageTypes = new Dictionary<string, Type>();

        public static void RegisterMessageType<T>() where T : Interfaces.INetMessage, new() => messageTypes[typeof(T).FullName] = typeof(T);
    }
}

namespace R2API.Networking.Interfaces
{
    public interface INetMessage
    {
        void Serialize(NetworkWriter writer);
        void Deserialize(NetworkReader reader);
        void OnReceived();
    }

    public static class NetMessageExtensions
    {
        /// <summary>
        /// The destination is ignored and the message is always received in this same process,
        /// while R2API sends it over the network.
        /// </summary>
        public static void Send(this INetMessage message, NetworkDestination destination)
        {
            NetworkWriter writer = new NetworkWriter();
            message.Serialize(writer);
            INetMessage received = (INetMessage)Activator.CreateInstance(NetworkingAPI.messageTypes[message.GetType().FullName]);
            received.Deserialize(new NetworkReader(writer.ToArray()));
            received.OnReceived();
        }
    }
}
