/*
 * Adds a jetpack sound to the Railgunner that plays while the local player holds the left mouse
 * button in the air, aims downward and has high attack speed. Awake loads an embedded sound bank
 * and registers the jetpack sound events and the JetpackMsg network message. It also attaches a
 * JetpackComponent to each player body as it starts. FixedUpdate then runs a charge counter for
 * the local player on each physics tick. Only when the firing condition changes does it play the
 * resume or stop event locally and send a JetpackMsg to the server, which emits the same event for
 * the body the message names.
 */
using UnityEngine;
using BepInEx;
using RoR2;
using R2API.Utils;
using R2API;
using System.IO;
using System;
using UnityEngine.Networking;
using R2API.Networking;
using R2API.Networking.Interfaces;
using RoR2.Audio;

namespace ExamplePlugin
{
    /// <summary>
    /// Carries a body's network id and whether its sound should run. Serialize and Deserialize must
    /// keep the same field order: id first, then flag.
    /// </summary>
    public class JetpackMsg : INetMessage
    {
        private bool canJetpack = false;
        private NetworkInstanceId netId;

        public JetpackMsg() { }

        public JetpackMsg(bool CanJetpack, NetworkInstanceId id)
        {
            this.canJetpack = CanJetpack;
            this.netId = id;
        }

        public void Serialize(NetworkWriter writer)
        {
            writer.Write(netId);
            writer.Write(canJetpack);
        }

        public void Deserialize(NetworkReader reader)
        {
            netId = reader.ReadNetworkId();
            canJetpack = reader.ReadBoolean();
        }

        /// <summary>
        /// Acts only where a server is active. It looks up the body by its id and emits the resume
        /// event when the flag is true and the stop event otherwise, through the server-side
        /// emitter.
        /// </summary>
        public void OnReceived()
        {
            if (NetworkServer.active)
            {
                GameObject user = Util.FindNetworkObject(netId);
                if (canJetpack)
                {
                    uint sound = AkSoundEngine.GetIDFromString("ResumeJetpack");
                    EntitySoundManager.EmitSoundServer(sound, user);
                }
                else
                {
                    uint sound = AkSoundEngine.GetIDFromString("StopJetpack");
                    EntitySoundManager.EmitSoundServer(sound, user);
                }
            }
        }
    }

    /// <summary>
    /// Per-body marker added when the body starts. Playing records whether the resume event was the
    /// last one sent, so FixedUpdate reacts only to changes.
    /// </summary>
    public class JetpackComponent : MonoBehaviour
    {
        public bool Playing = false;
        public GameObject obj = null;
    }

    [BepInDependency("com.bepis.r2api", BepInDependency.DependencyFlags.HardDependency)]
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    [R2APISubmoduleDependency(nameof(ItemAPI), nameof(SoundAPI), nameof(NetworkingAPI))]

    public class ExamplePlugin : BaseUnityPlugin
    {     
        public const string PluginGUID = "IxveLor.JetpackJoyrideRailgunner";
        public const string PluginAuthor = "IxveLor";
        public const string PluginName = "JetpackJoyrideRailgunner";
        public const string PluginVersion = "1.0.2";

        /// <summary>
        /// These statics hold state for the local player only. fireTime is a charge counter kept
        /// between 0 and 550, and holdingM1 is recomputed every tick.
        /// </summary>
        public static long fireTime = 0;
        public static bool prevFrameGrounded = false;
        public static bool holdingM1 = false;
        public void Awake()
        {
            NetworkingAPI.RegisterMessageType<JetpackMsg>();
            Log.Init(Logger);
            // The whole bank is read from the embedded resource before the three events it
            // contains are registered as network sound events.
            using (Stream stream = base.GetType().Assembly.GetManifestResourceStream("JetpackJoyrideRailgunner.Bank.bnk"))
            {
                byte[] array = new byte[stream.Length];
                stream.Read(array, 0, array.Length);
                SoundAPI.SoundBanks.Add(array);

                NetworkSoundEventDef net = ScriptableObject.CreateInstance<NetworkSoundEventDef>();
                net.eventName = "PlayJetpack";
                ContentAddition.AddNetworkSoundEventDef(net);

                net = ScriptableObject.CreateInstance<NetworkSoundEventDef>();
                net.eventName = "StopJetpack";
                ContentAddition.AddNetworkSoundEventDef(net);

                net = ScriptableObject.CreateInstance<NetworkSoundEventDef>();
                net.eventName = "ResumeJetpack";
                ContentAddition.AddNetworkSoundEventDef(net);
            }

            PlayerCharacterMasterController.onPlayerAdded += (instance) =>
            {
                Log.LogInfo("Adding component!");
                instance.master.onBodyStart += (body) =>
                {
                    try
                    {
                        JetpackComponent comp = body.gameObject.AddComponent<JetpackComponent>();
                        comp.Playing = false;
                        comp.obj = body.gameObject;

                        // The play event is emitted and followed at once by the stop event,
                        // matching Playing = false. FixedUpdate later toggles the sound only with
                        // the resume and stop events.
                        uint sound = AkSoundEngine.GetIDFromString("PlayJetpack");
                        EntitySoundManager.EmitSoundServer(sound, body.gameObject);

                        sound = AkSoundEngine.GetIDFromString("StopJetpack");
                        EntitySoundManager.EmitSoundServer(sound, body.gameObject);

                    }
                    catch (Exception ex)
                    {
                        // The failure is logged and swallowed, so the body still starts without
                        // the component and FixedUpdate skips it.
                        Log.LogError(String.Format("Couldn't add component! {0} {1}", ex.Message, ex));
                    }
                };
            };

            Log.LogInfo("Awake done.");
        }

        void FixedUpdate()
        {
            if (PlayerCharacterMasterController.instances.Count == 0) return;

            // Only the local player's controller is used, so each client drives the sound for its
            // own body.
            PlayerCharacterMasterController inputController = PlayerCharacterMasterController.instances.Find(player => player.networkUser != null && player.networkUser.isLocalPlayer);
            if (inputController == null) return;
            CharacterBody track = inputController.master.GetBody();

            if (inputController.bodyMotor == null || 
                inputController.body == null || 
                inputController.body.rigidbody == null || 
                inputController.bodyInputs == null || 
                track == null 
                ) return;
            CharacterMotor motor = inputController.bodyMotor;
            InputBankTest inputs = inputController.bodyInputs;

            if (inputController.body.bodyIndex == BodyCatalog.FindBodyIndex("RailgunnerBody"))
            {
                holdingM1 = false;
                Component comp;
                if (inputController.master.GetBody().TryGetComponent(typeof(JetpackComponent), out comp))
                {
                    JetpackComponent jetpack = (JetpackComponent)comp;
                    
                    if (Input.GetMouseButton(0))
                    {
                        holdingM1 = true;
                    }
                    // Holding adds 12 per tick up to 550, and releasing drains 2 per tick down to
                    // 0. From 0, 17 held ticks reach 204, the first value at or over 200. From a
                    // full 550, it takes 176 released ticks to fall to 198.
                    if (holdingM1) fireTime = Math.Min(550, fireTime + 12);
                    else fireTime = Math.Max(0, fireTime - 2);
                    
                    // This runs after the change above, so the counter stays 0 for as long as the
                    // body is on the ground.
                    if (motor.isGrounded) fireTime = 0;
                    // All four must hold: enough charge, an aim whose y component is -0.2 or
                    // lower, being airborne, and attack speed above 1.5.
                    if (fireTime >= 200 && inputs.aimDirection.y <= -0.2f && !motor.isGrounded && inputController.body.attackSpeed > 1.5f)
                    {
                        // Sending only on the change from stopped to playing keeps it to one
                        // message per transition.
                        if (!jetpack.Playing)
                        {
                            EntitySoundManager.EmitSoundLocal(AkSoundEngine.GetIDFromString("ResumeJetpack"), inputController.body.gameObject);
                            jetpack.Playing = true;
                            NetworkIdentity identity = inputController.body.GetComponent<NetworkIdentity>();
                            new JetpackMsg(true, identity.netId).Send(R2API.Networking.NetworkDestination.Server);
                        }
                    } else
                    {
                        if (jetpack.Playing)
                        {
                            EntitySoundManager.EmitSoundLocal(AkSoundEngine.GetIDFromString("StopJetpack"), inputController.body.gameObject);
                            NetworkIdentity identity = inputController.body.GetComponent<NetworkIdentity>();
                            new JetpackMsg(false, identity.netId).Send(R2API.Networking.NetworkDestination.Server);
                        }
                        
                        
                        // Cleared even when it is already false. The stop message went out only if
                        // the sound had been playing.
                        jetpack.Playing = false;
                    }
                }
            }

        }
    }

    
}
