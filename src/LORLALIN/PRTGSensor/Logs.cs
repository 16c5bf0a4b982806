/*
 * Reads two log files for display and appends lines to the sensor log. Both readers load the whole
 * file, keep at most its last 1000 lines, number them from 1 and pad the result to ten rows,
 * adding a placeholder line when nothing is left. Any failure is logged through Message and yields
 * an empty list. GetDHCPLog keeps only dhcpd lines, while GetSensorLog shows the same file that
 * LogIt appends to.
 */
using Nancy;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace LORLALIN.PRTGSensor
{
    public class Logs
    {
        /// <summary>
        /// Reads the DHCP entries of the log file.
        /// </summary>
        /// <returns>Log lines</returns>
        public static List<LogOutput> GetDHCPLog()
        {
            try
            {
                if (!File.Exists(Globe.DHCPLogPath))
                    throw new ArgumentException("Logfile not found");

                List<LogOutput> Logfile = new List<LogOutput>();
                List<string> Temp = new List<string>();

                // FileShare.ReadWrite lets the file be opened while another process or LogIt still
                // has it open for writing; without it the open could fail.
                using (var fs = new FileStream(Globe.DHCPLogPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 4096, FileOptions.SequentialScan))
                {
                    using (var sr = new StreamReader(fs))
                    {
                        // Only lines containing "dhcpd:" survive, so entries from other programs
                        // in the same log are dropped before the 1000-line cut.
                        Temp = sr.ReadToEnd().Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).Where(x => x.Contains("dhcpd:")).ToList();
                    }
                }

                //Only show 1000 records
                int lines = Temp.Count;

                if(lines > 1000)
                    Temp = Temp.Skip(lines - 1000).ToList();

                // The placeholder gets Row 1 like a real entry, so callers cannot tell it apart by
                // its row number.
                if (Temp.Count == 0)
                    Temp.Add("No records...");

                int row = 1;

                foreach (var line in Temp)
                {
                    Logfile.Add(new LogOutput()
                    {
                        Row = row,
                        Text = line
                    });
                    row += 1;
                }

                // Padding entries keep the default Row and Text values of LogOutput.
                while(Logfile.Count < 10)
                {
                    Logfile.Add(new LogOutput()); //Make it prettier in the UI
                }
                
                return Logfile;
            }
            catch (Exception ex)
            {
                Message.Write(new ErrorMessage(String.Format("GetDHCPLog - {0}", ex.Message)));
                // Errors return an empty, unpadded list rather than the placeholder row.
                return new List<LogOutput>();
            }
        }

        public static List<LogOutput> GetSensorLog()
        {
            try
            {
                if (!File.Exists(Globe.SensorLogPath))
                    throw new ArgumentException("Logfile not found");

                List<LogOutput> Logfile = new List<LogOutput>();
                List<string> Temp = new List<string>();

                using (var fs = new FileStream(Globe.SensorLogPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 4096, FileOptions.SequentialScan))
                {
                    using (var sr = new StreamReader(fs))
                    {
                        // Unlike GetDHCPLog, every non-empty line is kept here.
                        Temp = sr.ReadToEnd().Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).ToList();
                    }
                }

                //Only show 1000 records
                int lines = Temp.Count;

                if (lines > 1000)
                    Temp = Temp.Skip(lines - 1000).ToList();


                int row = 1;

                if (Temp.Count == 0)
                    Temp.Add("No records...");

                    foreach (var line in Temp)
                {
                    Logfile.Add(new LogOutput()
                    {
                        Row = row,
                        Text = line
                    });
                    row += 1;
                }

                while (Logfile.Count < 10)
                {
                    Logfile.Add(new LogOutput()); //Make it prettier in the UI
                }

                return Logfile;
            }
            catch (Exception ex)
            {
                Message.Write(new ErrorMessage(String.Format("GetSensorLog - {0}", ex.Message)));
                return new List<LogOutput>();
            }
        }

        /// <summary>
        /// LogLock serializes writers only; the readers above do not take it and rely on FileShare
        /// instead.
        /// </summary>
        private static readonly object LogLock = new object();

        public static void LogIt(string message)
        {
            // Opens in append mode and creates the file if it is missing. Each call writes exactly
            // one line; the lock keeps two threads from opening the file at once.
            lock (LogLock)
            {
                using (StreamWriter sw = new StreamWriter(Globe.SensorLogPath, true))
                {
                    sw.WriteLine(message);
                    sw.Close();
                }
            }
        }
    }
}
