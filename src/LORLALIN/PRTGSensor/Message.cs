/*
 * Formats each message as "timestamp Type: text", prints it to the console and passes the same
 * line to Logs.LogIt.
 */
using System;

namespace LORLALIN.PRTGSensor
{
    public class Message
    {
        public static void Write(IMessage message)
        {
            if (message.Type == MessageType.Debug)
            {
                // A Debug message with debugging disabled matches no branch and is dropped
                // silently, written to neither the console nor the log.
                if (message.DebugEnabled)
                {
                    string row = string.Format("{0} Debug: {1}", message.TimeStamp, message.Message);
                    Console.WriteLine(row);
                    Logs.LogIt(row);
                    return;
                }
            }
            else if (message.Type == MessageType.Info)
            {
                // Info, Warning and Error are written unconditionally, because DebugEnabled only
                // gates Debug; any other MessageType value falls through with no output.
                string row = string.Format("{0} Info: {1}", message.TimeStamp, message.Message);
                Console.WriteLine(row);
                Logs.LogIt(row);
                return;
            }
            else if (message.Type == MessageType.Warning)
            {
                string row = string.Format("{0} Warning: {1}", message.TimeStamp, message.Message);
                Console.WriteLine(row);
                Logs.LogIt(row);
                return;
            }
            else if (message.Type == MessageType.Error)
            {

                string row = string.Format("{0} Error: {1}", message.TimeStamp, message.Message);
                Console.WriteLine(row);
                Logs.LogIt(row);
                return;
            }

        }
    }
}
