/*
 * Exports every user table of a .mdb database, read through OleDb, to a tab-separated text file
 * named after the table in a lookup folder under the application data directory, and writes two
 * built-in soil tables when their files are missing. The constructor sets the default paths and
 * Convert mode; SetParamForUnpackage can switch to Append or Merge with another database before
 * ConvertLookupTables runs. In Convert mode the export runs only when the database exists and the
 * folder does not; Append keeps existing files and Merge overwrites them. ConvertLookupTables
 * writes failures to the console instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Data.OleDb;


namespace RunSWMM5
{
    public class LookupTable
    {
        #region Defining Constants
        private enum Mode
        {
            Convert,
            Append,
            Merge,
            None
        };
        /// <summary>
        /// Each table is written to lookupFolder + table name + ext.
        /// </summary>
        private const string ext = ".txt";
        private const string folderName = "Lookup Tables";
        public const string BACK_SLASH = "\\";
        private const string soilSI = "Soil characteristics SI units";
        private const string soilUS = "Soil characteristics US units";
        #endregion

        #region Declaring
        /// <summary>
        /// The database to export; it defaults to lookup.mdb under APPDATA and is replaced by
        /// SetParamForUnpackage.
        /// </summary>
        private string lookupMDBPath;
        /// <summary>
        /// Ends with a backslash, so file names can be appended directly.
        /// </summary>
        private string lookupFolder;
        private Mode op;
        #endregion

        #region static function
        internal LookupTable()
        {
            lookupMDBPath = getPathCurrent();
            lookupFolder = ExtentThumbnailManager.GetAppdataDir() + folderName + BACK_SLASH;
            op = Mode.Convert;
        }

        /// <summary>
        /// Only "-append" and "-merge" change anything; any other mode string leaves Convert mode
        /// and the default database path in place.
        /// </summary>
        internal void SetParamForUnpackage(String mode, String mdbPath)
        {
            if (mode == "-append")
            {
                op = Mode.Append;
                lookupMDBPath = mdbPath;
            }
            else if (mode == "-merge")
            {
                op = Mode.Merge;
                lookupMDBPath = mdbPath;
            }
        }
        internal void ConvertLookupTables()
        {
            try
            {
                // Append and Merge always export from the given database, and they skip the soil
                // defaults.
                if (op != Mode.Convert)
                {
                    convert();
                }
                else
                {
                    // Convert exports only once: if the folder already exists, nothing is copied
                    // from the database, even when some files are missing.
                    if (File.Exists(lookupMDBPath) && !Directory.Exists(lookupFolder))
                    {
                        convert();
                    }
                    // Runs whether or not the export happened, so both soil files exist after a
                    // first run even without a database.
                    checkMissingDefaultSoilTables();
                }
            }
            catch (Exception eK)
            {
                Console.Write(eK.ToString());
            }
        }
        private static String getPathCurrent()
        {
            string appdataDir = Environment.GetEnvironmentVariable("APPDATA");
            // Adds a backslash only when APPDATA lacks one, which avoids a doubled separator.
            if (!appdataDir.EndsWith(BACK_SLASH)) appdataDir += BACK_SLASH;
            appdataDir += "PCSWMM\\lookup.mdb";
            return appdataDir;
        }
        private List<string> getLookupTables(OleDbConnection oleConn)
        {
            List<string> table = new List<string>();
            try
            {
                // Limiting the schema query to TABLE leaves out views and system tables; column 2
                // of each schema row holds the table name.
                DataTable tab = oleConn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });
                for (int i = 0; i < tab.Rows.Count; i++)
                {
                    table.Add(tab.Rows[i].ItemArray.GetValue(2).ToString());
                }
            }
            catch (Exception eB)
            {
                // On failure, the names collected so far are returned, which may be none.
                Console.Write(eB.Message);
            }
            return table;
        }
        private void convert()
        {
            OleDbConnection oleConn = null;
            try
            {
                oleConn = ExtentThumbnailManager.GetOleWriteDatafileConnection(lookupMDBPath);
                // With no connection there is nothing to export, and the folder is not created.
                if (oleConn == null)
                {
                    return;
                }
                ExtentThumbnailManager.CreateFolder(lookupFolder);
                List<string> tablelist = getLookupTables(oleConn);
                foreach (string item in tablelist)
                {
                    // A table that fails is reported and skipped, so the others are still converted.
                    try
                    {
                        convertOneTable(oleConn, item);
                    }
                    catch (Exception eT)
                    {
                        Console.Write(eT.ToString());
                    }
                }
            }
            catch (Exception eC)
            {
                Console.Write(eC.ToString());
                return;
            }
            finally
            {
                // The connection is closed on every path, including the early return.
                if (oleConn != null)
                {
                    oleConn.Close();
                    oleConn = null;
                }
            }
        }
        private void convertOneTable(OleDbConnection oleConn, string s)
        {
            string filePath = lookupFolder + s + ext;
            // In Append mode an existing file is kept; Merge and Convert overwrite it.
            if (op == Mode.Append && File.Exists(filePath))
            {
                return;
            }
            DataTable table = getTableInMDB(oleConn, s);
            saveTableToTXT(table, filePath);
        }
        private DataTable getTableInMDB(OleDbConnection oleConn, string s)
        {
            DataTable table = new DataTable();
            // The name is put in brackets with any ] doubled, so names with spaces or brackets
            // stay one identifier; for example, a]b becomes [a]]b].
            OleDbDataAdapter oda = new OleDbDataAdapter(new OleDbCommand("Select * From [" + s.Replace("]", "]]") + "]", oleConn));
            oda.Fill(table);
            return table;
        }
        private void saveTableToTXT(DataTable table, string filePath)
        {
            // A table with no rows or no columns produces no file, so in Append mode it is tried
            // again on the next run.
            if (table == null || table.Rows.Count == 0 || table.Columns.Count == 0)
            {
                return;
            }
            // StreamWriter truncates an existing file, which is how Merge replaces earlier
            // exports.
            using (StreamWriter sw = new StreamWriter(filePath))
            {
                sw.WriteLine(getHeader(table));
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    sw.WriteLine(getOneRow(table, i));
                }
            }
        }
        /// <summary>
        /// Joins the column captions with tabs; the caller ensures there is at least one column, so
        /// the result is never null.
        /// </summary>
        private string getHeader(DataTable table)
        {
            string s = null;
            for (int i = 0; i < table.Columns.Count; i++)
            {
                if (i == 0)
                {
                    s = getString(table.Columns[i].Caption);
                }
                else s = s + "\t" + getString(table.Columns[i].Caption);
            }
            return s;
        }
        private String getString(object obj)
        {
            if (obj == null)
            {
                return String.Empty;
            }
            return obj.ToString();
        }
        /// <summary>
        /// Joins one row's values with tabs; DBNull values print as empty text through ToString.
        /// </summary>
        private string getOneRow(DataTable table, int row)
        {
            string s = null;
            for (int i = 0; i < table.Columns.Count; i++)
            {
                if (i == 0)
                {
                    s = getString(table.Rows[row][i]);
                }
                else s = s + "\t" + getString(table.Rows[row][i]);
            }
            return s;
        }
        /// <summary>
        /// Creates the folder if needed, then writes each default soil table only when its file is
        /// missing, so edited copies are kept.
        /// </summary>
        private void checkMissingDefaultSoilTables()
        {
            try
            {
                if (!Directory.Exists(lookupFolder))
                {
                    ExtentThumbnailManager.CreateFolder(lookupFolder);
                }
                string filePath = lookupFolder + soilUS + ext;
                if (!File.Exists(filePath))
                {
                    createDefaultUSSoilTable(filePath);
                }
                filePath = lookupFolder + soilSI + ext;
                if (!File.Exists(filePath))
                {
                    createDefaultSISoilTable(filePath);
                }
            }
            catch (Exception eJ)
            {
                Console.Write(eJ.ToString());
            }
        }
        /// <summary>
        /// Writes a header and then one tab-separated line per soil type, with columns for soil
        /// type, conductivity, suction head and initial deficit fraction, in the same layout as the
        /// exported tables.
        /// </summary>
        private void createDefaultSISoilTable(string filePath)
        {
            using (StreamWriter sw = new StreamWriter(filePath))
            {
                sw.WriteLine("SoilType \t Conduct (mm/hr) \t SuctHead (mm) \t InitDefict (fraction)");
                sw.WriteLine("Sand\t 120.4\t 49.02\t 0.41");
                sw.WriteLine("Loamy Sand\t 29.97\t 60.96\t 0.39");
                sw.WriteLine("Sandy Loam\t 10.92\t 109.98\t 0.37");
                sw.WriteLine("Loam\t 3.3\t 88.9\t 0.35");
                sw.WriteLine("Silt Loam\t 6.6\t 169.93\t 0.37");
                sw.WriteLine("Sandy Clay Loam\t 1.52\t 219.96\t 0.26");
                sw.WriteLine("Clay Loam\t 1.02\t 210.06\t 0.28");
                sw.WriteLine("Silty Clay Loam\t 1.02\t 270\t 0.26");
                sw.WriteLine("Sandy Clay\t 0.51\t 240.03\t 0.21");
                sw.WriteLine("Silty Clay\t 0.51\t 290.07\t 0.23");
                sw.WriteLine("Clay\t 0.25\t 320.04\t 0.21");
            }
        }
        /// <summary>
        /// Same layout and the same eleven soil types as the SI table, with conductivity in in/hr
        /// and suction head in inches.
        /// </summary>
        private void createDefaultUSSoilTable(string filePath)
        {
            using (StreamWriter sw = new StreamWriter(filePath))
            {
                sw.WriteLine("SoilType \t Conduct (in/hr) \t SuctHead (in) \t InitDefict (fraction)");
                sw.WriteLine("Sand\t 4.74\t 1.93\t 0.41");
                sw.WriteLine("Loamy Sand\t 1.18\t 2.4\t 0.39");
                sw.WriteLine("Sandy Loam\t 0.43\t 4.33\t 0.37");
                sw.WriteLine("Loam\t 0.13\t 3.5\t 0.35");
                sw.WriteLine("Silt Loam\t 0.26\t 6.69\t 0.37");
                sw.WriteLine("Sandy Clay Loam\t 0.06\t 8.66\t 0.26");
                sw.WriteLine("Clay Loam\t 0.04\t 8.27\t 0.28");
                sw.WriteLine("Silty Clay Loam\t 0.04\t 10.63\t 0.26");
                sw.WriteLine("Sandy Clay\t 0.02\t 9.45\t 0.21");
                sw.WriteLine("Silty Clay\t 0.02\t 11.42\t 0.23");
                sw.WriteLine("Clay\t 0.01\t 12.6\t 0.21");
            }
        }
        #endregion

    }
}
