// Stand-in for the DHT11 temperature/humidity sensor (a device). Its readings come from the text
// file named by the environment variable DHT11_READINGS: one "temperature humidity" pair a line
// (degrees Celsius and percent, invariant culture). The n-th GetData on a connection reads line n
// (the last line once they run out); a line that does not parse gives null, as a reading with a bad
// checksum does; a missing file throws, as a sensor that cannot be opened does.
using Raspberry.IO.GeneralPurpose;
using System;
using System.Globalization;
using System.IO;
using UnitsNet;

namespace Raspberry.IO.Components.Sensors.Temperature.Dht
{
    public class DhtData
    {
        public UnitsNet.Temperature Temperature { get; set; }
        public Ratio RelativeHumidity { get; set; }
        public int AttemptCount { get; set; }
    }

    public class Dht11Connection : IDisposable
    {
        private readonly string[] readings;
        private int attempt;

        public Dht11Connection(GpioPin pin)
        {
            readings = File.ReadAllLines(Environment.GetEnvironmentVariable("DHT11_READINGS"));
        }

        public DhtData GetData()
        {
            attempt++;
            string[] values = readings[Math.Min(attempt, readings.Length) - 1].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            double temperature, humidity;

            if (values.Length != 2
                || !double.TryParse(values[0], NumberStyles.Float, CultureInfo.InvariantCulture, out temperature)
                || !double.TryParse(values[1], NumberStyles.Float, CultureInfo.InvariantCulture, out humidity))
                return null;

            return new DhtData
            {
                Temperature = UnitsNet.Temperature.FromDegreesCelsius(temperature),
                RelativeHumidity = Ratio.FromPercent(humidity),
                AttemptCount = attempt
            };
        }

        public void Dispose()
        {
        }
    }
}
