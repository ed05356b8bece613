// Stand-in for the SimpleMvvmToolkit library, which NuGet does not serve here: written from the
// calls that WPFFormDesigner makes, with only those members.
using System;

namespace SimpleMvvmToolkit
{
    /// <summary>
    /// A notice or message with its text.
    /// </summary>
    public class NotificationEventArgs : EventArgs
    {
        public NotificationEventArgs(string message)
        {
            this.Message = message;
        }

        public string Message { get; private set; }
    }

    /// <summary>
    /// A notice or message that carries data.
    /// </summary>
    public class NotificationEventArgs<TOutgoing> : NotificationEventArgs
    {
        public NotificationEventArgs(string message, TOutgoing data)
            : base(message)
        {
            this.Data = data;
        }

        public TOutgoing Data { get; private set; }
    }

    /// <summary>
    /// A notice that carries data and the callback through which its handler answers.
    /// </summary>
    public class NotificationEventArgs<TOutgoing, TIncoming> : NotificationEventArgs<TOutgoing>
    {
        public NotificationEventArgs(string message, TOutgoing data, Action<TIncoming> completed)
            : base(message, data)
        {
            this.Completed = completed;
        }

        public Action<TIncoming> Completed { get; private set; }
    }
}
