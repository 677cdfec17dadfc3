// Host: the console program; starts a scene and reads commands from standard input, one per line.
using System;
using System.Globalization;

namespace Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Session.Echo = true;
            string mode = args.Length > 0 ? args[0] : "game";
            Session session = mode == "editor" ? Session.Editor(args.Length > 1 ? args[1] : "level.json")
                : mode == "generator" ? Session.Generator()
                : Session.Game("game.prefs.json");
            Console.WriteLine("ready (" + mode + "); type help for the commands");
            string line;
            while (!session.Ended && (line = Console.ReadLine()) != null)
            {
                session.Do(line);
            }
            session.Do("quit");
        }
    }
}
