// Stand-in for the game Risk of Rain 2, which can't run here: it does the game's part for the plugin and no more.
// It loads JetpackPlugin, then the body catalog, adds the host's player if named and this client's, then runs one
// FixedUpdate for each line of standard input: <fire 0|1> <grounded 0|1> <aim y> <attack speed>
using System;
using System.Globalization;
using ExamplePlugin;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace Game
{
    public static class Program
    {
        private static GameObject plugin;
        private static CharacterBody body;

        public static void Main(string[] args)
        {
            Start(args.Length > 0 ? args[0] : "RailgunnerBody", args.Length > 1 ? args[1] : null);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] step = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (step.Length == 4)
                {
                    Step(step[0] == "1", step[1] == "1", float.Parse(step[2], CultureInfo.InvariantCulture), float.Parse(step[3], CultureInfo.InvariantCulture));
                }
            }
        }

        public static CharacterBody Start(string bodyName, string hostBodyName = null, Type pluginType = null)
        {
            NetworkServer.active = true;
            plugin = new GameObject("BepInEx_Manager");
            plugin.AddComponent(pluginType ?? typeof(JetpackPlugin));
            BodyCatalog.bodyNames = new[] { "CommandoBody", "RailgunnerBody" };
            RoR2Application.onLoad?.Invoke();
            if (hostBodyName != null)
            {
                AddPlayer(hostBodyName, false);
            }
            return body = AddPlayer(bodyName, true);
        }

        private static CharacterBody AddPlayer(string bodyName, bool isLocalPlayer)
        {
            GameObject player = new GameObject("PlayerMaster");
            CharacterMaster master = player.AddComponent<CharacterMaster>();
            player.AddComponent<NetworkUser>().isLocalPlayer = isLocalPlayer;
            player.AddComponent<PlayerCharacterMasterController>();
            return master.SpawnBody(bodyName);
        }

        public static void Step(bool fire, bool grounded, float aimY, float attackSpeed)
        {
            Input.mouseButtons[0] = fire;
            body.GetComponent<CharacterMotor>().isGrounded = grounded;
            body.GetComponent<InputBankTest>().aimDirection = new Vector3(0, aimY, 0);
            body.attackSpeed = attackSpeed;
            // Unity calls FixedUpdate itself at every fixed timestep; here it runs once for each
            // Step.
            plugin.SendMessage("FixedUpdate");
        }
    }
}
