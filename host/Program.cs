using System;
using System.IO;

namespace WelneDor.BitPit.Host
{
    /// <summary>
    /// The start: dotnet run --project host [-- SCENE], then commands on standard input, one a line.
    /// Settings and the high score are kept in ~/.local/share/WelneDor/prefs.txt.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string scene = args.Length > 0 ? args[0] : "Intro";
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "WelneDor");
            Directory.CreateDirectory(folder);

            Session session = new Session(Console.Out, Path.Combine(folder, "prefs.txt"));
            if (!session.Start(scene))
                return 1;
            string line;
            while ((line = Console.ReadLine()) != null && session.Do(line))
            {
            }
            return 0;
        }
    }
}
