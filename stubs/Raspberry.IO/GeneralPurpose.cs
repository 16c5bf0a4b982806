// Stand-in for the Raspberry Pi's GPIO header (a device): only the members that Sensor.cs calls.
// No pin is driven here; the DHT11 stand-in takes its readings from a file.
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
            return new GpioPin();
        }
    }

    public class GpioPin : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
