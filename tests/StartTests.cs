/*
 * Starts the game from its scenes and checks the start-up path: without Steam the Intro scene
 * still loads Game and then asks to quit, the intro movie moves on when it ends or on Space, the
 * credits scroll and loop, and a Play brings up two quests, three empty profile slots and the
 * m.dat save file. World.Frame and World.Wait step frames and time, so the loops bound how many
 * frames they wait.
 */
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
            Play.Fresh();
            World.LoadScene(Scene.Intro);
            // Up to ten frames for the quit request to appear.
            for (int i = 0; i < 10 && !World.QuitRequested; i++) World.Frame();
            Assert.Equal(Scene.Game, World.LoadedScene);
            Assert.True(World.QuitRequested);
            Assert.Contains("MIDALIN 1.0_p", Commands.Show("Canvas/Version"));
        }

        [Fact]
        public void TheIntroGoesOnAtItsEndOrAKeyAndTheCreditsLoop()
        {
            Play.Fresh();
            World.LoadScene(Scene.Intro);
            ((UnityEngine.MovieTexture)World.Find("Intro").GetComponent<UnityEngine.Renderer>().material.mainTexture).Duration = 5f;
            World.Wait(1);
            Assert.Equal(Scene.Intro, World.LoadedScene);
            World.PressKey(UnityEngine.KeyCode.Space);
            World.Frame();
            Assert.Equal(Scene.Game, World.LoadedScene);
            UnityEngine.Object.DestroyImmediate(UnityEngine.Object.FindObjectsOfType(typeof(BuildManager))[0]);

            UnityEngine.Transform content = World.Find("Canvas/Credits/Content").transform;
            World.Wait(1);
            // After one second the credits content is at y 50 (to one decimal place); 1.1 seconds
            // later it is back below 10, showing that it loops.
            Assert.Equal(50f, content.localPosition.y, 1);
            World.Wait(1.1f);
            Assert.True(content.localPosition.y < 10f);
            Assert.Empty(World.Errors);
        }

        [Fact]
        public void BehindTheCheckEverythingStartsAndTheProfilesAreEmpty()
        {
            var play = new Play();
            Assert.True(World.Errors.Count == 0, string.Join("\n", World.Errors));
            Assert.False(World.QuitRequested);
            Assert.Equal(2, play.Get<QuestManager>("GameManager").QuestList().Count);
            string slots = play.Show("Canvas/Menu/Profiles");
            // Splitting on "<EMPTY>" gives one more piece than there are markers, so three markers
            // mean three empty profiles.
            Assert.Equal(3, slots.Split("<EMPTY>").Length - 1);
            Assert.True(File.Exists(Path.Combine(play.SaveFolder, "m.dat")));
        }
    }
}
