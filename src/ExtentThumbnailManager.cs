using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Drawing;
using System.Data.OleDb;

using System.Drawing.Imaging;
using System.Data;
using System.Windows.Forms;

namespace RunSWMM5
{
    /// <summary>   A thumbnail manager. </summary>

    internal class ExtentThumbnailManager : FileThumbnailManager
    {
        /// <summary>   Pathname of the folder. </summary>
        const string folderName = "Extent thumbnails";

        /// <summary>   The thumbnail database. </summary>
        static string thumbnailDB = null;

        /// <summary>   The Field_FilePath. </summary>
        internal const string Field_FilePath = "FilePath";
        /// <summary>   The extent table. </summary>
        internal const string ExtentTable = "ExtentThumbnails";
        /// <summary>   Information describing the field image. </summary>
        internal const string Field_ImageData = "ImageData";

        /// <summary>   The Field_MaxX. </summary>
        private const string Field_MaxX = "MaxX";
        /// <summary>   The Field_MinX. </summary>
        private const string Field_MinX = "MinX";
        /// <summary>   The Field_MaxY. </summary>
        private const string Field_MaxY = "MaxY";
        /// <summary>   The Field_MinY. </summary>
        private const string Field_MinY = "MinY";
        /// <summary>   The Field_ID. </summary>
        private const string Field_ID = "ID";
        /// <summary>   Identifier for the Field_EPS. </summary>
        private const string Field_EPSG = "EPSG";

        /// <summary>   Name of the back slash. </summary>
        public const string BACK_SLASH = "\\";


        /// <summary>   Initializes a new instance of the <see cref="ExtentThumbnailManager"/> class. </summary>
        internal ExtentThumbnailManager()
            : base(folderName)
        {

        }

        /// <summary>   Creates one thumbnail. </summary>
        /// <returns>   The one thumbnail. </returns>
        protected override FileThumbnail CreateOneThumbnail()
        {
            // Each entry read by the base Open method becomes an extent thumbnail, so the extent
            // override of Read is the one used.
            return new ExtentThumbnail(this);
        }

        /// <summary>   Gets the thumbnail database. </summary>
        /// <value> The thumbnail database. </value>
        internal static string ThumbnailDB
        {
            get
            {
                if (thumbnailDB == null)
                {
                    // The database path is worked out once and then cached for the life of the
                    // process.
                    thumbnailDB = GetAppdataDir() + "thumbnails.mdb";
                }
                return thumbnailDB;
            }
        }

        /// <summary>   Gets the appdata folder and create if not exists. </summary>
        /// <returns>   The application data folder + '\\'. </returns>
        public static string GetAppdataDir()
        {
            string dir = Environment.GetEnvironmentVariable("APPDATA");

            // The folder always ends with a backslash, so callers can add file names directly.
            if (!dir.EndsWith(BACK_SLASH))
                dir += BACK_SLASH;
            dir += "PCSWMM\\";

            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            return dir;
        }

        /// <summary>   Creates a 'folder'. </summary>
        /// <param name="folderName">   Name of the folder. </param>
        /// <returns>   True if it succeeds, false if it fails. </returns>
        internal static bool CreateFolder(string folderName)
        {
            if (String.IsNullOrEmpty(folderName))
                return false;

            try
            {
                if (!Directory.Exists(folderName))
                {
                    // A file with the folder's name is moved out of the way first, because
                    // CreateDirectory would fail otherwise.
                    if (File.Exists(folderName)) //exists as file
                    {
                        string str;
                        int i = 1;
                        do
                        {
                            // The new name is the original path plus a counter and ".tmp". For
                            // example, "X\" becomes "X\1.tmp", then "X\2.tmp", up to the first
                            // name that is free.
                            str = i.ToString() + ".tmp";
                            str = folderName + str;
                            i++;

                        } while (File.Exists(str)); //find unique rename of file

                        File.Move(folderName, str); //rename existing file
                    }
                    Directory.CreateDirectory(folderName);
                }
                return true;
            }
            catch(Exception ex)
            {
                System.Console.Write(ex.Message);
                return false;
            }
        }

        /// <summary>   Check convert mdb. </summary>
        internal static void CheckConvertMDB()
        {
            //check if converting from access db
            ExtentThumbnailManager man = new ExtentThumbnailManager();
            // Conversion runs only while the XML index is still missing, so the database is read
            // at most once. After Save, the XML file exists.
            if (!File.Exists(man.getXMLPath())
                && File.Exists(ThumbnailDB))
            {
                man.convert();
                man.Save();
            }
        }

       
        /// <summary>
        /// Convert next time opening the app
        /// </summary>
        private void convert()
        {
            OleDbConnection myConnection = null;
            int id;
            TGIS_Extent ext;
            int wkid;
            ExtentThumbnail thm;

            try
            {
                myConnection = GetOleWriteDatafileConnection(ThumbnailDB);
                if (myConnection == null)
                    return;


                OleDbCommand myCommand = new OleDbCommand(
                  String.Format("Select [{0}], [{2}], [{3}], [{4}], [{5}], [{6}], [{7}], [{8}] from [{1}]", 
                      Field_FilePath, ExtentTable, Field_MaxX, Field_MaxY, Field_MinX, Field_MinY,Field_ImageData, Field_ID, Field_EPSG), myConnection);

                // Run the OleDbCommand using the ExecuteReader method.
                OleDbDataReader reader = myCommand.ExecuteReader();
                // IDs are given out from 1 in reading order, so converted entries get IDs 1, 2, 3
                // and so on.
                id = 1;
                while (reader.Read())
                {
                    // Column 0 is the file path. Columns 1 to 4 are MaxX, MaxY, MinX and MinY, in
                    // the order the query lists them.
                    ext.XMax = reader.GetDouble(1);
                    ext.YMax = reader.GetDouble(2);
                    ext.XMin = reader.GetDouble(3);
                    ext.YMin = reader.GetDouble(4);

                    // The cast needs the EPSG column to be stored as a 32-bit integer. Any other
                    // type throws, and that stops the loop.
                    wkid = (int)reader[Field_EPSG];
                    thm = new ExtentThumbnail(ext, wkid, this);
                    thm.Name = reader.GetString(0);
                    thm.ID = id;
                    id++;

                    // The image is saved as PNG under the new ID before the entry is added to the
                    // list. A null image writes no file.
                    thm.UpdateExtentThumbnail(ReadThumbnail(reader));
                    this.Thumbnails.Add(thm);

                }
                reader.Close();
            }
            catch (Exception ex)
            {
                // An error ends the conversion early. Entries read up to that point stay in the
                // list and are still saved by the caller.
                System.Console.Write(ex.ToString());
            }
            finally
            {
                if (myConnection != null)
                {
                    myConnection.Close();
                    myConnection = null;
                }
            }
        }

        /// <summary>   Reads a thumbnail. </summary>
        /// <param name="reader">   The reader. </param>
        /// <returns>   The thumbnail. </returns>
        internal static Image ReadThumbnail(OleDbDataReader reader)
        {
            Image img = null;
            try
            {
                object o = reader[ExtentThumbnailManager.Field_ImageData];
                // Only byte array values are decoded. A DBNull value or other content gives null.
                if (o != null && o is byte[])
                {
                    // The stream is left open, because GDI+ keeps reading from it for as long as
                    // the image is used.
                    System.IO.MemoryStream ms = new System.IO.MemoryStream((byte[])o);
                    img = Image.FromStream(ms);
                }
            }
            catch { }
            return img;
        }

        /// <summary>   Gets ole write datafile connection. </summary>
        /// <param name="path"> Full pathname of the file. </param>
        /// <returns>   The ole write datafile connection. </returns>
        internal static OleDbConnection GetOleWriteDatafileConnection(String path)
        {
            String extension = System.IO.Path.GetExtension(path);
            StringBuilder strConn = new StringBuilder();
            OleDbConnection objConn = null;
            try
            {
                // The path is checked after GetExtension has been called on it, so a null path
                // leads to a null extension and the catch returns null.
                extension = extension.ToLower();
                if (!String.IsNullOrEmpty(path) && System.IO.File.Exists(path))
                {
                    if (extension == ".mdb")
                    {
                        strConn.Append(String.Format("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=\"{0}\";User Id=admin;Password=;", path));
                    }
                    else if (extension == ".accdb")
                    {
                        strConn.Append(String.Format("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=\"{0}\";Persist Security Info=False;", path));
                    }
                    else if (extension == ".xls")
                    {
                        strConn.Append(String.Format("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=\"{0}\"", path));
                        strConn.Append(";Extended Properties=");
                        strConn.Append(Convert.ToChar(34));
                        strConn.Append("Excel 8.0;HDR=Yes;");
                        strConn.Append(Convert.ToChar(34));
                    }
                    else if (extension == ".xlsx")
                    {
                        strConn.Append(String.Format("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=\"{0}\";Extended Properties=\"Excel 12.0;HDR=Yes;\";", path));
                    }
                    else if (extension == ".csv")
                    {
                        // For CSV the folder is used as the data source. The file name then serves
                        // as the table name in queries.
                        strConn.Append(String.Format("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=\"{0}\";Extended Properties=\"text;HDR=Yes;;FMT=Delimited;\"", Path.GetDirectoryName(path)));
                    }
                    else
                        return null;

                    objConn = new OleDbConnection(strConn.ToString());
                    // The connection is returned already open, and the caller must close it. If
                    // Open fails, the connection object is still returned, just not open.
                    objConn.Open();
                }
            }
            catch (Exception ex)
            {
                System.Console.Write(ex.ToString());
            }
            return objConn;
        }
    }
}
