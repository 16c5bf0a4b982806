/*
 * Data types shared by the web routes, plus three IMessage implementations consumed by
 * Message.Write. SensorData and its one-field variants are JSON payloads built from the DHT
 * reading. The network and lease classes carry configuration and lease fields as strings between
 * the pages and the Config and Information helpers.
 */
using Raspberry.IO.Components.Sensors.Temperature.Dht;
using LORLALIN.PRTGSensor;
using System;

/// <summary>
/// Values are in degrees Celsius and percent, copied from Globe.SensorData in HomeController.
/// </summary>
public class SensorData
{
    public double temp { get; set; }
    public double hum { get; set; }

}

public class SensorDataTemp
{
    public double temp { get; set; }
}

public class SensorDataHum
{
    public double hum { get; set; }
}

/// <summary>
/// TimeStamp is evaluated on each access, so it gives the time the message is formatted, not when
/// it was constructed; all three message classes share this.
/// </summary>
public class DebugMessage : IMessage
{
    public DebugMessage(string message)
    {
        Message = message;
    }

    public DateTime TimeStamp
    {
        get { return DateTime.Now; }
    }

    public string Message
    { get; set; }

    public MessageType Type
    {
        get { return MessageType.Debug; }
    }

    /// <summary>
    /// Reflects the DebugMode app setting on each read; Message.Write only checks it for the Debug
    /// type.
    /// </summary>
    public bool DebugEnabled
    {
        get
        {
            return Globe.DebugMode;
        }
    }
}

public class InfoMessage : IMessage
{
    public InfoMessage(string message)
    {
        Message = message;
    }
    
    public DateTime TimeStamp
    {
        get { return DateTime.Now; }
    }

    public string Message
    { get; set; }

    public MessageType Type
    {
        get { return MessageType.Info; }
    }

    public bool DebugEnabled
    {
        get
        {
            return Globe.DebugMode;
        }
    }
}

public class ErrorMessage : IMessage
{
    public ErrorMessage(string message)
    {
        Message = message;
    }
    public DateTime TimeStamp
    {
        get { return DateTime.Now; }
    }

    public string Message
    { get; set; }

    public MessageType Type
    {
        get { return MessageType.Error; }
    }

    public bool DebugEnabled
    {
        get
        {
            return Globe.DebugMode;
        }
    }
}

/// <summary>
/// One log line with its row position, returned as a list by the log JSON routes.
/// </summary>
public class LogOutput
{
    public int Row { get; set; }
    public string Text { get; set; }
}

public class RaspberryNetworkConfig
{
    public string IP { get; set; }
    public string Netmask { get; set; }
    public string Gateway { get; set; }
    public string DNSOne { get; set; }
    public string DNSTwo { get; set; }
}

public class DHCPNetworkConfig
{
    public string Domain { get; set; }
    public string Subnet { get; set; }
    public string Netmask { get; set; }
    public string RangeFrom { get; set; }
    public string RangeTo { get; set; }
    public string Gateway { get; set; }
    public string DNSOne { get; set; }
    public string DNSTwo { get; set; }
}

public class DHCPLease
{
    public string IP { get; set; }
    public string Starts { get; set; }
    public string Ends { get; set; }
    public string Cltt { get; set; }
    public string Hardware { get; set; }
    public string UID { get; set; }
    public string Hostname { get; set; }
}
