using System;
using UnityEngineStandIn;

namespace Host
{
    /// <summary>
    /// Starts at the first scene and runs the player loop, reading the player's commands from
    /// standard input, one a line.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Scene.Register();
            World.LoadScene(Scene.Intro);
            Console.Write("-- scene " + World.LoadedScene + " --" + Environment.NewLine + Commands.Show(null));
            var commands = new Commands();
            int scene = World.LoadedScene;
            // The engine's part until the game waits for the player: the intro, then the game scene.
            for (int frame = 0; frame < 10000 && !World.QuitRequested && (World.LoadedScene != Scene.Game || frame == 0 || scene != Scene.Game); frame++)
            {
                World.Frame();
                if (World.LoadedScene != scene) { scene = World.LoadedScene; World.Frame(); break; }
            }
            Console.Write("-- scene " + World.LoadedScene + " --" + Environment.NewLine + Commands.Show(null));
            string line;
            while (!World.QuitRequested && !commands.Quit && (line = Console.ReadLine()) != null)
            {
                try { Console.Write(commands.Execute(line)); }
                catch (Exception e) { Console.WriteLine(e.Message); }
            }
            if (World.QuitRequested) Console.WriteLine("The game quit.");
            return 0;
        }
    }
}
