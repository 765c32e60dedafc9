/*
 * Tests of ClassInventuraPersist, the local stocktake list, each in a fresh folder: the
 * constructor points XDG_CONFIG_HOME, which .NET on Linux uses for ApplicationData, inside that
 * folder, and Dispose deletes it. Most tests write with one instance and read back with a second
 * instance's Load, so they check what actually reached the disk.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace JaldeRo.Tests
{
    /// <summary>
    /// The local stocktake as MainWindow uses it. Its path has backslashes that are no separators
    /// on Linux, so ApplicationData points two levels inside a fresh folder, and the list and its
    /// archive land inside that folder.
    /// </summary>
    public class InventuraPersistTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance of this class for every test, so each test gets its own
        /// random folder under the temp directory.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public InventuraPersistTests()
        {
            string appData = Path.Combine(root, "a", "b");
            Directory.CreateDirectory(appData);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        private string[] Files()
        {
            return Directory.GetFiles(root, "*", SearchOption.AllDirectories);
        }

        [Fact]
        public void AddSavesAndLoadReadsBack()
        {
            ClassInventuraPersist inventura = new ClassInventuraPersist();
            // The asserts below map the arguments, in order, to Rozlievany, EAN, Nazov, Vaha, Kusy
            // and AlkoholPercenta.
            inventura.Add(true, "8585000000011", "Borovička", 640, 3, 40.0f);
            inventura.Add(false, "8585000000028", "Pivo", 0, 24, 4.5f);
            // Two Adds must leave exactly one Inventura.xml, so each Add rewrites the same file.
            Assert.Single(Files(), f => f.EndsWith("Inventura.xml"));

            ClassInventuraPersist loaded = new ClassInventuraPersist();
            loaded.Load();
            Assert.Equal(2, loaded.zoznam.Count);
            ClassZoznam first = loaded.zoznam[0];
            Assert.True(first.Rozlievany);
            Assert.Equal("8585000000011", first.EAN);
            Assert.Equal("Borovička", first.Nazov);
            Assert.Equal(640, first.Vaha);
            Assert.Equal(3, first.Kusy);
            Assert.Equal(40.0f, first.AlkoholPercenta);
            Assert.Equal("Pivo", loaded.zoznam[1].Nazov);
            Assert.False(loaded.zoznam[1].Rozlievany);
        }

        [Fact]
        public void AddOfListedEanReplacesThatEntry()
        {
            ClassInventuraPersist inventura = new ClassInventuraPersist();
            inventura.Add(false, "8585000000028", "Pivo", 0, 24, 4.5f);
            inventura.Add(false, "8585000000035", "Kofola", 0, 6, 0f);
            // Re-adding 8585000000028 with 30 pieces must drop its old entry and append the new
            // one, so the list reads Kofola then Pivo with Kusy 30.
            inventura.Add(false, "8585000000028", "Pivo", 0, 30, 4.5f);

            ClassInventuraPersist loaded = new ClassInventuraPersist();
            loaded.Load();
            Assert.Equal(new[] { "8585000000035", "8585000000028" }, loaded.zoznam.Select(z => z.EAN));
            Assert.Equal(30, loaded.zoznam[1].Kusy);
        }

        [Fact]
        public void FinishArchivesTheFileAndEmptiesTheList()
        {
            ClassInventuraPersist inventura = new ClassInventuraPersist();
            inventura.Add(false, "8585000000028", "Pivo", 0, 24, 4.5f);
            inventura.Finish();

            Assert.Empty(inventura.zoznam);
            // Only the archive may remain, named with an eight-digit and a six-digit group, so
            // Inventura.xml itself must be gone.
            string archive = Assert.Single(Files());
            Assert.Matches(new Regex(@"Inventura_\d{8}_\d{6}\.xml$"), archive);

            ClassInventuraPersist loaded = new ClassInventuraPersist();
            loaded.Load();
            Assert.Empty(loaded.zoznam);
        }

        [Fact]
        public void UnreadableFileIsNotWrittenOver()
        {
            new ClassInventuraPersist().Add(false, "8585000000028", "Pivo", 0, 24, 4.5f);
            // Cuts the saved list down to XML that cannot be parsed.
            File.WriteAllText(Assert.Single(Files()), "<ClassInventuraPersist><zoznam>");

            ClassInventuraPersist inventura = new ClassInventuraPersist();
            inventura.Load();
            inventura.Add(false, "8585000000035", "Kofola", 0, 6, 0f);
            // Load and Add must not throw, and the broken text must still sit in some file under
            // root.
            Assert.Contains(Files(), f => File.ReadAllText(f) == "<ClassInventuraPersist><zoznam>");
        }

        [Fact]
        public void HashIsSha256OfAsciiInLowercaseHex()
        {
            // This is the standard SHA-256 digest of "abc", so the method must hash the ASCII
            // bytes and write all 32 bytes as 64 lowercase hex digits.
            Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", new ClassHash().GetHashCode("abc"));
        }
    }
}
