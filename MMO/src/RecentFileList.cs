/*
 * Keeps up to five map paths in memory, newest first, and mirrors them in a current-user registry
 * key. Load rebuilds the list from values File1 to File5, Add and Remove reorder it, and Save
 * writes all five slots back. Save replaces whatever was stored, so Load should come before any
 * Add or Save.
 */
using System.Collections.Generic;
using Microsoft.Win32;

namespace MMO
{
    /// <summary>
    /// The most recently opened maps, newest first, kept under a registry key of the current user
    /// as values File1 to File5.
    /// </summary>
    public class RecentFileList
    {
        private const int maxFileCount = 5;
        private List<string> files = new List<string>();

        public void Load(string keyPath)
        {
            files.Clear();
            RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath);
            if (key != null)
            {
                try
                {
                    for (int i = 0; i < maxFileCount; i++)
                    {
                        // A missing value reads as "" and is skipped, so gaps close up; e.g.
                        // stored File1 and File3 load as entries 0 and 1.
                        string path = key.GetValue("File" + (i + 1), "").ToString();
                        if (path.Length > 0)
                        {
                            files.Add(path);
                        }
                    }
                }
                finally
                {
                    key.Close();
                }
            }
        }

        public void Save(string keyPath)
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey(keyPath);
            try
            {
                for (int i = 0; i < maxFileCount; i++)
                {
                    // Slots past the list's end are written as "", which clears entries left from
                    // a longer earlier list.
                    key.SetValue("File" + (i + 1), i < files.Count ? files[i] : "");
                }
            }
            finally
            {
                key.Close();
            }
        }

        public int GetFileCount()
        {
            return files.Count;
        }

        public int GetMaxFileCount()
        {
            return maxFileCount;
        }

        public string GetFilePath(int index)
        {
            // The index must be below GetFileCount, or the list throws.
            return files[index];
        }

        /// <summary>
        /// Puts the file first; a file already listed moves up, and the oldest falls off.
        /// </summary>
        public void Add(string path)
        {
            // Removing first, by exact case-sensitive match, keeps each path listed only once.
            Remove(path);
            files.Insert(0, path);
            if (files.Count > maxFileCount)
            {
                // One insert leaves at most one entry too many, so dropping index 5 removes only
                // the oldest.
                files.RemoveAt(maxFileCount);
            }
        }

        public void Remove(string path)
        {
            files.Remove(path);
        }
    }
}
