using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using MIDALIN;
using UnityEngine;
using UnityEngineStandIn;
using Object = UnityEngine.Object;

namespace Tests
{
    /// The game scene as the host loads it, behind the Steam check: BuildManager is removed before
    /// the first frame. Each game starts from fresh statics and an empty save folder.
    public class Play
    {
        public readonly Commands Commands = new Commands();
        public readonly string SaveFolder;

        public Play(string saveFolder = null)
        {
            SaveFolder = Fresh(saveFolder);
            World.LoadScene(Scene.Game);
            Object.DestroyImmediate(Object.FindObjectsOfType(typeof(BuildManager)).Cast<BuildManager>().Single());
            World.Frame();
            World.Frame();
        }

        /// A new process: fresh statics, an empty world with the scenes registered, and the save
        /// folder (a new empty one unless given).
        public static string Fresh(string saveFolder = null)
        {
            ResetStatics();
            World.Reset();
            World.Quiet = true;
            saveFolder = saveFolder ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(saveFolder);
            Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", saveFolder);
            UnityEngine.Random.InitState(7);
            Scene.Register();
            return saveFolder;
        }

        /// The statics of the game's types as they were when the tests began, as a new process has them.
        static void ResetStatics()
        {
            foreach (Saved s in saved)
            {
                if (!s.Field.IsInitOnly) s.Field.SetValue(null, s.Value);
                if (s.Value is IDictionary d) { d.Clear(); foreach (DictionaryEntry e in (ArrayList)s.Contents) d.Add(e.Key, e.Value); }
                else if (s.Value is Array a) Array.Copy((Array)s.Contents, a, a.Length);
                else if (s.Value is IList l) { l.Clear(); foreach (object x in (ArrayList)s.Contents) l.Add(x); }
            }
        }

        class Saved { public FieldInfo Field; public object Value, Contents; }

        static readonly List<Saved> saved = new List<Saved>();

        /// The port of the leaderboard server the game is pointed at (GAME_SERVER_URL).
        public static readonly int ServerPort = FreePort();

        static int FreePort()
        {
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [ModuleInitializer]
        internal static void SaveStatics()
        {
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + ServerPort + "/");
            var types = typeof(GameManager).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
                .Concat(new[] { typeof(MIDALIN.Backend.StagedAction<MIDALIN.Backend.IntAction>), typeof(MIDALIN.Backend.StagedAction<MIDALIN.Backend.EnumAction>) });
            foreach (Type t in types)
            {
                RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsLiteral) continue;
                    object v = f.GetValue(null);
                    object contents = v is IDictionary d ? new ArrayList(d.Cast<DictionaryEntry>().ToList())
                        : v is Array a ? a.Clone() : v is IList l ? new ArrayList(l) : (object)null;
                    saved.Add(new Saved { Field = f, Value = v, Contents = contents });
                }
            }
        }

        public string Do(params string[] lines)
        {
            string output = string.Empty;
            foreach (string line in lines) output += Commands.Execute(line);
            return output;
        }

        public string Show(string path) { return Commands.Show(path); }

        /// A new adventurer in the profile slot, as the main menu and character creation make one.
        public void NewCharacter(int slot = 0, string attribute = "POW")
        {
            Do("call GameManager GameManager.SelectProfile " + slot,
                "call GameManager GameManager.ResetGame",
                "call GameManager GameManager.RenewPlayer",
                "call GameManager FungusHooks.ResetSystem",
                "call Character ShopController.ResetShop",
                "call GameManager TitleManager.ResetTitles",
                "call GameManager Bulletin.ResetBulletin",
                "call GameManager Diary.Reset",
                "call GameManager TutorialManager.Reset",
                "call Character CharacterController.Reset",
                "call Character CharacterController.Spawn",
                "call Character CharacterController.SetBackground 0",
                "call Character CharacterController.SetChoosenAttribute " + attribute);
        }

        /// Starts the quest of that title through the console's index, and returns it.
        public MIDALIN.Backend.Quest StartQuest(string title)
        {
            var quests = Get<MIDALIN.Backend.QuestManager>("GameManager").QuestList();
            int index = quests.FindIndex(q => q.Title == title);
            Do("call GameManager GameManager.StartQuest " + index);
            return quests[index];
        }

        /// Clicks an option of the quest canvas and waits for it to be taken.
        public string Choose(int option) { return Do("click Canvas/Quest/Options/opt" + option, "wait 0.5"); }

        public T Get<T>(string path) where T : Component { return World.Find(path).GetComponent<T>(); }

        public GameManager GameManager { get { return Get<GameManager>("GameManager"); } }
    }
}
