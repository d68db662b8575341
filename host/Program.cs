// The console host: starts the game at a scene, runs the frame loop and reads the player's commands.
using System;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string scene = "Intro";
            for (int i = 0; i + 1 < args.Length; i++)
                if (args[i] == "--scene") scene = args[i + 1];
            Scenes.Start(scene);
            string line;
            while ((line = Console.ReadLine()) != null)
                if (!Commands.Run(line)) break;
            return 0;
        }
    }
}
