/*
 * Keeps an index that maps file paths to numbered PNG icons (".thm" files) in a named folder under
 * the application data directory, stored there as "thumbnails.xml". Open loads the index into
 * Thumbnails, UpdateThumbnail adds or refreshes an entry and writes its icon, Save writes the
 * whole list back, and FindCacheIcon returns an icon only while its stored time still matches the
 * file. Each Open call appends to the list without clearing it. Subclasses override
 * CreateOneThumbnail so Open builds their own entry type. CheckConvertFileMDB fills the layer and
 * POI indexes once from an Access database when their XML files do not exist yet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Drawing;
using System.Data.OleDb;
using System.Xml;

using System.Drawing.Imaging;
using System.Data;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace RunSWMM5
{
    internal class FileThumbnailManager
    {
        private const string ele_thumbnails = "thumbnails"; //root ele name
        internal const string ele_thumbnail = "thumbnail"; //thumbnail ele name

      
        /// <summary>
        /// Entries in index order; their IDs must be unique, because getAllIDs adds each ID to a
        /// dictionary and Read rejects an ID already seen.
        /// </summary>
        protected List<FileThumbnail> Thumbnails;
   
        private string folderName;
        /// <summary>
        /// Set by UpdateThumbnail and cleared by Open and Save, so callers can skip Save when
        /// nothing was added or refreshed.
        /// </summary>
        public bool HasChanged
        {
            get;
            protected set;
        }

        protected FileThumbnailManager(string folderName)
        {
            this.folderName = folderName;
            Thumbnails = new List<FileThumbnail>();
        }

       

        /// <summary>
        /// Each call returns a fresh instance with an empty list; instances share only the folder
        /// on disk.
        /// </summary>
        internal static FileThumbnailManager GetLayerThumbnailManager()
        {
            return new FileThumbnailManager("Layer thumbnails");
        }

        internal static FileThumbnailManager GetPOIThumbnailManager()
        {
            return new FileThumbnailManager("POI thumbnails");
        }

        

        /// <summary>   Gets the folder. </summary>
        /// <returns>   The folder. </returns>
        internal string GetFolder()
        {
            // The folder is rebuilt and created on each call, so icon and index paths work even if
            // it was removed. CreateFolder first renames a plain file of the same name out of the
            // way.
            string folderName = ExtentThumbnailManager.GetAppdataDir() + this.folderName + "\\";
            ExtentThumbnailManager.CreateFolder(folderName);
            return folderName;
        }

        protected string getXMLPath()
        {
            return GetFolder() + "thumbnails.xml";
        }

        internal void Open()
        {
            HasChanged = false;

            // A missing index is not an error; the list simply stays as it was.
            string path = getXMLPath();
            if (!File.Exists(path))
                return;

            XmlReader reader;
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreComments = true;
            settings.IgnoreWhitespace = true;//ignore cr/tabs
            // Shared across all entries read in this pass, so a later entry with an ID already
            // seen is dropped.
            Dictionary<int, int> existingIDs = new Dictionary<int, int>();

            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                reader = XmlReader.Create(stream, settings);
                //if start element is thumbnail, create thumbnail object and call Read method

                while (reader.Read())
                {
                    // Only "thumbnail" elements become entries; the "thumbnails" root and anything
                    // else are skipped.
                    if (reader.NodeType == XmlNodeType.Element
                        && reader.Name == ele_thumbnail)
                    {
                        FileThumbnail thumbnail = CreateOneThumbnail();

                        if (thumbnail.Read(reader, existingIDs))
                            Thumbnails.Add(thumbnail);
                    }
                }
            }
        }

        /// <summary>
        /// Lets Open build the entry type of the concrete manager, whose Read override then parses
        /// its own attributes.
        /// </summary>
        protected virtual FileThumbnail CreateOneThumbnail()
        {
            return new FileThumbnail(this);
        }

        /// <summary>   Saves the config file. </summary>
        internal void Save()
        {
            XmlWriterSettings setting = new XmlWriterSettings();
            setting.CloseOutput = true;
            setting.Indent = true;
            // Creating the writer overwrites any existing index, and CloseOutput makes Close also
            // close the file.
            XmlWriter writer = XmlWriter.Create(getXMLPath(), setting);

            writer.WriteStartDocument();

            writer.WriteStartElement(ele_thumbnails);

            for (int i = 0; i < this.Thumbnails.Count; i++)
            {
                this.Thumbnails[i].Save(writer);
            }            

            writer.WriteEndElement(); //thumbnails

            writer.WriteEndDocument();
            writer.Close();
            writer.Dispose();
            writer = null;

            // The file on disk now matches the list, so nothing is pending.
            HasChanged = false;
        }

        internal bool FindCacheIcon(string filePath, double lastModified, out Image icon)
        {
            icon = null;
            try
            {
                FileThumbnail thm = getThumbnailByFilePath(filePath);
                // With no entry, the path becomes null and the thm check below stops before
                // File.Exists.
                filePath = thm?.GetIconPath();
                if (thm != null && File.Exists(filePath))
                {
                    double createdTime = thm.CreateTime;
                    // Times are OLE Automation dates in days. The icon counts as current when the
                    // file changed less than 0.001 day (86.4 seconds) after the stored time:
                    // stored 2.0 with lastModified 2.0005 gives 0.0005 and loads the icon;
                    // lastModified 2.01 gives 0.01 and returns false. A stored time equal to or
                    // later than lastModified gives 0.
                    if (createdTime < lastModified)
                        createdTime = lastModified - createdTime;
                    else
                        createdTime = 0;

                    if(createdTime < 0.001)
                    icon = Image.FromFile(filePath);
                }
                return icon != null;
            }catch(Exception ex)
            {
                System.Console.Write(ex.ToString());
            }
            return false;
        }

        internal void UpdateThumbnail(string filePath, Image thumbnailImage)
        {
            try
            {
                // Empty paths, null images and missing files change nothing and leave HasChanged
                // unset.
                if (String.IsNullOrEmpty(filePath) || thumbnailImage == null || !File.Exists(filePath))
                    return;

                FileThumbnail thm = getThumbnailByFilePath(filePath);
                if (thm == null)
                {
                    // A new entry takes the file's last write time and the lowest unused ID.
                    thm = createThumbnail(filePath);
                }
                else
                {
                    // The stored time follows the changed file, so the new icon counts as current.
                    thm.CreateTime = File.GetLastWriteTime(filePath).ToOADate();
                }
                HasChanged = true;

                filePath = thm.GetIconPath();
                // Overwrites any earlier icon for the same ID.
                thumbnailImage.Save(filePath, ImageFormat.Png);
            }
            catch (Exception ex)
            {
                System.Console.Write(ex.ToString());
            }
        }

        /// <summary>   Creates a thumbnail. </summary>
        /// <param name="filePath">         Path to the model file. </param>
        /// <returns>   The new thumbnail. </returns>
        private FileThumbnail createThumbnail(string filePath)
        {
            FileThumbnail thm = new FileThumbnail(this);
            thm.FilePath = filePath;
            thm.CreateTime = File.GetLastWriteTime(filePath).ToOADate();
            thm.ID = getUniqueID();
            Thumbnails.Add(thm);
            return thm;
        }

        /// <summary>   Gets an unique identifier. </summary>
        /// <returns>   The unique identifier. </returns>
        protected int getUniqueID()
        {
            Dictionary<int, int> lookup = getAllIDs();
            //get a id not used
            int id = 1;
            // Returns the lowest positive ID not in use: with IDs 1, 2 and 4 the loop stops at 3.
            for (; lookup.ContainsKey(id); id++);

            return id;
        }

        /// <summary>   Gets all identifiers. </summary>
        /// <returns>   all identifiers. </returns>
        private Dictionary<int, int> getAllIDs()
        {
            Dictionary<int, int> retval = new Dictionary<int, int>();
            for (int i = 0; i < Thumbnails.Count; i++)
            {
                // Dictionary.Add throws on a duplicate ID, so this relies on IDs in the list being
                // unique.
                retval.Add(Thumbnails[i].ID, i);
            }
            return retval;
        }

        /// <summary>   Gets thumbnail by file path. </summary>
        /// <param name="filePath"> Full pathname of the file. </param>
        /// <returns>   The thumbnail by file path. </returns>
        private FileThumbnail getThumbnailByFilePath(string filePath)
        {
            FileThumbnail thm = null;

            // Matching ignores case. The query is trimmed, but stored paths are only lower-cased,
            // so a stored path with surrounding spaces never matches.
            filePath = filePath?.ToLower().Trim();
            for (int i = 0; i < this.Thumbnails.Count; i++)
            {
                if (filePath == Thumbnails[i].FilePath?.ToLower())
                {
                    thm = Thumbnails[i];
                    break;
                }
            }

            return thm;
        }

        /// <summary>   Check convert mdb. </summary>
        internal static void CheckConvertFileMDB()
        {
            // Conversion runs only while the database exists, and each index only while its XML is
            // missing, so a saved index stops any later conversion.
            if (File.Exists(ExtentThumbnailManager.ThumbnailDB))
            {
                //check if converting from access db
                FileThumbnailManager man = GetLayerThumbnailManager();
                if (!File.Exists(man.getXMLPath()))
                {
                    man.convert(lyrTable);
                    man.Save();
                }

                man = GetPOIThumbnailManager();
                if (!File.Exists(man.getXMLPath()))
                {
                    man.convert(POITable);
                    man.Save();
                }
            }
        }


        /// <summary>
        /// Convert next time opening the app
        /// </summary>
        private void convert(string tableName)
        {
            OleDbConnection myConnection = null;
            int id;
            FileThumbnail thm;
            Image img;

            try
            {
                myConnection = ExtentThumbnailManager.GetOleWriteDatafileConnection(ExtentThumbnailManager.ThumbnailDB);
                if (myConnection == null)
                    return;


                // The columns come back as path (0), image (1) and LastDate (2), which the reads
                // below use by position.
                OleDbCommand myCommand = new OleDbCommand(
                  String.Format("Select [{0}], [{2}], [{3}] from [{1}]", 
                      ExtentThumbnailManager.Field_FilePath, tableName, ExtentThumbnailManager.Field_ImageData, Field_LastDate), myConnection);

                // Run the OleDbCommand using the ExecuteReader method.
                OleDbDataReader reader = myCommand.ExecuteReader();
                // IDs count up from 1 per row, and rows without a readable image still use up an
                // ID, so gaps can appear; getUniqueID later fills them.
                id = 1;
                while (reader.Read())
                {
                    thm = new FileThumbnail(this);
                    thm.FilePath= reader.GetString(0);
                    thm.ID = id;
                    thm.CreateTime = reader.GetDouble(2);
                    id++;

                    img = ExtentThumbnailManager.ReadThumbnail(reader);
                    if (img != null)
                    {
                        // The icon is written under this entry's ID before the image is disposed,
                        // which releases the memory stream it was read from.
                        img.Save(thm.GetIconPath(), ImageFormat.Png);
                        img.Dispose();
                        this.Thumbnails.Add(thm);
                    }

                }
                reader.Close();
            }
            catch (Exception ex)
            {
                System.Console.Write(ex.ToString());
            }
            finally
            {
                // Runs on failure too, so the database connection is always closed.
                if (myConnection != null)
                {
                    myConnection.Close();
                    myConnection = null;
                }
            }
        }


        /// <summary>
        /// Column and table names of the Access database that convert reads.
        /// </summary>
        private const string Field_LastDate = "LastDate";
        private const string lyrTable = "lyrThumbnails";
        private const string POITable = "POIThumbnails";
    }
}
