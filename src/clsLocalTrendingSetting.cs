/*
 * Plain data classes that XmlSerializer maps to a Local_Trending_Setting document: one data-point
 * byte and per-channel max/min values.
 */
using System.Xml.Serialization;

namespace Calveria
{
    [XmlRoot("Local_Trending_Setting")]
    public class clsLocalTrendingSetting
    {
        public byte Data_Point;

        /// <summary>
        /// The wrapper element and each item element are both named local_trending_setting.
        /// </summary>
        [XmlArray("local_trending_setting")]
        public local_trending_setting[] set_array;
    }

    public class local_trending_setting
    {
        public byte ChannelID;
        public int max;     // MAX
        public int min;     // MIN
    }


}
