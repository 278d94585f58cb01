/*
 * Edits one INI file by reading all its lines and finding the key with FindKey. A write changes
 * the list and writes every line back. Nothing is cached, so each call sees the file as it is now.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace QualaRa.Common
{
    /// <summary>
    /// Reads and writes "key=value" lines under "[section]" headers of one INI file.
    /// </summary>
    public class IniHelper
    {
        private readonly string _path;

        public IniHelper(string path)
        {
            _path = path;
        }

        /// <summary>
        /// Returns "" when the file, the section or the key is absent.
        /// </summary>
        public string IniReadValue(string section, string key)
        {
            var lines = ReadLines();
            var index = FindKey(lines, section, key);
            // Everything after the first '=' is the value, so "a=b=c" reads as "b=c".
            return index < 0 ? "" : lines[index].Substring(lines[index].IndexOf('=') + 1).Trim();
        }

        /// <summary>
        /// Replaces the key's value, or adds the key (and the section) when absent.
        /// </summary>
        public void IniWriteValue(string section, string key, string value)
        {
            var lines = ReadLines();
            var line = key + "=" + value;
            var index = FindKey(lines, section, key);
            if (index >= 0)
            {
                lines[index] = line;
            }
            else
            {
                // A missing key goes just after the first matching header, ahead of that section's
                // other keys. Without a matching header, a new section is appended at the end.
                var sectionIndex = lines.FindIndex(m => IsSection(m, section));
                if (sectionIndex < 0)
                {
                    lines.Add("[" + section + "]");
                    lines.Add(line);
                }
                else
                {
                    lines.Insert(sectionIndex + 1, line);
                }
            }
            File.WriteAllLines(_path, lines);
        }

        private List<string> ReadLines()
        {
            return File.Exists(_path) ? File.ReadAllLines(_path).ToList() : new List<string>();
        }

        private static bool IsSection(string line, string section)
        {
            // The line is trimmed and compared case-insensitively, so "[Main]" matches section
            // "main".
            return string.Equals(line.Trim(), "[" + section + "]", StringComparison.OrdinalIgnoreCase);
        }

        private static int FindKey(List<string> lines, string section, string key)
        {
            var inSection = false;
            for (var i = 0; i < lines.Count; i++)
            {
                var line = lines[i].Trim();
                // Any header line ends the previous section, and inSection becomes true only if
                // this header matches.
                if (line.StartsWith("["))
                {
                    inSection = IsSection(line, section);
                    continue;
                }
                // separator > 0 skips lines without '=' and lines that start with '='. Keys are
                // trimmed and compared case-insensitively, so " Name =x" matches key "name". The
                // first match wins.
                var separator = line.IndexOf('=');
                if (inSection && separator > 0 && string.Equals(line.Substring(0, separator).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }
    }
}
