using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using System.Data.OleDb;
using System.IO;
using System.Globalization;

namespace RunSWMM5
{
    /// <summary>   Extent thumbnail. </summary>

    public class ExtentThumbnail : FileThumbnail
    {
        /// <summary>   Name of the attribute. </summary>
        private const string attr_Name = "Name";
        /// <summary>   Minimum x coordinate of the attribute. </summary>
        private const string attr_MinX = "MinX";
        /// <summary>   Maximum x coordinate of the attribute. </summary>
        private const string attr_MaxX = "MaxX";
        /// <summary>   Minimum y coordinate of the attribute. </summary>
        private const string attr_MinY = "MinY";
        /// <summary>   Maximum y coordinate of the attribute. </summary>
        private const string attr_MaxY = "MaxY";
        /// <summary>   The epsg attribute. </summary>
        private const string attr_EPSG = "EPSG";

        /// <summary>   Name of the extent thumbnail. </summary>
        internal string Name;
        /// <summary>   The EPSG code. </summary>
        internal int EPSG;

        /// <summary>   The extent. </summary>
        private TGIS_Extent extent;
        /// <summary>   Gets the original extent. </summary>
        /// <value> The original extent. </value>
        public TGIS_Extent OrigExtent
        {
            get { return extent; }
        }
        /// <summary>   The image thumbnail. </summary>
        internal Image Thumbnail;

        /// <summary>   The map extent. </summary>
        private TGIS_Extent mapExtent; //current map extent
        /// <summary>   Identifier for the map epsg. </summary>
        private int mapEPSG;

        /// <summary>   Initializes a new instance of the <see cref="ExtentThumbnail"/> class. </summary>
        /// <param name="manager">  The manager. </param>
        internal ExtentThumbnail(ExtentThumbnailManager manager)
            : base(manager)
        {

        }

        /// <summary>   Initializes a new instance of the ExtentThumbnail class. </summary>
        /// <param name="ext">      The map extent. </param>
        /// <param name="epsg">     The map projection. </param>
        /// <param name="manager">  The manager. </param>
        internal ExtentThumbnail(TGIS_Extent ext, int epsg, ExtentThumbnailManager manager)
            : base(manager)
        {
            // Thin extents are widened here, so OrigExtent and the map extent never keep a zero
            // height or width when the other side is positive.
            SetExtent(ext);
            // The projection of a new thumbnail is the map's own, so EPSG and the map projection
            // start out equal.
            EPSG = mapEPSG = epsg;
        }

        /// <summary>   Sets an extent. </summary>
        /// <param name="extent">   The extent. </param>
        internal void SetExtent(TGIS_Extent extent)
        {
            double deltaDouble;

            //dosen't allow very thin extent
            if (extent.YMax == extent.YMin && extent.XMax > extent.XMin)
            {
                // The extent is widened by a tenth of its width on each side, so its height
                // becomes a fifth of its width. For example, X 0..100 at Y 5 becomes Y -5..15.
                deltaDouble = (extent.XMax - extent.XMin) / 10.0;
                extent.YMax += deltaDouble;
                extent.YMin -= deltaDouble;
            }
            // This runs after the Y case, so a flat extent that was just widened is not widened
            // again. A point extent, where both sides are equal, stays unchanged.
            if (extent.XMax == extent.XMin && extent.YMax > extent.YMin)
            {
                deltaDouble = (extent.YMax - extent.YMin) / 10.0;
                extent.XMax += deltaDouble;
                extent.XMin -= deltaDouble;
            }

            // Both the stored extent and the map extent get the adjusted copy. The struct
            // parameter is a copy, so the caller's value is never changed.
            this.extent = mapExtent = extent;
        }

        /// <summary>   Attempts to read. </summary>
        /// <param name="reader">       The reader.(inner xml reader)Values read. </param>
        /// <param name="existingIDs">  List of identifiers of the existings. </param>
        /// <returns>   True if it succeeds, false if it fails. </returns>
        internal override bool Read(XmlReader reader, Dictionary<int, int> existingIDs)
        {
            // An ID of -1 means no valid ID was read. The check below accepts only positive IDs.
            int id = -1;
            string name = null;
            TGIS_Extent ext = new TGIS_Extent();
            int epsg = 0;

            if (reader.HasAttributes)
            {
                while (reader.MoveToNextAttribute())
                {
                    if (reader.Name == attr_ID)
                    {
                        // A value that is not a number throws here, and the exception is not
                        // caught inside this method.
                        id = Convert.ToInt32(reader.Value);
                    }
                    else if (reader.Name == attr_Name)
                    {
                        name = reader.Value;
                    }
                    else if (reader.Name == attr_EPSG)
                    {
                        epsg = Convert.ToInt32(reader.Value);
                    }
                    else if (reader.Name == attr_MaxX)
                    {
                        ext.XMax = Convert.ToDouble(reader.Value);
                    }
                    else if (reader.Name == attr_MaxY)
                    {
                        ext.YMax = Convert.ToDouble(reader.Value);
                    }
                    else if (reader.Name == attr_MinX)
                    {
                        ext.XMin = Convert.ToDouble(reader.Value);
                    }
                    else if (reader.Name == attr_MinY)
                    {
                        ext.YMin = Convert.ToDouble(reader.Value);
                    }
                }
            }
            // An entry is kept only when it has a new positive ID, a name and a non-empty extent
            // in both directions. Flat extents stored in the index are therefore dropped on load.
            if (id > 0 && !existingIDs.ContainsKey(id) && name != null && ext.XMax > ext.XMin && ext.YMax > ext.YMin)
            {
                // The ID is recorded so that a later entry with the same ID in the file is
                // rejected.
                existingIDs.Add(id, 0);
                ID = id;
                Name = name;
                EPSG = epsg;
                extent = ext;
                return true;
            }
            return false;
        }

        /// <summary>   Saves the given writer. </summary>
        /// <param name="writer">   The writer. </param>
        internal override void Save(XmlWriter writer)
        {
            writer.WriteStartElement("thumbnail");
            writer.WriteAttributeString(attr_ID, ID.ToString());
            writer.WriteAttributeString(attr_Name, Name);
            writer.WriteAttributeString(attr_EPSG, EPSG.ToString());
            writer.WriteAttributeString(attr_MinX, extent.XMin.ToString());
            writer.WriteAttributeString(attr_MaxX, extent.XMax.ToString());
            writer.WriteAttributeString(attr_MinY, extent.YMin.ToString());
            writer.WriteAttributeString(attr_MaxY, extent.YMax.ToString());
            writer.WriteEndElement(); //thumbnail
        }

        /// <summary>   Loads the thumbnail. </summary>
        internal void LoadThumbnail()
        {
            string path = GetIconPath();

            // A missing image file leaves Thumbnail unchanged rather than clearing it.
            if (File.Exists(path))
                Thumbnail = Image.FromFile(path);
        }

        /// <summary>   Updates the extent thumbnail described by bitmap. </summary>
        /// <param name="bmp">  The bitmap. </param>
        internal void UpdateExtentThumbnail(Image bmp)
        {
            // The image is stored and written straight to disk as PNG, under the .thm name. The
            // image it replaces is released first, so a file it was loaded from can be written.
            if (Thumbnail != bmp)
                Dispose();
            Thumbnail = bmp;
            SaveThumbnail();
        }

        /// <summary>   Saves the thumbnail. </summary>
        internal void SaveThumbnail()
        {
            if (Thumbnail != null)
                Thumbnail.Save(GetIconPath(), System.Drawing.Imaging.ImageFormat.Png);
        }

        /// <summary>   Deletes this object. </summary>
        internal void Delete()
        {
            try
            {
                string path = GetIconPath();

                // The image is released first, so a file it was loaded from is no longer locked.
                Dispose();

                if (File.Exists(path))
                    File.Delete(path);
            }
            catch { }
        }

        /// <summary>   Releases resources used by this <see cref="ExtentThumbnail"/> . </summary>
        public void Dispose()
        {
            if (Thumbnail != null)
            {
                Thumbnail.Dispose();
                Thumbnail = null;
            }
        }

        /// <summary>   Convert to string. </summary>
        /// <returns>   This object as a string. </returns>
        public string ToSaveString()
        {
            // The format is the name, a tab, then XMax, XMin, YMax, YMin and EPSG. This is the
            // same order that ParseLine reads back. Numbers are written with a decimal point
            // whatever the culture, so they never collide with the comma separator.
            return string.Format(CultureInfo.InvariantCulture, "{4}\t{0},{1},{2},{3},{5}", extent.XMax, extent.XMin, extent.YMax, extent.YMin, Name, EPSG);
        }

        /// <summary>   Returns a string that represents the current object. </summary>
        /// <returns>   A string that represents the current object. </returns>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>   Loads the stored extent from given string. </summary>
        /// <param name="line"> The line. </param>
        /// <returns>   True if it succeeds, false if it fails. </returns>
        public bool ParseLine(string line)
        {
            TGIS_Extent ext;
            string[] values;
            char[] seps = { ',' };

            try
            {
                int index = line.IndexOf('\t');
                // A tab at position 0 means an empty name, which is rejected in the same way as a
                // missing tab.
                if (index <= 0)
                    return false;

                Name = line.Substring(0, index).Trim();
                line = line.Substring(index + 1); //substr

                values = line.Split(seps);
                // At least the four extent values are required. A fifth value is read as the EPSG
                // code, and anything after it is ignored.
                if (values.Length >= 4)
                {
                    ext.XMax = Convert.ToDouble(values[0], CultureInfo.InvariantCulture);
                    ext.XMin = Convert.ToDouble(values[1], CultureInfo.InvariantCulture);
                    ext.YMax = Convert.ToDouble(values[2], CultureInfo.InvariantCulture);
                    ext.YMin = Convert.ToDouble(values[3], CultureInfo.InvariantCulture);
                    //epsg is optional, but always written
                    if (values.Length > 4)
                    {
                        EPSG = mapEPSG = Convert.ToInt32(values[4], CultureInfo.InvariantCulture);
                    }
                    else
                        EPSG = mapEPSG = 0;

                    extent = mapExtent = ext;

                    return true;
                }
            }
            catch { }

            return false;
        }
    }
}
