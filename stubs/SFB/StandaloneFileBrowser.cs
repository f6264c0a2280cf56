// Stand-in for the StandaloneFileBrowser plug-in: its dialogs are on the console. The title is
// printed and the next input line is the chosen path; an empty line is Cancel.
using System;
using System.IO;

namespace SFB
{
    public static class StandaloneFileBrowser
    {
        private static string Ask(string title)
        {
            Console.Out.WriteLine("[dialog] " + title + ": enter a path (empty to cancel)");
            return Console.In.ReadLine()?.Trim() ?? string.Empty;
        }

        public static string[] OpenFilePanel(string title, string directory, string extension, bool multiselect)
        {
            var path = Ask(title);
            while (path.Length > 0 && !File.Exists(path))
            {
                Console.Out.WriteLine("[dialog] no such file: " + path);
                path = Ask(title);
            }
            return path.Length == 0 ? new string[0] : new[] { path };
        }

        public static string SaveFilePanel(string title, string directory, string defaultName, string extension)
        {
            var path = Ask(title + " (" + defaultName + "." + extension + ")");
            if (path.Length > 0 && !path.EndsWith("." + extension)) path += "." + extension;
            return path;
        }
    }
}
