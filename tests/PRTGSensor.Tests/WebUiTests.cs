using System.Collections.Generic;
using System.IO;
using Xunit;

namespace LORLALIN.PRTGSensor.Tests
{
    public class WebUiTests
    {
        private const string StubCommands = "/var/log/stub-commands";

        /// <summary>
        /// Keys are the form field names, which model binding matches to property names;
        /// AssertFields reads the same names back by reflection.
        /// </summary>
        private static readonly Dictionary<string, string> PiFields = new Dictionary<string, string>
        {
            ["IP"] = "192.168.7.2", ["Netmask"] = "255.255.255.0", ["Gateway"] = "192.168.7.1", ["DNSOne"] = "192.168.7.1"
        };

        private static readonly Dictionary<string, string> DhcpFields = new Dictionary<string, string>
        {
            ["Domain"] = "lan.example", ["Subnet"] = "192.168.7.0", ["Netmask"] = "255.255.255.0", ["RangeFrom"] = "192.168.7.100",
            ["RangeTo"] = "192.168.7.200", ["Gateway"] = "192.168.7.1", ["DNSOne"] = "192.168.7.1", ["DNSTwo"] = "8.8.4.4"
        };

        /// <summary>
        /// The DHCP config text that corresponds to DhcpFields, so reading it back should give the
        /// same values.
        /// </summary>
        private static readonly string[] DhcpConf =
        {
            "option domain-name \"lan.example\";", "option domain-name-servers 192.168.7.1, 8.8.4.4;",
            "subnet 192.168.7.0 netmask 255.255.255.0 {", "range 192.168.7.100 192.168.7.200;", "option routers 192.168.7.1;", "}"
        };

        private static void AssertFields(Dictionary<string, string> expected, object config)
        {
            foreach (var field in expected)
                Assert.Equal(field.Value, config.GetType().GetProperty(field.Key).GetValue(config));
        }

        [Fact]
        public void PagesShowTheirModels()
        {
            Host.Refresh("23.5 41");
            string home = Host.GetString("/");
            Assert.Contains("Temperature: 23.5 °C", home);
            Assert.Contains("Humidity: 41 %", home);

            string logs = Host.GetString("/Logs");
            foreach (string source in new[] { "getsensorlog", "getdhcplog", "getdhcplease" })
                Assert.Contains("data-source=\"/json/" + source + "\"", logs);
            Assert.Contains("<script src=\"/Scripts/logs.js\">", logs);
            Assert.Contains("fetch(", Host.GetString("/Scripts/logs.js"));

            // The /24 prefix on Address is expected to appear on the page as netmask
            // 255.255.255.0.
            Host.Write(Globe.RaspberryNetworkConfigPath, "[Match]", "Name=eth0", "[Network]", "Address=192.168.7.2/24", "Gateway=192.168.7.1", "DNS=192.168.7.1");
            Host.Write(Globe.DHCPNetworkConfigPath, DhcpConf);
            string config = Host.GetString("/Config");
            foreach (var field in PiFields)
                Assert.Contains(string.Format("name=\"{0}\" value=\"{1}\"", field.Key, field.Value), config);
            foreach (var field in DhcpFields)
                Assert.Contains(string.Format("name=\"{0}\" value=\"{1}\"", field.Key, field.Value), config);
        }

        [Fact]
        public void ConfigFormsWriteTheirFiles()
        {
            Host.Write(Globe.DHCPNetworkConfigPath);
            Host.Write(StubCommands);
            Host.Post("/json/setdhcpconfig", DhcpFields);
            AssertFields(DhcpFields, Config.GetDHCPNetwork());
            Assert.Equal(new[] { "service isc-dhcp-server restart" }, File.ReadAllLines(StubCommands));
            // An empty second DNS server leaves only the first one on the domain-name-servers
            // line.
            Host.Post("/json/setdhcpconfig", new Dictionary<string, string>(DhcpFields) { ["DNSTwo"] = "" });
            Assert.Contains("option domain-name-servers 192.168.7.1;", File.ReadAllLines(Globe.DHCPNetworkConfigPath));

            // A new lanconf.network turns systemd-networkd on first; an existing one does not.
            Host.Write(Globe.RaspberryNetworkConfigPath);
            Host.Write(StubCommands);
            Host.Post("/json/setraspberrypiconfig", PiFields);
            // The second post finds the file written by the first, so it only reboots, giving one
            // reboot per post in the expected command list.
            Host.Post("/json/setraspberrypiconfig", new Dictionary<string, string>(PiFields) { ["IP"] = "192.168.7.3" });
            AssertFields(new Dictionary<string, string>(PiFields) { ["IP"] = "192.168.7.3" }, Config.GetRaspberryNetwork());
            Assert.Equal(new[] { "ifdown eth0", "systemctl enable systemd-networkd.service", "systemctl start systemd-networkd.service", "reboot", "reboot" },
                File.ReadAllLines(StubCommands));
        }

        [Fact]
        public void RefusedDhcpPostLeavesTheOldFile()
        {
            Host.Write(Globe.DHCPNetworkConfigPath, DhcpConf);
            Host.Write(StubCommands);

            // An octet of 300 is not a valid address, and a domain holding a quote and a line
            // break would break out of its quoted option; both posts still answer 200 but change
            // nothing.
            Host.Post("/json/setdhcpconfig", new Dictionary<string, string>(DhcpFields) { ["RangeTo"] = "192.168.7.300" });
            Host.Post("/json/setdhcpconfig", new Dictionary<string, string>(DhcpFields) { ["Domain"] = "lan\";\nevil" });

            Assert.Equal(DhcpConf, File.ReadAllLines(Globe.DHCPNetworkConfigPath));
            // The command log was deleted above, so its absence shows no command ran for either
            // refused post.
            Assert.False(File.Exists(StubCommands));
        }
    }
}
