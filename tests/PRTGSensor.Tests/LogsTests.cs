/*
 * Checks the three log views, both through the web routes and through the static readers behind
 * them: DHCP lines drawn from the syslog file, the program's own sensor log, and the current
 * leases of the DHCP lease file. Each list is numbered from 1 and padded with empty entries up to
 * ten rows, while a missing file gives an empty list instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace LORLALIN.PRTGSensor.Tests
{
    public class LogsTests
    {
        [Fact]
        public void DhcpLogGivesTheNewestDhcpdLinesNumbered()
        {
            // Only the first and third lines come from dhcpd, so the systemd line in between must
            // be left out.
            string[] syslog = { "Dec 13 10:00:01 pi dhcpd: DHCPDISCOVER from b8:27:eb:11:22:33 via eth0", "Dec 13 10:00:02 pi systemd[1]: Started Session 1.", "Dec 13 10:00:03 pi dhcpd: DHCPACK on 192.168.7.100 to b8:27:eb:11:22:33 via eth0" };
            Host.Write(Globe.DHCPLogPath, syslog);
            var log = Host.GetJson<List<LogOutput>>("/json/getdhcplog");
            Assert.Equal(new[] { 1, 2 }, log.Take(2).Select(x => x.Row));
            Assert.Equal(new[] { syslog[0], syslog[2] }, log.Take(2).Select(x => x.Text));
            // Two matching lines give ten entries: the last eight are padding with no text.
            Assert.Equal(10, log.Count);
            Assert.All(log.Skip(2), x => Assert.Null(x.Text));

            Host.Write(Globe.DHCPLogPath, Enumerable.Range(1, 1500).Select(i => "pi dhcpd: line " + i).ToArray());
            log = Logs.GetDHCPLog();
            Assert.Equal(1000, log.Count);
            Assert.Equal("pi dhcpd: line 501", log[0].Text);
            Assert.Equal(1000, log[999].Row);
            Assert.Equal("pi dhcpd: line 1500", log[999].Text);

            // A file without any dhcpd line gives a placeholder text as row 1, still padded to
            // ten.
            Host.Write(Globe.DHCPLogPath, syslog[1]);
            log = Logs.GetDHCPLog();
            Assert.Equal("No records...", log[0].Text);
            Assert.Equal(1, log[0].Row);
            Assert.Equal(10, log.Count);

            // Giving no lines deletes the file, and a missing log gives no rows at all, not the
            // placeholder.
            Host.Write(Globe.DHCPLogPath);
            Assert.Empty(Logs.GetDHCPLog());
        }

        [Fact]
        public void SensorLogGivesTheWrittenMessagesNumbered()
        {
            Host.Write(Globe.SensorLogPath);
            Message.Write(new InfoMessage("first"));
            Message.Write(new DebugMessage("not shown while DebugMode is false"));
            Message.Write(new ErrorMessage("second"));

            var log = Host.GetJson<List<LogOutput>>("/json/getsensorlog");
            // The debug message is not written, so two rows follow, and the padding rows carry row
            // number 0.
            Assert.Equal(new[] { 1, 2, 0 }, log.Take(3).Select(x => x.Row));
            Assert.EndsWith(" Info: first", log[0].Text);
            Assert.EndsWith(" Error: second", log[1].Text);
            Assert.Null(log[2].Text);
        }

        [Fact]
        public void LeasesKeepTheLaterStartOfEachIpNotYetEnded()
        {
            Host.Write(Globe.DHCPLeasePath,
                "# The format of this file is documented in the dhcpd.leases(5) manual page.",
                "# This lease file was written by isc-dhcp-4.4.1",
                "",
                "# authoring-byte-order entry is generated, DO NOT DELETE",
                "authoring-byte-order little-endian;",
                "",
                "server-duid \"\\000\\001\\000\\001%\\240\\334\\353\\270'\\353\\021\\\"3\";",
                "",
                "lease 192.168.7.100 {", "  starts 4 2020/01/02 03:04:05;", "  ends 5 2099/01/02 03:04:05;", "  cltt 4 2020/01/02 03:04:05;",
                "  binding state active;", "  next binding state free;", "  rewind binding state free;",
                "  hardware ethernet b8:27:eb:11:22:33;", "  uid \"\\001\\270'\\353\\021\\\"3\";", "  client-hostname \"oldname\";", "}",
                "lease 192.168.7.101 {", "  starts 4 2020/01/02 03:04:05;", "  ends 5 2020/01/03 03:04:05;", "  cltt 4 2020/01/02 03:04:05;",
                "  binding state free;", "  hardware ethernet b8:27:eb:44:55:66;", "}",
                "lease 192.168.7.100 {", "  starts 0 2020/01/05 06:07:08;", "  ends 5 2099/01/06 06:07:08;", "  cltt 0 2020/01/05 06:07:09;",
                "  binding state active;", "  next binding state free;",
                "  hardware ethernet b8:27:eb:77:88:99;", "  uid \"\\001\\270'\\353w\\210\\231\";", "  client-hostname \"raspberrypi\";", "}");

            var leases = Host.GetJson<List<DHCPLease>>("/json/getdhcplease");
            Assert.Equal(10, leases.Count);
            Assert.Equal("192.168.7.100", leases[0].IP);
            // Lease times in the file are read as UTC and reported as local time strings.
            Assert.Equal(new DateTime(2020, 1, 5, 6, 7, 8, DateTimeKind.Utc).ToLocalTime().ToString(), leases[0].Starts);
            Assert.Equal(new DateTime(2099, 1, 6, 6, 7, 8, DateTimeKind.Utc).ToLocalTime().ToString(), leases[0].Ends);
            Assert.Equal(new DateTime(2020, 1, 5, 6, 7, 9, DateTimeKind.Utc).ToLocalTime().ToString(), leases[0].Cltt);
            Assert.Equal("b8:27:eb:77:88:99", leases[0].Hardware);
            Assert.Equal("\\001\\270'\\353w\\210\\231", leases[0].UID);
            Assert.Equal("raspberrypi", leases[0].Hostname);
            Assert.All(leases.Skip(1), x => Assert.Null(x.IP));

            Host.Write(Globe.DHCPLeasePath);
            Assert.Empty(Information.GetDHCPLease());
        }
    }
}
