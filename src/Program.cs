/*
 * Entry point that picks a task from the first argument: run an installer when the SWMM library
 * fails to load, open a browser form, convert lookup tables, create an empty database file, or,
 * for anything else, pass all arguments to FormRunSWMM5. Any exception is written to the console,
 * and the process then ends.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Data.OleDb;
using System.Diagnostics;
using System.Windows.Forms;
using System.Xml.XPath;
using ADOX;
using System.Runtime.InteropServices;
namespace RunSWMM5
{
    static class Program
    {
        /// <summary>
        /// arguments send
        /// -r 
        /// 1) inpPath
        /// 2) handleString
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                // With no arguments, the process exits at once.
                if (args.Length <1)
                    return;

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                if (args.Length == 1 && args[0] == "-checkVC2015")
                {
                    checkVC2015();
                }
                else if (args[0] == "-workbook" && args.Length == 6)
                {
                    FormBrowser formBrowser = new FormBrowser {param = args};
                    Application.Run(formBrowser);
                }
                else if (args[0] == "-lookup")
                {
                    LookupTable lookupTable = new LookupTable();
                    // With exactly three arguments, args[1] and args[2] are passed to
                    // SetParamForUnpackage before the conversion.
                    if (args.Length == 3)
                    {
                        lookupTable.SetParamForUnpackage(args[1], args[2]);
                    }
                    lookupTable.ConvertLookupTables();
                }
                else if (args[0] == "-createMDB")
                {
                    // args[1] is the path of the file to create; if it is missing, the index
                    // throws and the exception is caught below.
                    createMDB(args[1]);
                }
                else
                {
                    Application.Run(new FormRunSWMM5(args));
                }

            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
            }        
        }

        /// <summary>
        /// Opens SWMM on scratch files in the temp folder only to test whether the library loads.
        /// On a DllNotFoundException, it starts the installer from SWMM5Fns.GetVC2015InstallerPath,
        /// if that file exists, and waits for it to exit. Any other error is ignored.
        /// </summary>
        private static void checkVC2015()
        {
            try
            {
                try
                {
                    string temp = Path.GetTempPath();
                    string inp = Path.Combine(temp, "test.inp");
                    string rpt = Path.Combine(temp, "test.rpt");
                    string opt = Path.Combine(temp, "test.out");

                    SWMM5Fns.SWMM5_1_013.Open(inp, rpt, opt);
                }
                catch (Exception ex)
                {
                    if (ex is DllNotFoundException)
                    {
                        string path = SWMM5Fns.GetVC2015InstallerPath();
                        if (File.Exists(path))
                        {
                            Process installer = Process.Start(path);
                            if(installer !=null)
                            {
                                installer.WaitForExit();
                                installer.Close();
                                installer =null;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Creates a new Jet database file at filePath through the ADOX Catalog COM object, then
        /// releases that object.
        /// </summary>
        private static void createMDB(string filePath)
        {
            Catalog catalog = new Catalog();
            catalog.Create("Provider=Microsoft.Jet.OLEDB.4.0;" + 
                  string.Format("Data Source={0};",filePath) + 
                  "Jet OLEDB:Engine Type=5");

            Marshal.FinalReleaseComObject(catalog);
        }
        
        
      
    }
}
