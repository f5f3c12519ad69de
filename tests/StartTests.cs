using System;
using System.IO;
using Host;
using MIDALIN.Backend;
using UnityEngineStandIn;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void WithoutSteamTheGameQuitsAtStart()
        {
            new Play();
            World.Reset();
            Scene.Register();
            World.LoadScene(Scene.Intro);
            for (int i = 0; i < 10 && !World.QuitRequested; i++) World.Frame();
            Assert.Equal(Scene.Game, World.LoadedScene);
            Assert.True(World.QuitRequested);
            Assert.Contains("MIDALIN 1.0_p", Commands.Show("Canvas/Version"));
        }

        [Fact]
        public void BehindTheCheckEverythingStartsAndTheProfilesAreEmpty()
        {
            var play = new Play();
            Assert.True(World.Errors.Count == 0, string.Join("\n", World.Errors));
            Assert.False(World.QuitRequested);
            Assert.Equal(2, play.Get<QuestManager>("GameManager").QuestList().Count);
            string slots = play.Show("Canvas/Menu/Profiles");
            Assert.Equal(3, slots.Split("<EMPTY>").Length - 1);
            Assert.True(File.Exists(Path.Combine(play.SaveFolder, "m.dat")));
        }
    }
}
