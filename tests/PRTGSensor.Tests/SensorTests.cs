using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace LORLALIN.PRTGSensor.Tests
{
    public class SensorTests
    {
        [Fact]
        public void SensorApiGivesTheFirstGoodReading()
        {
            // The garbled line and the 150 % humidity are both passed over, so the third line
            // gives the stored reading.
            Host.Refresh("garbled", "25 150", "22.5 40", "30 50");

            Assert.Equal("{\"temp\":22.5,\"hum\":40}", Host.GetString("/api/json/all"));
            Assert.Equal("{\"temp\":22.5,\"hum\":40}", Host.GetString("/json/getsensors"));
            Assert.Equal("{\"temp\":22.5}", Host.GetString("/api/json/temp"));
            // The channel name matches without regard to case, and an unknown channel gives 404.
            Assert.Equal("{\"hum\":40}", Host.GetString("/api/json/HUM"));
            Assert.Equal(System.Net.HttpStatusCode.NotFound, Host.Get("/api/json/pressure").StatusCode);

            string xml = Host.GetString("/api/xml");
            Assert.StartsWith("<prtg>", xml);
            Assert.Contains("<channel>Temperature</channel>\n<value>22.5</value>", xml);
            Assert.Contains("<channel>Humidity</channel>\n<value>40</value>", xml);
        }

        [Fact]
        public void RefreshWithoutASensorKeepsThePreviousValuesAndLogsTheError()
        {
            Host.Refresh("18 35");
            var before = Globe.SensorData;
            Host.Write(Globe.SensorLogPath);

            // No readings file makes the sensor connection throw; the refresh logs the error and
            // keeps the previous data.
            System.Environment.SetEnvironmentVariable("DHT11_READINGS", "/nonexistent/readings");
            Sensor.Refresh();
            // A sensor that never gives a valid reading: the refresh gives up instead of hanging.
            Assert.True(Task.Run(() => Host.Refresh("garbled")).Wait(10000));

            Assert.Same(before, Globe.SensorData);
            string[] log = File.ReadAllLines(Globe.SensorLogPath);
            Assert.Contains("Error: Refresh - ", log[0]);
            Assert.Contains("Error: Refresh - No valid sensor data", log[1]);
        }
    }
}
