/*
 * Models a PRTG custom sensor result as named channels and renders it as PRTG's XML text.
 */
using Raspberry.IO.Components.Sensors.Temperature.Dht;
using System.Collections.Generic;
using System.Text;

namespace LORLALIN.PRTGSensor
{
    public class Channel
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class SensorResult
    {
        /// <summary>
        /// A public field that the constructor leaves unset, unlike Channels, which starts as an
        /// empty list.
        /// </summary>
        public Channel PrimaryChannel;

        public SensorResult()
        {
            Channels = new List<Channel>();
        }

        public List<Channel> Channels { get; set; }

        /// <summary>
        /// Emits the primary channel first, then each extra channel as its own result element;
        /// Temperature with 21.5 gives
        /// &lt;result&gt;&lt;channel&gt;Temperature&lt;/channel&gt;&lt;value&gt;21.5&lt;/value&gt;&lt;/result&gt;
        /// across four lines.
        /// </summary>
        public string ToXML()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("<prtg>");

            sb.AppendLine("<result>");
            // PrimaryChannel must be set before this call, or this line throws a
            // NullReferenceException.
            sb.AppendLine(string.Format("<channel>{0}</channel>", PrimaryChannel.Name));
            sb.AppendLine(string.Format("<value>{0}</value>", PrimaryChannel.Value));
            sb.AppendLine("</result>");

            foreach (Channel channel in Channels)
            {
                sb.AppendLine("<result>");
                sb.AppendLine(string.Format("<channel>{0}</channel>", channel.Name));
                sb.AppendLine(string.Format("<value>{0}</value>", channel.Value));
                sb.AppendLine("</result>");
            }

            sb.AppendLine("</prtg>");

            return sb.ToString();
        }
    }
}
