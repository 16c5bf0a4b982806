/*
 * Packages the DHT reading held in Globe.SensorData as a PRTG sensor result: Celsius temperature
 * becomes the primary channel and relative humidity the single extra channel, each turned into
 * text with ToString.
 */
using Raspberry.IO.Components.Sensors.Temperature.Dht;
using LORLALIN.PRTGSensor;
using System.Collections.Generic;

public class AllSensors : ICustomSensor
{
    public string Name
    {
        get
        {
            return "AllSensors";
        }
    }

    /// <summary>
    /// The parameter list is never read, so callers may pass null, as the /api/xml route does.
    /// </summary>
    public SensorResult Execute(List<string> parameter)
	{
        SensorResult result = new SensorResult
        {
            PrimaryChannel = new Channel
            {
                Name = "Temperature",
                Value = Globe.SensorData.Temperature.DegreesCelsius.ToString()
            },
            Channels = new List<Channel>
            {
                new Channel
                {
                        Name = "Humidity",
                        Value = Globe.SensorData.RelativeHumidity.Percent.ToString()
                }
            }
        };

        return result;
	}
}
