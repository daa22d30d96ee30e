/*
 * Plain data classes that XmlSerializer maps to a Trending_Setting document: a file name, start
 * and interval settings, scale fields and a per-channel array of scale and offset pairs.
 */
using System.Xml;
using System.Xml.Serialization;

namespace Calveria
{
    [XmlRootAttribute("Trending_Setting")]
    public class clsTrendingSetting
    {
        #region trending setting

        /// <summary>
        /// Written as a File_Name element; the other public fields use their field names as element
        /// names.
        /// </summary>
        [XmlElement("File_Name", typeof(string))]
        public string fileName;

        public byte start_type;

        public byte interval_t;

        public string interval;

        public byte Scale_Illumination;
        public byte Data_Point;
        public int X_scale;
        public int X_offset;
        public int fast_mode;

        [XmlArray("remote_trending_setting")]
        public remote_trending_setting[] set_array;


        #endregion

    }

    public class remote_trending_setting
    {
        public byte ChannelID;
        public int scale;
        public int offset;
    }



}
