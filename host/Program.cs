// The host's entry point: starts the game and reads typed commands, one a line, from standard input.
using System;
using System.IO;

namespace BeachChaos.Host
{
    /// <summary>
    /// `dotnet run --project host [-- --prefs FILE]`; PlayerPrefs are kept in FILE, by default in
    /// the user's config folder.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string prefsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BeachChaos", "PlayerPrefs.json");
            int prefsIndex = Array.IndexOf(args, "--prefs");
            if (prefsIndex >= 0 && prefsIndex + 1 < args.Length)
                prefsPath = args[prefsIndex + 1];

            var game = new Game(prefsPath);
            string line;
            while (!game.HasQuit && (line = Console.ReadLine()) != null)
            {
                Console.Out.Write(game.Execute(line));
                if (line.Trim() == "quit")
                    break;
            }
            return 0;
        }
    }
}
