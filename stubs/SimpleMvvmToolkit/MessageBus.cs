// Stand-in for the SimpleMvvmToolkit library, which NuGet does not serve here: written from the
// calls that WPFFormDesigner makes, with only those members.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SimpleMvvmToolkit
{
    /// <summary>
    /// The one message bus of the process, so a message that one view model sends reaches
    /// handlers that view models of other types registered.
    /// </summary>
    internal static class MessageBus
    {
        private static readonly List<KeyValuePair<string, Delegate>> _Handlers = new List<KeyValuePair<string, Delegate>>();

        public static void Register(string token, Delegate handler)
        {
            lock (_Handlers)
            {
                _Handlers.Add(new KeyValuePair<string, Delegate>(token, handler));
            }
        }

        /// <summary>
        /// A copy of the handlers for the token, so a handler may register others while it runs.
        /// </summary>
        public static List<Delegate> GetHandlers(string token)
        {
            lock (_Handlers)
            {
                return _Handlers.Where(x => x.Key == token).Select(x => x.Value).ToList();
            }
        }
    }
}
