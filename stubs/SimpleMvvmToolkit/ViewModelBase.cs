// Stand-in for the SimpleMvvmToolkit library, which NuGet does not serve here: written from the
// calls that WPFFormDesigner makes, with only those members.
using System;

namespace SimpleMvvmToolkit
{
    /// <summary>
    /// Base of the view models: property change notification, notices to the view, and one
    /// message bus that all view models share.
    /// </summary>
    public abstract class ViewModelBase<TViewModel> : ModelBase<TViewModel>
    {
        /// <summary>
        /// Raises a notice to the view, with this view model as sender, when the event has handlers.
        /// </summary>
        protected void Notify<TOutgoing>(EventHandler<NotificationEventArgs<TOutgoing>> handler, NotificationEventArgs<TOutgoing> e)
        {
            handler?.Invoke(this, e);
        }

        /// <summary>
        /// Raises a notice whose handler answers through e.Completed.
        /// </summary>
        protected void Notify<TOutgoing, TIncoming>(EventHandler<NotificationEventArgs<TOutgoing, TIncoming>> handler, NotificationEventArgs<TOutgoing, TIncoming> e)
        {
            handler?.Invoke(this, e);
        }

        /// <summary>
        /// Hands the message to every handler registered for the token with the same data type.
        /// </summary>
        protected void SendMessage<TOutgoing>(string token, NotificationEventArgs<TOutgoing> e)
        {
            foreach (Delegate receiver in MessageBus.GetHandlers(token))
            {
                (receiver as EventHandler<NotificationEventArgs<TOutgoing>>)?.Invoke(this, e);
            }
        }

        /// <summary>
        /// Registers a handler for the messages sent with the token.
        /// </summary>
        protected void RegisterToReceiveMessages<TOutgoing>(string token, EventHandler<NotificationEventArgs<TOutgoing>> handler)
        {
            MessageBus.Register(token, handler);
        }
    }
}
