using System;
using System.Linq;
using ExamplePlugin;
using Game;
using R2API;
using R2API.Networking;
using R2API.Networking.Interfaces;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

namespace JetpackJoyrideRailgunner.Tests
{
    // Each test loads the plugin into the stand-in game, as BepInEx does, after resetting the static state.
    public class JetpackTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test;
        /// NetworkServer.active is not reset here because Program.Start sets it back to true.
        /// </summary>
        public JetpackTests()
        {
            JetpackPlugin.fireTime = 0;
            PlayerCharacterMasterController.instances.Clear();
            PlayerCharacterMasterController.onPlayerAdded = null;
            RoR2Application.onLoad = null;
            BodyCatalog.bodyNames = new string[0];
            NetworkingAPI.messageTypes.Clear();
            SoundAPI.SoundBanks.banks.Clear();
            NetworkSoundEventCatalog.defs.Clear();
            AkSoundEngine.played.Clear();
        }

        private static string[] Played() => AkSoundEngine.played.Select(sound => sound.name).ToArray();

        [Fact]
        public void LoadingRegistersTheMessageTheBankAndTheNetworkSounds()
        {
            Program.Start("RailgunnerBody");

            Assert.Equal(typeof(JetpackMsg), NetworkingAPI.messageTypes[typeof(JetpackMsg).FullName]);
            Assert.Single(SoundAPI.SoundBanks.banks);
            Assert.Equal(new[] { "PlayJetpack", "StopJetpack", "ResumeJetpack" }, NetworkSoundEventCatalog.defs.Select(def => def.eventName));
            // Program.Start fills the body names before it raises onLoad, so both sides are 1, the
            // index of RailgunnerBody in that list.
            Assert.Equal(BodyCatalog.FindBodyIndex("RailgunnerBody"), JetpackPlugin.RailgunnerIndex);
        }

        [Fact]
        public void BodyStartAddsAJetpackAndPlaysItsSoundsForEveryone()
        {
            CharacterBody body = Program.Start("RailgunnerBody");

            JetpackComponent jetpack = body.GetComponent<JetpackComponent>();
            Assert.False(jetpack.Playing);
            Assert.Same(body.gameObject, jetpack.obj);
            // The sound is expected to start and stop at once as the body starts, both times on
            // the body's own object, which leaves Playing false.
            Assert.Equal(new[] { ("PlayJetpack", body.gameObject), ("StopJetpack", body.gameObject) }, AkSoundEngine.played);
        }

        // As a client in multiplayer, behind the host's player: this client's input drives its own body.
        [Theory]
        [InlineData(typeof(JetpackPlugin))]
        [InlineData(typeof(ExamplePlugin.ExamplePlugin))]
        public void FiringDownInTheAirPlaysTheJetpackUntilLanding(Type pluginType)
        {
            // The host's player is added first with the same body name, so the checks below also
            // show that the sounds go to this client's body.
            CharacterBody body = Program.Start("RailgunnerBody", "RailgunnerBody", pluginType);
            AkSoundEngine.played.Clear();

            // At attack speed 2, 16 steps give a fire time of 16 × 12 = 192, which must still be
            // silent.
            for (int i = 0; i < 16; i++)
            {
                Program.Step(true, false, -0.5f, 2);
            }
            Assert.Empty(AkSoundEngine.played);

            // The fire time reaches 204: on this client, then, through the message, by the server for everyone.
            Program.Step(true, false, -0.5f, 2);
            // This second step adds no sound, so the jetpack is expected to start once as the
            // threshold is crossed, not on every step above it.
            Program.Step(true, false, -0.5f, 2);
            Assert.Equal(new[] { "ResumeJetpack", "ResumeJetpack" }, Played());

            Program.Step(false, true, -0.5f, 2);
            Assert.Equal(new[] { "ResumeJetpack", "ResumeJetpack", "StopJetpack", "StopJetpack" }, Played());
            Assert.All(AkSoundEngine.played, sound => Assert.Same(body.gameObject, sound.gameObject));
        }

        [Theory]
        [InlineData("CommandoBody", -0.5f, 2f)]
        [InlineData("RailgunnerBody", 0f, 2f)]
        [InlineData("RailgunnerBody", -0.5f, 1.5f)]
        public void NoJetpackForAnotherBodyALevelAimOrAnAttackSpeedOf1_5(string bodyName, float aimY, float attackSpeed)
        {
            Program.Start(bodyName);
            AkSoundEngine.played.Clear();

            // Fifty firing steps are more than the 17 that start the jetpack in the test above, so
            // any silence here comes from the body, the aim or the attack speed.
            for (int i = 0; i < 50; i++)
            {
                Program.Step(true, false, aimY, attackSpeed);
            }
            Assert.Empty(AkSoundEngine.played);
        }

        [Fact]
        public void FireTimeClimbsBy12To550FallsBy2WhenLetGoAndResetsOnTheGround()
        {
            Program.Start("RailgunnerBody");

            // A step without firing at 0 leaves the fire time at 0 instead of taking it down to
            // -2.
            Program.Step(false, false, 0, 1);
            Assert.Equal(0, JetpackPlugin.fireTime);
            Program.Step(true, false, 0, 1);
            Assert.Equal(12, JetpackPlugin.fireTime);
            for (int i = 0; i < 50; i++)
            {
                Program.Step(true, false, 0, 1);
            }
            // Without the cap, 50 more steps of 12 would give 12 + 600 = 612.
            Assert.Equal(550, JetpackPlugin.fireTime);
            Program.Step(false, false, 0, 1);
            Assert.Equal(548, JetpackPlugin.fireTime);
            Program.Step(true, true, 0, 1);
            Assert.Equal(0, JetpackPlugin.fireTime);
        }

        [Fact]
        public void JetpackMessageHasTheServerPlayOnItsObjectForEveryone()
        {
            CharacterBody body = Program.Start("RailgunnerBody");
            // A second networked object means the server must find the body by its id, because it
            // is no longer the only object registered.
            new GameObject("OtherBody").AddComponent<NetworkIdentity>();
            AkSoundEngine.played.Clear();
            NetworkInstanceId netId = body.GetComponent<NetworkIdentity>().netId;

            new JetpackMsg(true, netId).Send(NetworkDestination.Server);
            new JetpackMsg(false, netId).Send(NetworkDestination.Server);
            Assert.Equal(new[] { ("ResumeJetpack", body.gameObject), ("StopJetpack", body.gameObject) }, AkSoundEngine.played);

            // With the server inactive the message is expected to play nothing, so the count stays
            // at the two sounds above.
            NetworkServer.active = false;
            new JetpackMsg(true, netId).Send(NetworkDestination.Server);
            Assert.Equal(2, AkSoundEngine.played.Count);
        }
    }
}
