// Stand-in for the Raspberry Pi's GPIO header (a device): only the members that Sensor.cs calls.
// No pin is driven here; the pin only tells the DHT11 stand-in where the sensor would be wired.
using System;

namespace Raspberry.IO.GeneralPurpose
{
    public enum GpioConnectionDriverCapabilities
    {
        CanChangePinDirectionRapidly
    }

    public enum ConnectorPin
    {
        P1Pin07
    }

    public static class GpioConnectionSettings
    {
        public static GpioConnectionDriver GetBestDriver(GpioConnectionDriverCapabilities capabilities)
        {
            return new GpioConnectionDriver();
        }
    }

    public class GpioConnectionDriver
    {
        public GpioPin InOut(ConnectorPin pin)
        {
            return new GpioPin(pin);
        }
    }

    public class GpioPin : IDisposable
    {
        public GpioPin(ConnectorPin pin)
        {
            Pin = pin;
        }

        public ConnectorPin Pin { get; }

        public void Dispose()
        {
        }
    }
}
