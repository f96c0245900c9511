/*
 * Static file helpers that work relative to the process's current directory. The single-argument
 * FindFile searches recursively from "." for an exact, case-sensitive name and returns the full
 * path, or "" if nothing matches. GetAllDirectoryFiles lists one directory by search pattern.
 * SetRootDirectory changes the current directory, so it decides where every relative lookup here
 * starts.
 */
using System;
using System.IO;

namespace BrainEngine
{
    public static class GameData
    {
        public static bool FileExists(string file)
        {
            return File.Exists(file);
        }

        public static string FindFile(string file)
        {
            // A failed search is reported on the console, and "" is still returned to the caller.
            string path = FindFile(".", file);
            if (path == "")
            {
                Console.Write("Failed to find file {0}", file);
            }
            return path;
        }

        /// <summary>
        /// Subdirectories are searched before the files directly in root, so a deeper match wins
        /// over a file with the same name at this level. No exception is caught, so a root that
        /// does not exist throws.
        /// </summary>
        public static string FindFile(string root, string file)
        {
            DirectoryInfo directory = new DirectoryInfo(root.Replace('\\', Path.DirectorySeparatorChar));
            FileInfo[] files = directory.GetFiles("*.*");
            DirectoryInfo[] directories = directory.GetDirectories("*.*");
            foreach (DirectoryInfo dir in directories)
            {
                string found = FindFile(root + "\\" + dir.Name, file);
                if (found != "")
                {
                    return found;
                }
            }
            foreach (FileInfo fi in files)
            {
                // This uses ordinal string equality, so "Map.xnb" does not match "map.xnb".
                if (fi.Name == file)
                {
                    return fi.FullName;
                }
            }
            return "";
        }

        /// <summary>
        /// extension is a search pattern such as "*.xnb". relative_directory should end with a
        /// separator because names are appended directly. The method returns null, not an empty
        /// array, when nothing matches.
        /// </summary>
        public static string[] GetAllDirectoryFiles(string relative_directory, string extension)
        {
            DirectoryInfo directory = new DirectoryInfo(relative_directory.Replace('\\', Path.DirectorySeparatorChar));
            FileInfo[] files = directory.GetFiles(extension);
            if (files.Length > 0)
            {
                string[] file_names = new string[files.Length];
                for (int i = 0; i < files.Length; i++)
                {
                    file_names[i] = relative_directory + files[i].Name;
                }
                return file_names;
            }
            return null;
        }

        /// <summary>
        /// Relative paths such as "Content\\Maps.bpa" are found from here on.
        /// </summary>
        public static void SetRootDirectory(string root_directory)
        {
            // The current directory belongs to the whole process, so this affects relative paths
            // on every thread.
            Directory.SetCurrentDirectory(root_directory);
        }
    }
}
