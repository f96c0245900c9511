/*
 * Packs a directory tree into one file and reads entries back by name. Pack writes an entry count,
 * then each file's name length, ASCII name, offset and length, and then all file bytes in the same
 * order. BrainPackerContent reads that table into an array and a lowercase name lookup, and it
 * remembers where the data region starts. GetData seeks to that start plus the entry's offset.
 * BrainPacker wraps opening such a file or writing a new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace BrainEngine
{
    public class BrainPackerContent
    {
        BinaryReader mFile;
        public BrainPackerContentEntry[] mEntries;
        public byte[] mData;

        /// <summary>
        /// For example, "Content\Maps\start.xnb" is keyed as "content\maps\start", so callers must
        /// ask with '\' separators and without .xnb.
        /// </summary>
        Dictionary<string, int> mLookupTable;
        long mBytesStartIndex;

        public BrainPackerContent() { }

        public BrainPackerContent(String file)
        {
            mFile = new BinaryReader(File.Open(file.Replace('\\', Path.DirectorySeparatorChar), FileMode.Open, FileAccess.Read, FileShare.Read));
            int size = mFile.ReadInt32();
            mLookupTable = new Dictionary<string, int>(size);
            mEntries = new BrainPackerContentEntry[size];

            for (int i = 0; i < mEntries.Length; i++)
            {
                //read filename size
                int fsize = mFile.ReadInt32();
                //copy file data
                mEntries[i].Name = System.Text.Encoding.ASCII.GetString(mFile.ReadBytes(fsize), 0, fsize);
                mEntries[i].DataIndex = mFile.ReadInt32();
                mEntries[i].DataLength = mFile.ReadInt32();

                string nm = mEntries[i].Name;
                if (mEntries[i].Name.EndsWith(".xnb"))
                    nm = mEntries[i].Name.Substring(0, mEntries[i].Name.Length - 4);

                // Two names that map to the same key, such as "a.xnb" and "A", make Dictionary.Add
                // throw.
                mLookupTable.Add(nm.ToLower(), i);
            }
            // The offsets stored in the table are relative to this position, which is the first
            // byte after the table.
            mBytesStartIndex = mFile.BaseStream.Position;

        }

        /// <summary>
        /// Returns null for an unknown name. Otherwise it allocates a new array of exactly the
        /// entry's length on each call.
        /// </summary>
        public MemoryStream GetData(string file)
        {
            file = file.ToLower();
            int index;
            if (mLookupTable.TryGetValue(file, out index))
            {
                mFile.BaseStream.Seek(mBytesStartIndex + mEntries[index].DataIndex, SeekOrigin.Begin);
                return new MemoryStream(mFile.ReadBytes(mEntries[index].DataLength));
                
            }
            return null;
        }

        public MemoryStream GetData(string file, byte[] bytebuffer)
        {
            file = file.ToLower();
            int index;
            
            if (mLookupTable.TryGetValue(file, out index))
            {

                //check if we can safely deliver the cached buffer
                if(mEntries[index].DataLength >= bytebuffer.Length)
                    return GetData(file);

                // This path is reached only when the entry is shorter than bytebuffer. Entries of
                // equal or greater length go through the allocating overload instead.
                mFile.BaseStream.Seek(mBytesStartIndex + mEntries[index].DataIndex, SeekOrigin.Begin);
                int len = 0;
                // Read may return fewer bytes than asked, so it loops until the whole entry is in
                // the buffer, or the file ends short of it.
                while (len < mEntries[index].DataLength)
                {
                    int read = mFile.Read(bytebuffer, len, mEntries[index].DataLength-len);
                    if (read == 0)
                        break;
                    len += read;
                }

                if (len != mEntries[index].DataLength)
                    throw new Exception("Failed to read all bytes from file");

                // The stream wraps bytebuffer limited to the entry's bytes, so its contents change
                // when a later call reuses the buffer.
                return new MemoryStream(bytebuffer, 0, mEntries[index].DataLength);

            }
            return null;
        }
    }



    /// <summary>
    /// Allows to read contents from a packed file
    /// </summary>
    public class BrainPacker
    {
        #region Properties
        BrainPackerContent mContent;
        public BrainPackerContent Content { get { return mContent; } }
        #endregion

        public BrainPacker() { }

       

        /// <summary>
        /// Constructor. Given a packed file, it will read its table of contents
        /// </summary>
        /// <param name="directory"></param>
        public BrainPacker(string directory)
        {
            mContent = new BrainPackerContent(directory);
        }


        /// <summary>
        /// Writes the files under sDir (see SearchDirectories) into packfile in the layout that
        /// BrainPackerContent reads, named by their path relative to masterdirectory with '\'
        /// separators, e.g. "Content\Maps\start.xnb".
        /// </summary>
        public void Pack(string masterdirectory, string sDir, string packfile, string[] validextensions)
        {
            List<string> files = new List<string>();
            SearchDirectories(masterdirectory, sDir, files, validextensions);
            using (BinaryWriter writer = new BinaryWriter(File.Create(packfile)))
            {
                // Offsets start at zero and advance by each file's length, so files of 100 and 40
                // bytes get offsets 0 and 100.
                writer.Write(files.Count);
                int index = 0;
                foreach (string f in files)
                {
                    // Names are stored with '\' separators on every platform, which is the form
                    // the reader's lookup keys use.
                    byte[] name = Encoding.ASCII.GetBytes(f.Replace(Path.DirectorySeparatorChar, '\\'));
                    int length = (int)new FileInfo(masterdirectory + f).Length;
                    writer.Write(name.Length);
                    writer.Write(name);
                    writer.Write(index);
                    writer.Write(length);
                    index += length;
                }
                foreach (string f in files)
                {
                    writer.Write(File.ReadAllBytes(masterdirectory + f));
                }
            }
        }

        void ReadAllFiles(string masterdirectory, string sDir, List<string> files, string[] validextensions)
        {
            foreach (string f in Directory.GetFiles(sDir))
            {

                // sub is the path with the masterdirectory prefix removed. Pack joins the two
                // again by plain concatenation, so masterdirectory must match the start of each
                // path that Directory.GetFiles returns.
                string sub = f.Substring(masterdirectory.Length, f.Length - masterdirectory.Length);

                // A null extension list accepts every file. Otherwise the lowercased relative path
                // is tested against each listed suffix.
                if (validextensions != null)
                {
                    for (int i = 0; i < validextensions.Length; i++)
                    {
                        if (sub.ToLower().EndsWith(validextensions[i]))
                            files.Add(sub);
                    }
                }
                else
                {
                    files.Add(sub);
                }

            }
        }

        void SearchDirectories(string masterdirectory, string sDir, List<string> files, string[] validextensions)
        {
            try
            {
                ReadAllFiles(masterdirectory, sDir, files, validextensions);

                foreach (string d in Directory.GetDirectories(sDir))
                {
                    SearchDirectories(masterdirectory, d, files, validextensions);
                }
            }
            catch (System.Exception excpt)
            {
                // An exception ends the walk of this directory and its subdirectories. Files
                // already added stay in the list, and Pack carries on with them.
                Console.WriteLine(excpt.Message);
            }
        }

    }
}
