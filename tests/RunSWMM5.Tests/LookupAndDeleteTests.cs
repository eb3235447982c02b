/*
 * Runs RunSWMM5.exe's -lookup, -d and -createMDB modes with mono and checks only the files they
 * leave behind. -lookup writes two soil tables under APPDATA and does not overwrite them. -d
 * leaves the SQL file in place when its folder or its file argument is missing. -createMDB makes
 * no database, since ADOX.Catalog.Create throws.
 */
using System.IO;
using Xunit;

namespace RunSWMM5.Tests
{
    /// <summary>-lookup's default soil tables, -d's argument checks, and -createMDB without Jet.</summary>
    public class LookupAndDeleteTests
    {
        [Fact]
        public void Lookup_WritesBothSoilTables_AndKeepsOneAlreadyThere()
        {
            // This folder becomes APPDATA for the run, so the tables are written inside it.
            string appData = ProgramRun.NewFolder();
            string tables = Path.Combine(appData, "PCSWMM", "Lookup Tables");
            string us = Path.Combine(tables, "Soil characteristics US units.txt");
            string si = Path.Combine(tables, "Soil characteristics SI units.txt");

            using (ProgramRun run = ProgramRun.Mono(ProgramRun.Exe, appData, "-lookup"))
            {
                run.WaitForExit();
            }
            Assert.Equal(12, File.ReadAllLines(us).Length);
            Assert.Equal("Sand\t 120.4\t 49.02\t 0.41", File.ReadAllLines(si)[1]);

            // The second run must leave the edited US table unchanged and still have the SI table
            // in place.
            File.WriteAllText(us, "edited");
            using (ProgramRun run = ProgramRun.Mono(ProgramRun.Exe, appData, "-lookup"))
            {
                run.WaitForExit();
            }
            Assert.Equal("edited", File.ReadAllText(us));
            Assert.Equal(12, File.ReadAllLines(si).Length);
        }

        [Fact]
        public void Delete_RunsNothing_WithoutTheFolderOrAnArgument()
        {
            string folder = ProgramRun.NewFolder();
            string sql = Path.Combine(folder, "delete.sql");
            File.WriteAllText(sql, "DELETE FROM results\n");

            // The first set names a folder that does not exist; the second leaves out the SQL
            // file.
            foreach (string[] args in new[] { new[] { "-d", Path.Combine(folder, "missing"), sql }, new[] { "-d", folder } })
            {
                using (ProgramRun run = ProgramRun.Mono(ProgramRun.Exe, null, args))
                {
                    run.WaitForExit();
                }
                Assert.True(File.Exists(sql));
            }
        }

        [Fact]
        public void CreateMdb_SaysThatNoDatabaseCanBeCreatedHere()
        {
            string mdb = Path.Combine(ProgramRun.NewFolder(), "new.mdb");

            using (ProgramRun run = ProgramRun.Mono(ProgramRun.Exe, null, "-createMDB", mdb))
            {
                // The exception text from ADOX.Catalog.Create must appear in the output.
                Assert.Contains(run.WaitForExit(), l => l.Contains("no Jet engine"));
            }
            Assert.False(File.Exists(mdb));
        }
    }
}
