using System.IO;
using BrainEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrainEngine.Tests
{
    public class PackTests
    {
        [Fact]
        public void PackedFolderIsReadBackByNameWithoutExtension()
        {
            string root = Directory.CreateTempSubdirectory().FullName + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(Path.Combine(root, "Content", "Maps", "Sub"));
            File.WriteAllBytes(Path.Combine(root, "Content", "Maps", "start.xnb"), new byte[] { 1, 2, 3 });
            File.WriteAllBytes(Path.Combine(root, "Content", "Maps", "Sub", "Second.xnb"), new byte[] { 4, 5 });
            File.WriteAllBytes(Path.Combine(root, "Content", "Maps", "notes.txt"), new byte[] { 9 });
            string pack = Path.Combine(root, "Maps.bpa");

            // Only files with a listed extension go into the pack, so notes.txt stays out and the
            // pack holds two entries.
            new BrainPacker().Pack(root, Path.Combine(root, "Content", "Maps"), pack, new string[] { ".xnb" });
            BrainPackerContent content = new BrainPacker(pack).Content;

            Assert.Equal(2, content.mEntries.Length);
            Assert.Equal(new byte[] { 1, 2, 3 }, content.GetData("Content\\Maps\\start").ToArray());
            // Entries are found by their path below the root without the extension, in any letter
            // case.
            Assert.Equal(new byte[] { 4, 5 }, content.GetData("content\\maps\\sub\\second", new byte[16]).ToArray());
            Assert.Null(content.GetData("content\\maps\\notes"));
            Directory.Delete(root, true);
        }
    }
}
