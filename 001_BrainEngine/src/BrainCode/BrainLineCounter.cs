/*
 * Counts the text lines of every .cs file under a directory tree, recursing into each subdirectory
 * before counting the files at the current level. The running total lives in a static field that
 * GetLineCount resets before each walk and returns afterwards.
 */
namespace BrainEngine.BrainCode
{
    public static class BrainLineCounter
    {
        private static int LineCount;

        private static void CountLinesInDirectory(string root_dir)
        {
            // Backslashes become the platform separator here, which also converts the trailing
            // backslash that the recursive call appends to subdirectory paths.
            System.IO.DirectoryInfo directory = new System.IO.DirectoryInfo(root_dir.Replace('\\', System.IO.Path.DirectorySeparatorChar));

            System.IO.FileInfo[] files = directory.GetFiles("*.cs");
            System.IO.DirectoryInfo[] sub_directories = directory.GetDirectories("*.*", System.IO.SearchOption.TopDirectoryOnly);

            // Retrieve all the sub-directories
            foreach (System.IO.DirectoryInfo sub_directory in sub_directories)
                CountLinesInDirectory(System.IO.Path.Combine(root_dir, sub_directory.Name) + "\\");

            // Make sure there are some files, if not... return
            if (files.Length <= 0)
                return;

            for (int count = 0; count < files.Length; count++)
            {
                System.IO.StreamReader reader = System.IO.File.OpenText(files[count].FullName);

                // Each ReadLine result counts as one line, including a last line without a
                // newline; an empty file adds 0.
                while (reader.ReadLine() != null)
                    LineCount++;

                reader.Close();
            }
        }

        public static int GetLineCount(string directory)
        {
            LineCount = 0;
            CountLinesInDirectory(directory);

            return LineCount;
        }
    }
}
