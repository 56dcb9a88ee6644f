// Stand-in for the standalone file browser (SFB): the chosen path is the next line of standard
// input, and an empty line is a cancel. Written from this project's calls.
using System;

namespace SFB
{
    public struct ExtensionFilter
    {
        public ExtensionFilter(string filterName, params string[] filterExtensions)
        {
        }
    }

    public static class StandaloneFileBrowser
    {
        public static string[] OpenFilePanel(string title, string directory, ExtensionFilter[] extensions, bool multiselect)
        {
            string path = Console.ReadLine()?.Trim();
            return string.IsNullOrEmpty(path) ? new string[0] : new[] { path };
        }
    }
}
