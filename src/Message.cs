/*
 * Defines the contract for a log message and its four severity levels.
 */
using System;

public interface IMessage
{
    DateTime TimeStamp { get; }
    string Message { get; set; }
    MessageType Type { get; }
    bool DebugEnabled { get; }
}

public enum MessageType
{
    Debug,
    Info,
    Warning,
    Error
}
