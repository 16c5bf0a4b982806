/*
 * Reads the DHCP server's lease database and turns it into a list of current leases for display.
 * The file text is cut into blocks at each closing brace, and each block that has a lease header
 * is parsed line by line. Only leases that have not yet ended are kept, with one lease per IP.
 * Paths and the installed flag come from Globe, and failures are written to Message as errors.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace LORLALIN.PRTGSensor
{
    public class Information
    {
        #region PublicMethods
        public static List<DHCPLease> GetDHCPLease()
        {
            List<DHCPLease> DHCPLeases = new List<DHCPLease>();

            try
            {
                // Without the DHCP server there are no leases to read. With it, a missing lease file
                // throws, which logs an error.
                if (!Globe.ISCDHCPDInstalled)
                    return DHCPLeases;

                if (!File.Exists(Globe.DHCPLeasePath))
                    throw new ArgumentException("Lease DB not found");

                // Splitting on "}" gives one chunk per lease block, running from its header to its
                // last field. Any text before the first block lands in a chunk that is parsed only
                // if it contains the word lease.
                string[] arrDHCP = File.ReadAllText(Globe.DHCPLeasePath).Split(new string[] { "}" }, StringSplitOptions.RemoveEmptyEntries);

                if (arrDHCP != null && arrDHCP.Length > 0)
                {
                    foreach(var line in arrDHCP)
                    {
                        // Rows keep their leading indentation, so the field lookups below match
                        // two spaces followed by the keyword. A file with other indentation or
                        // other line endings leaves those fields unmatched.
                        List<string> rows = line.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).ToList();

                        if (rows.Count > 0 && line.Contains("lease"))
                        {
                            //Get date an time
                            string[] starts = rows.Where(x => x.StartsWith("  starts")).FirstOrDefault()?.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                            string[] ends = rows.Where(x => x.StartsWith("  ends")).FirstOrDefault()?.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                            string[] cltt = rows.Where(x => x.StartsWith("  cltt")).FirstOrDefault()?.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);

                            DHCPLease lease = new DHCPLease();

                            // The header row "lease <address> {" is cut down to the bare address
                            // by removing the keyword prefix and the trailing brace.
                            lease.IP = rows.Where(x => x.StartsWith("lease")).FirstOrDefault().Replace("lease ", "").Replace(" {","");
                            // The split tokens are ["starts", weekday number, date, "time;"], so
                            // index 2 is the date and index 3 is the time with the semicolon
                            // stripped. The DHCP server writes these times in UTC; they are kept in
                            // local time. If the field is missing, the array is null and the
                            // exception aborts the whole parse.
                            lease.Starts = DateTime.Parse(string.Format("{0} {1}", starts[2], starts[3]?.Replace(";", "")), null, DateTimeStyles.AssumeUniversal).ToString();
                            // Each time is stored through ToString in the current culture, and the
                            // checks below rely on DateTime.Parse reading it back the same way.
                            lease.Ends = DateTime.Parse(string.Format("{0} {1}", ends[2], ends[3]?.Replace(";", "")), null, DateTimeStyles.AssumeUniversal).ToString();
                            lease.Cltt = DateTime.Parse(string.Format("{0} {1}", cltt[2], cltt[3]?.Replace(";", "")), null, DateTimeStyles.AssumeUniversal).ToString();
                            // These fields are optional: when the row is absent, the
                            // null-conditional leaves Hardware, UID or Hostname null instead of
                            // failing.
                            lease.Hardware = rows.Where(x => x.StartsWith("  hardware ethernet")).FirstOrDefault()?.Replace("  hardware ethernet ", "").Replace(";", "");
                            lease.UID = rows.Where(x => x.StartsWith("  uid")).FirstOrDefault()?.Replace("  uid \"", "").Replace("\";", "");
                            lease.Hostname = rows.Where(x => x.StartsWith("  client-hostname")).FirstOrDefault()?.Replace("  client-hostname \"", "").Replace("\";", "");

                            // Leases whose end time has passed are dropped, since Ends, parsed
                            // back from its local-time string, is compared with the local clock.
                            if (DateTime.Parse(lease.Ends) > DateTime.Now)
                            {
                                // When one IP appears in several blocks, the block with the later
                                // start wins. An older entry is replaced, and a later block with
                                // an earlier or equal start is ignored. For example, blocks
                                // starting at 10:00 and then 11:00 for the same IP leave only the
                                // 11:00 lease.
                                if (DHCPLeases.Any(x => x.IP == lease.IP))
                                {
                                    if (DateTime.Parse(DHCPLeases.Where(x => x.IP == lease.IP).FirstOrDefault().Starts) < DateTime.Parse(lease.Starts))
                                    {
                                        DHCPLeases.RemoveAll(x => x.IP == lease.IP);

                                        DHCPLeases.Add(lease);
                                    }
                                }
                                else
                                {
                                    DHCPLeases.Add(lease);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Message.Write(new ErrorMessage(string.Format("Information GetDHCPLease - {0}", ex.Message)));
                // The partial list is returned as it stands, without the padding applied on
                // success.
                return DHCPLeases;
            }
            //Make it prettier in the UI
            while (DHCPLeases.Count < 10)
            {
                // Empty DHCPLease entries pad the result to at least ten rows, and a list already
                // longer than ten is left unchanged.
                DHCPLeases.Add(new DHCPLease());
            }

            return DHCPLeases;
        }
        #endregion PublicMethods

    }
}
