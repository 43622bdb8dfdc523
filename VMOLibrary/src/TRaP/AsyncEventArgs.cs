/*
 * Carries the outcome of a TrapBase operation to event handlers, and defines an exception that
 * carries a TrapBase.TrapError code. The constructors differ only in which of Message, Data,
 * Success and ErrorCode they fill. Fields a constructor skips keep their initial values.
 */
using System;
using System.IO;
using System.Xml.XPath;
using VMOLibrary.Servers;
using NLog;

namespace VMOLibrary.TRaP
{
    public class AsyncEventArgs : EventArgs
    {
        public TrapEvent Event;
        public TrapBase TRaP;
        public MemoryStream Data;
        /// <summary>
        /// Left at the enum's default value by the constructors that take no ErrorCode argument.
        /// </summary>
        public TrapBase.TrapError ErrorCode;
        /// <summary>
        /// Starts true; it becomes false only through a constructor that takes a Success argument.
        /// </summary>
        public Boolean Success = true;
        /// <summary>
        /// Stays empty unless a constructor that takes Message sets it.
        /// </summary>
        public String Message = "";

        public AsyncEventArgs(TrapBase TRaP, TrapEvent Event)
        {
            this.TRaP = TRaP;
            this.Success = true;
            this.Event = Event;
        }
        public AsyncEventArgs(TrapBase TRaP, TrapEvent Event, Boolean Success, String Message)
        {
            this.TRaP = TRaP;
            this.Success = Success;
            this.Event = Event;
            this.Message = Message;
        }
        public AsyncEventArgs(TrapBase TRaP, TrapEvent Event, MemoryStream Data)
        {
            this.TRaP = TRaP;
            this.Success = true;
            this.Event = Event;
            this.Data = Data;
        }
        public AsyncEventArgs(TrapBase TRaP, TrapEvent Event, Boolean Success, TrapBase.TrapError ErrorCode)
        {
            this.TRaP = TRaP;
            this.Success = Success;
            this.Event = Event;
            this.ErrorCode = ErrorCode;
        }
        public AsyncEventArgs(TrapBase TRaP, TrapEvent Event, Boolean Success, String Message, TrapBase.TrapError ErrorCode)
        {
            this.TRaP = TRaP;
            this.Success = Success;
            this.Event = Event;
            this.Message = Message;
            this.ErrorCode = ErrorCode;
        }
    }

    public class TRaPException : Exception
    {
        public TrapBase.TrapError Error;

        /// <summary>
        /// Calls base() with no message, so the Error field is the only detail this exception
        /// carries.
        /// </summary>
        public TRaPException(TrapBase.TrapError error)
            : base()
        {
            this.Error = error;
        }
    }
}
