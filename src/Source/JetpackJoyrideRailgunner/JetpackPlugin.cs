/*
 * Loads an embedded sound bank, registers three jetpack sound events and a network message, and
 * adds a JetpackComponent to each player body as it starts. Each physics tick, FixedUpdate handles
 * only the local player, and only while that player is the Railgunner body. A charge value rises
 * while the left mouse button is held and resets on the ground. When it is high enough and the
 * player aims down in the air with enough attack speed, the jetpack sound resumes; otherwise it
 * stops. Each change plays the sound locally and sends a JetpackMsg to the server with the body's
 * network id.
 */
using BepInEx;
using R2API.Networking;
using R2API.Networking.Interfaces;
using R2API.Utils;
using RoR2;
using RoR2.Audio;
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using R2API;

namespace ExamplePlugin
{
	[BepInDependency("com.bepis.r2api")]
	[BepInPlugin(PluginGUID, PluginName, PluginVersion)]
	[R2APISubmoduleDependency(nameof(ItemAPI), nameof(SoundAPI), nameof(NetworkingAPI))]
	public class JetpackPlugin : BaseUnityPlugin
	{
		public const string PluginGUID = PluginAuthor + "." + PluginName;
		public const string PluginAuthor = "IxveLor";
		public const string PluginName = "JetpackJoyrideRailgunner";
		public const string PluginVersion = "1.0.5";
		/// <summary>
		/// Charge counter, kept between 0 and 550 by FixedUpdate and shared across ticks.
		/// </summary>
		public static long fireTime = 0;
		public static bool prevFrameGrounded = false;
		public static bool holdingM1;
		public static BodyIndex RailgunnerIndex;
		public void Awake()
		{
			NetworkingAPI.RegisterMessageType<JetpackMsg>();
			Log.Init(Logger);
			

			using (Stream str = GetType().Assembly.GetManifestResourceStream("JetpackJoyrideRailgunner.Bank.bnk"))
			{
				byte[] data = new byte[str.Length];
				str.Read(data, 0, data.Length);
				SoundAPI.SoundBanks.Add(data);
				// Each event name is added as a network sound event so that the EntitySoundManager
				// calls, given IDs of these same names, can emit them.
				NetworkSoundEventDef p = UnityEngine.ScriptableObject.CreateInstance<NetworkSoundEventDef>();
				p.eventName = "PlayJetpack";
				ContentAddition.AddNetworkSoundEventDef(p);
				NetworkSoundEventDef c = UnityEngine.ScriptableObject.CreateInstance<NetworkSoundEventDef>();
				c.eventName = "StopJetpack";
				ContentAddition.AddNetworkSoundEventDef(c);
				p = UnityEngine.ScriptableObject.CreateInstance<NetworkSoundEventDef>();
				p.eventName = "ResumeJetpack";
				ContentAddition.AddNetworkSoundEventDef(p);
			}
			// Resolved on load, when the body catalog is filled; until then this holds the default
			// index.
			RoR2Application.onLoad += delegate { RailgunnerIndex = BodyCatalog.FindBodyIndex("RailgunnerBody"); };
			PlayerCharacterMasterController.onPlayerAdded += delegate (PlayerCharacterMasterController instance)
			{
				Log.LogInfo("Adding component!");
				// Fires on every body spawn of this master, so each new body gets its own
				// component.
				instance.master.onBodyStart += delegate (CharacterBody body)
				{
					try
					{
						JetpackComponent jetpack = body.gameObject.AddComponent<JetpackComponent>();
						jetpack.Playing = false;
						jetpack.obj = body.gameObject;
						// The sound is started and stopped at once; later toggles use only
						// ResumeJetpack and StopJetpack.
						EntitySoundManager.EmitSoundServer(AkSoundEngine.GetIDFromString("PlayJetpack"), body.gameObject);
						EntitySoundManager.EmitSoundServer(AkSoundEngine.GetIDFromString("StopJetpack"), body.gameObject);
					}
					catch (Exception ex)
					{
						Log.LogError($"Couldn't add component! {ex.Message} {ex}");
					}
				};
			};
			Log.LogInfo("Awake done.");
		}

		private void FixedUpdate()
		{
			if (PlayerCharacterMasterController.instances.Count == 0)
			{
				return;
			}

			PlayerCharacterMasterController playerCharacterMaster = PlayerCharacterMasterController.instances.Find(player => player.networkUser != null && player.networkUser.isLocalPlayer);
			if (playerCharacterMaster == null)
			{
				return;
			}

			CharacterBody myBody = playerCharacterMaster.master.GetBody();
			
			if (playerCharacterMaster.bodyMotor != null && myBody != null && playerCharacterMaster.bodyInputs != null)
			{
				CharacterMotor myMotor = playerCharacterMaster.bodyMotor;

				InputBankTest myInputs = playerCharacterMaster.bodyInputs;
				// Returns before holdingM1 is reset, so fireTime keeps its value while another
				// body is in use.
				if (myBody.bodyIndex != RailgunnerIndex)
				{
					return;
				}
				holdingM1 = false;

				if (myBody.TryGetComponent(typeof(JetpackComponent), out Component component) && component is JetpackComponent myJetpack)
				{

					if (Input.GetMouseButton(0))
					{
						holdingM1 = true;
					}
					// Holding adds 12 per tick, so 0 reaches the 200 threshold after 17 ticks
					// (204). Releasing subtracts 2, so a full 550 takes 175 ticks to fall back to
					// 200.
					if (holdingM1) fireTime = Math.Min(550, fireTime + 12);
					else fireTime = Math.Max(0, fireTime - 2);
					// Landing clears the charge, so every flight starts from zero.
					if (myMotor.isGrounded) fireTime = 0;
					
					if (fireTime >= 200 && myInputs.aimDirection.y <= -0.2f && !myMotor.isGrounded && myBody.attackSpeed > 1.5f)
					{
						// The Playing flag makes sure the sound and message are sent only on the
						// change from off to on, not every tick.
						if (!myJetpack.Playing)
						{
							EntitySoundManager.EmitSoundLocal(AkSoundEngine.GetIDFromString("ResumeJetpack"), playerCharacterMaster.body.gameObject);
							myJetpack.Playing = true;
							var identity = playerCharacterMaster.body.GetComponent<NetworkIdentity>();
							new JetpackMsg(true, identity.netId).Send(R2API.Networking.NetworkDestination.Server);
						}
					}
					else
                    {
						if (myJetpack.Playing)
                        {
							EntitySoundManager.EmitSoundLocal(AkSoundEngine.GetIDFromString("StopJetpack"), playerCharacterMaster.body.gameObject);
							var identity = playerCharacterMaster.body.GetComponent<NetworkIdentity>();
							new JetpackMsg(false, identity.netId).Send(R2API.Networking.NetworkDestination.Server);
						}
						// Reset even when already false, so the flag always ends off in this
						// branch.
						myJetpack.Playing = false;
                    }
				}
			}
		}
	}
}
