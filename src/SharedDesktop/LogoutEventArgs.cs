/*
 * Says why a logout happened: UserAction sets only Reason, APIError also keeps the message, and
 * the public constructor leaves both at their defaults.
 */
using System;

namespace SharedDesktop
{
    public class LogoutEventArgs : EventArgs
    {
        public LogoutEventArgs() { }

        public static LogoutEventArgs UserAction() 
        { return new LogoutEventArgs() { Reason = LogoutReason.UserAction }; }

        public static LogoutEventArgs APIError(string message) 
        { return new LogoutEventArgs() { Reason = LogoutReason.APIError, Message = message }; }

        public LogoutReason Reason { get; private set; }
        public string Message { get; private set; }
    }
}
