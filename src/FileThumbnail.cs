using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using System.Data.OleDb;

namespace RunSWMM5
{
    /// <summary>   A file thumbnail. </summary>

    public class FileThumbnail : BaseThumbnail
    {
        /// <summary>   Name of the attribute. </summary>
        internal const string attr_ID = "ID";
        /// <summary>   Full pathname of the attribute file. </summary>
        private const string attr_Path = "path";
        /// <summary>   The attribute time. </summary>
        private const string attr_Time = "time";

        /// <summary>   Gets or sets full pathname of the file. </summary>
        /// <value> The full pathname of the file. </value>
        internal string FilePath { get; set; }

        /// <summary>   Gets or sets the create time. </summary>
        /// <value> The create time. </value>
        internal double CreateTime { get; set; }

        /// <summary>   The manager. </summary>
        private FileThumbnailManager manager;

        /// <summary>   Initializes a new instance of the <see cref="FileThumbnail"/> class. </summary>
        /// <param name="manager">  The manager. </param>
        internal FileThumbnail(FileThumbnailManager manager)
        {
            this.manager = manager;
        }

        /// <summary>   Gets the icon path. </summary>
        /// <returns>   The icon path. </returns>
        internal string GetIconPath()
        {
            // The icon file is named after the ID, so IDs must be unique within one manager's
            // folder.
            return manager.GetFolder() + ID.ToString() + ".thm";
        }

        /// <summary>   Updates the thumbnail described by filePath and img. </summary>
        /// <param name="filePath"> Full pathname of the file. </param>
        /// <param name="img">      The image to read. </param>
        /// <param name="isPOI">    True if is poi. </param>
        internal static void UpdateThumbnail(string filePath, Image img, bool isPOI)
        {
            FileThumbnailManager manager = getManager(isPOI);
            manager.Open();
            // The index is saved when an entry was added, or when an existing entry's time was
            // brought up to date with its file.
            manager.UpdateThumbnail(filePath, img);

            if (manager.HasChanged)
                manager.Save();
        }

        /// <summary>   Gets a manager. </summary>
        /// <param name="isPOI">    True if is poi. </param>
        /// <returns>   The manager. </returns>
        private static FileThumbnailManager getManager(bool isPOI)
        {
            if (isPOI)
                return FileThumbnailManager.GetPOIThumbnailManager();
            return FileThumbnailManager.GetLayerThumbnailManager();
        }

        /// <summary>   Attempts to find cache icon. </summary>
        /// <param name="filePath">     Full pathname of the file. </param>
        /// <param name="lastModified"> The last modified. </param>
        /// <param name="isPOI">        True if is poi. </param>
        /// <param name="img">          [out] The image to read. </param>
        /// <returns>   True if it succeeds, false if it fails. </returns>
        internal static bool FindCacheIcon(string filePath, double lastModified, bool isPOI, out Image img)
        {
            FileThumbnailManager manager = getManager(isPOI);
            // Open reads a new manager from disk on every call. Lookups always see the saved index
            // and no cached state.
            manager.Open();
            return manager.FindCacheIcon(filePath, lastModified, out img);
        }



        /// <summary>   Saves the given writer. </summary>
        /// <param name="writer">   The writer. </param>
        internal virtual void Save(XmlWriter writer)
        {
            writer.WriteStartElement("thumbnail");
            writer.WriteAttributeString(attr_ID, ID.ToString());
            writer.WriteAttributeString(attr_Path, this.FilePath);
            writer.WriteAttributeString(attr_Time, CreateTime.ToString());
            writer.WriteEndElement(); //thumbnail
        }

        /// <summary>   Attempts to read. </summary>
        /// <param name="reader">       The reader.(inner xml reader)Values read. </param>
        /// <param name="existingIDs">  List of identifiers of the existings. </param>
        /// <returns>   True if it succeeds, false if it fails. </returns>
        internal virtual bool Read(XmlReader reader, Dictionary<int, int> existingIDs)
        {
            // The default of -1 fails the positive-ID check when no ID attribute is present.
            int id = -1;
            string path = null;
            double time = 0;

            if (reader.HasAttributes)
            {
                while (reader.MoveToNextAttribute())
                {
                    if (reader.Name == attr_ID)
                    {
                        id = Convert.ToInt32(reader.Value);
                    }
                    else if (reader.Name == attr_Path)
                    {
                        path = reader.Value;
                    }
                    else if (reader.Name == attr_Time)
                    {
                        time = Convert.ToDouble(reader.Value);
                    }
                }
            }
            // An entry is accepted only with a positive ID that has not been seen before and a
            // path. A missing time defaults to 0.
            if (id > 0 && !existingIDs.ContainsKey(id) && path != null)
            {
                existingIDs.Add(id, 0);
                ID = id;
                FilePath = path;
                CreateTime = time;
                return true;
            }
            return false;
        }
    }
}
