using Raspberry.IO.Components.Sensors.Temperature.Dht;
using Raspberry.IO.GeneralPurpose;
using System;


namespace LORLALIN.PRTGSensor
{
    public class Sensor
    {
        private const int MaxAttempts = 20;

        #region PublicMethods
        /// <summary>
        /// Reads the sensor until valid data is returned, at most MaxAttempts times, and stores it
        /// </summary>
        public static void Refresh()
        {
            try
            {
                Message.Write(new DebugMessage("Refresh sensor data..."));
                // Opens physical pin 7 on the P1 header with a driver that can switch the pin
                // direction quickly. The same pin is used to signal the sensor and then read its
                // reply.
                using(var outputConnection = GpioConnectionSettings.GetBestDriver(GpioConnectionDriverCapabilities.CanChangePinDirectionRapidly).InOut(ConnectorPin.P1Pin07))
                {
                    using(var connection = new Dht11Connection(outputConnection))
                    {
                        DhtData data = null;
                        int attempts = 0;
                        // Keeps polling until a reading arrives and its humidity is at most 100%.
                        // After MaxAttempts reads without one, the refresh fails and is logged.
                        do
                        {
                            if (attempts++ == MaxAttempts)
                                throw new TimeoutException(string.Format("No valid sensor data after {0} attempts", MaxAttempts));
                            data = connection.GetData();
                        } while (data == null || data.RelativeHumidity.Percent > 100);

                        // Globe.SensorData is replaced only after an accepted reading, so a failed
                        // refresh leaves the previous values in place.
                        Globe.SensorData = data;
                    }
                }

                Message.Write(new DebugMessage(string.Format("New sensor data temperature: {0}°C and  humidity: {1}% Attempt: {2}",
                    Globe.SensorData.Temperature.DegreesCelsius, Globe.SensorData.RelativeHumidity.Percent, Globe.SensorData.AttemptCount)));
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so callers never learn that a refresh
                // failed.
                Message.Write(new ErrorMessage(string.Format("Refresh - {0}", ex.Message)));
            }
        }
        #endregion
    }
}
