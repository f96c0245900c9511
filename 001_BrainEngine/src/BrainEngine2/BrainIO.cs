/*
 * Searches a directory tree for a file by name, ignoring case, and returns its path relative to
 * the search root. FindFileWithName lowercases the name once and hands it to
 * RecurseTextureDirectory. That method checks the files of one directory before going depth-first
 * into each subdirectory, and it stops at the first match. Any exception is caught and the result
 * is null.
 */
using System;

using BrainEngine;
using System.IO;

namespace BrainEngine.BrainEngine2
{
    public static class BrainIO
    {
        public static void Initialize()
        {
            
        }

        /// <summary>
        /// rootdir should end with a backslash, because subdirectory names are appended to it
        /// directly. The path that is returned ends with the lowercased name, not the file's real
        /// casing. For example, rootdir "Content\" and a file in "Tex" give "Content\Tex\" plus the
        /// lowercased name.
        /// </summary>
        public static string FindFileWithName(string rootdir, string name)
        {
            try
            {
                name = name.ToLower();
                string file = RecurseTextureDirectory("", rootdir, name);
                return file;
            }
            catch (System.Exception e)
            {
                BrainDebugger.Log(e);
            }
            return null;
        }

        static private string RecurseTextureDirectory(string base_dir, string root_dir, string name)
        {
            try
            {
                // Paths are built with backslashes and converted to the platform separator only
                // here, just before the directory is opened.
                DirectoryInfo directory = new DirectoryInfo((base_dir + root_dir).Replace('\\', Path.DirectorySeparatorChar));
                FileInfo[] files = directory.GetFiles("*.*");
                if (files.Length > 0)
                {
                    for (int i = 0; i < files.Length; i++)
                    {
                        string filename = files[i].Name.ToLower();
                        if (filename == name)
                        {
                            return root_dir + name;
                        }
                    }
                }

                DirectoryInfo[] directories = directory.GetDirectories("*.*");
                foreach (DirectoryInfo dir in directories)
                {
                    // base_dir stays fixed while root_dir grows one "dir\" level per call, so the
                    // returned path leaves out base_dir.
                    string ret = RecurseTextureDirectory(base_dir, root_dir + dir.Name + @"\", name);
                    if (ret != null)
                    {
                        return ret;
                    }
                }


            }
            catch (Exception e)
            {
                Console.Write(e.ToString());
            }
            return null;
        }
    }
}
