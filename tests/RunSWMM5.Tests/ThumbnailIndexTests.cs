/*
 * Checks ExtentThumbnail and its managers directly, inside this process. The tests cover reading
 * and rewriting the thumbnails.xml index, widening a flat extent, the save-line format and reading
 * it under another culture, and releasing a replaced image. APPDATA is set to a new folder in the
 * process environment before a manager is made, so GetFolder points inside that folder and each
 * test's index starts empty.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace RunSWMM5.Tests
{
    /// <summary>The extent thumbnail index rules that -convert rests on.</summary>
    public class ThumbnailIndexTests
    {
        private static TGIS_Extent extent(double xMin, double xMax, double yMin, double yMax)
        {
            return new TGIS_Extent { XMin = xMin, XMax = xMax, YMin = yMin, YMax = yMax };
        }

        [Fact]
        public void Open_DropsARepeatedIdAndAFlatExtent_AndSaveKeepsTheRest()
        {
            Environment.SetEnvironmentVariable("APPDATA", ProgramRun.NewFolder());
            ExtentThumbnailManager manager = new ExtentThumbnailManager();
            string index = Path.Combine(manager.GetFolder(), "thumbnails.xml");
            // Of the four entries, the second repeats ID 1 and the third has MinY equal to MaxY;
            // only "a" and "b" should survive Open.
            File.WriteAllText(index, "<thumbnails>"
                + "<thumbnail ID='1' Name='a' EPSG='4326' MinX='0' MaxX='10' MinY='0' MaxY='5' />"
                + "<thumbnail ID='1' Name='repeated' EPSG='4326' MinX='0' MaxX='10' MinY='0' MaxY='5' />"
                + "<thumbnail ID='2' Name='flat' EPSG='4326' MinX='0' MaxX='10' MinY='3' MaxY='3' />"
                + "<thumbnail ID='3' Name='b' EPSG='3857' MinX='-1' MaxX='1' MinY='-2' MaxY='2' />"
                + "</thumbnails>");

            manager.Open();
            manager.Save();
            string saved = File.ReadAllText(index);
            ExtentThumbnailManager reopened = new ExtentThumbnailManager();
            reopened.Open();
            // Saving again after reopening must give the same text, so the saved form reads back
            // unchanged.
            reopened.Save();

            var names = XDocument.Load(index).Root.Elements("thumbnail").Select(e => (string)e.Attribute("Name"));
            Assert.Equal(new[] { "a", "b" }, names);
            Assert.Equal(saved, File.ReadAllText(index));
        }

        [Fact]
        public void SetExtent_WidensAFlatExtent()
        {
            // A flat side is widened on each end by a tenth of the other side. A width of 100
            // turns Y 5..5 into -5..15, and a height of 50 turns X 2..2 into -3..7. A point has
            // both sides zero and stays as it is.
            TGIS_Extent flatY = new ExtentThumbnail(extent(0, 100, 5, 5), 0, null).OrigExtent;
            TGIS_Extent flatX = new ExtentThumbnail(extent(2, 2, 0, 50), 0, null).OrigExtent;
            TGIS_Extent point = new ExtentThumbnail(extent(1, 1, 1, 1), 0, null).OrigExtent;

            Assert.Equal(new[] { -5.0, 15.0 }, new[] { flatY.YMin, flatY.YMax });
            Assert.Equal(new[] { -3.0, 7.0 }, new[] { flatX.XMin, flatX.XMax });
            Assert.Equal(extent(1, 1, 1, 1), point);
        }

        [Fact]
        public void ParseLine_ReadsBackWhatToSaveStringWrites()
        {
            ExtentThumbnail original = new ExtentThumbnail(extent(-1.5, 2.25, 3, 4.5), 26917, null) { Name = "Site A" };
            ExtentThumbnail parsed = new ExtentThumbnail(null);

            Assert.True(parsed.ParseLine(original.ToSaveString()));
            Assert.Equal("Site A", parsed.Name);
            Assert.Equal(26917, parsed.EPSG);
            Assert.Equal(original.OrigExtent, parsed.OrigExtent);
            // A line with an empty name, and one with three numbers instead of four, are refused.
            Assert.False(parsed.ParseLine("\t1,2,3,4"));
            Assert.False(parsed.ParseLine("name\t1,2,3"));

            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                // Under de-DE the comma is the decimal separator, which clashes with the commas
                // between the numbers; -1.5 and 2.25 must still read back exactly.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                Assert.True(parsed.ParseLine(original.ToSaveString()));
                Assert.Equal(original.OrigExtent, parsed.OrigExtent);
            }
            finally
            {
                // The culture is restored so that later tests in this process keep theirs.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void UpdateExtentThumbnail_ReleasesTheImageItReplaces()
        {
            Environment.SetEnvironmentVariable("APPDATA", ProgramRun.NewFolder() + "/");
            ExtentThumbnail thumbnail = new ExtentThumbnail(extent(0, 1, 0, 1), 0, new ExtentThumbnailManager()) { ID = 1 };
            Image replaced = thumbnail.Thumbnail = new Bitmap(4, 4);

            thumbnail.UpdateExtentThumbnail(new Bitmap(8, 8));

            // System.Drawing throws ArgumentException on a disposed image's properties, so this
            // shows the old 4×4 bitmap was released.
            Assert.Throws<ArgumentException>(() => replaced.Width);
            Assert.Equal(8, thumbnail.Thumbnail.Width);
        }

        [Fact]
        public void UpdateThumbnail_StoresTheTimeOfAFileThatChanged()
        {
            Environment.SetEnvironmentVariable("APPDATA", ProgramRun.NewFolder() + "/");
            string model = Path.Combine(ProgramRun.NewFolder(), "layer.shp");
            File.WriteAllText(model, "a");
            // The write time is set two days back and later to now, so the second UpdateThumbnail
            // sees a changed file.
            File.SetLastWriteTime(model, DateTime.Now.AddDays(-2));
            FileThumbnail.UpdateThumbnail(model, new Bitmap(4, 4), false);

            File.SetLastWriteTime(model, DateTime.Now);
            FileThumbnail.UpdateThumbnail(model, new Bitmap(4, 4), false);

            string index = Path.Combine(FileThumbnailManager.GetLayerThumbnailManager().GetFolder(), "thumbnails.xml");
            XElement entry = XDocument.Load(index).Root.Element("thumbnail");
            // The stored time must be the file's current write time as an OLE Automation date,
            // formatted in the current culture.
            Assert.Equal(File.GetLastWriteTime(model).ToOADate().ToString(), (string)entry.Attribute("time"));
        }
    }
}
