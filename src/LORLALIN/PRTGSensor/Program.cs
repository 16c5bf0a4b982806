/*
 * Starts the Nancy self-host on the LAN address, then keeps the sensor reading current through a
 * one-shot timer that restarts itself after each Sensor.Refresh. Globe gathers App.config
 * settings, each reread on every access, plus fixed Linux paths for the network, DHCP and log
 * files.
 */
using Nancy.Hosting.Self;
using Raspberry.IO.Components.Sensors.Temperature.Dht;
using System;
using System.Configuration;
using System.Security.Permissions;
using System.Timers;

namespace LORLALIN.PRTGSensor
{
    public static class Globe
    {
        public static NancyHost NancyHost { get; set; }
        public static Uri ListeningURL
        {
            get
            {
                return new Uri(string.Format("http://{0}:{1}", IP.GetLANv4(), ConfigurationManager.AppSettings.Get("ListeningPort")));
            }
        }
        public static bool DebugMode
        {
            get
            {
                return bool.Parse(ConfigurationManager.AppSettings.Get("DebugMode"));
            }
        }
        /// <summary>
        /// Assigned in Main before the web host starts, so routes reading it do not meet null at
        /// startup.
        /// </summary>
        public static DhtData SensorData { get; internal set; }
        public static int DoWorkCheckInterval
        {
            get
            {
                return Convert.ToInt32(ConfigurationManager.AppSettings.Get("DoWorkCheckInterval"));
            }
        }

        public static bool ISCDHCPDInstalled
        {
            get
            {
                return bool.Parse(ConfigurationManager.AppSettings.Get("ISC-DHCPD"));
            }
        }

        public static string RaspberryNetworkConfigPath
        {
            get
            {
                return "/etc/systemd/network/lanconf.network";
            }
        }

        public static string DHCPNetworkConfigPath
        {
            get
            {
                return "/etc/dhcp/dhcpd.conf";
            }
        }

        public static string DHCPLeasePath
        {
            get
            {
                return "/var/lib/dhcp/dhcpd.leases";
            }
        }

        public static string DHCPLogPath
        {
            get
            {
                return "/var/log/syslog";
            }
        }

        public static string SensorLogPath
        {
            get
            {
                return "/var/log/prtgsensor";
            }
        }
    }

    class Program
    {
        static void Main()
        {
            // Initial reading of 0 kelvin and 0 humidity, which the temperature routes would
            // report as -273.15 degrees Celsius.
            Globe.SensorData = new DhtData { Temperature = new UnitsNet.Temperature(0, UnitsNet.Units.TemperatureUnit.Kelvin), RelativeHumidity = new UnitsNet.Ratio(0, UnitsNet.Units.RatioUnit.DecimalFraction) };

            Sensor.Refresh();

            try
            {
                Message.Write(new InfoMessage("Starting webserver"));
                Globe.NancyHost = new NancyHost(new Uri[] { Globe.ListeningURL });
                Globe.NancyHost.Start();

                Message.Write(new InfoMessage("****************************************************"));
                Message.Write(new InfoMessage(string.Format("Webserver started ({0})", Globe.ListeningURL.OriginalString)));
                Message.Write(new InfoMessage("****************************************************"));
            }
            catch (Exception ex)
            {
                Message.Write(new ErrorMessage(string.Format("Webserver - {0}", ex.Message)));
                // Waits for Enter so the error stays visible, then exits without starting the
                // sensor timer.
                Console.ReadLine();
                return;
            }

            CheckSensorTimer.Elapsed += new ElapsedEventHandler(CheckSensorTimer_Elapsed);
            CheckSensorTimer.Start();

            // Keeps the process alive, discarding keystrokes while the timer and web host run on
            // other threads.
            while(true)
            {
                Console.ReadKey();
            }
        }

        /// <summary>
        /// DoWorkCheckInterval is read in milliseconds when Program's static fields are
        /// initialized, and a zero or negative value makes the Interval setter throw. With
        /// AutoReset false, each Start yields a single tick.
        /// </summary>
        private static readonly Timer CheckSensorTimer = new System.Timers.Timer
        {
            AutoReset = false,
            Enabled = false,
            Interval = Globe.DoWorkCheckInterval
        };

        private static void CheckSensorTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stopping and restarting around the refresh makes the next interval count from the
            // end of this refresh, so refreshes never overlap.
            CheckSensorTimer.Stop();
            
            Sensor.Refresh();

            CheckSensorTimer.Start();
        }
    }
}
