using System;
using System.Collections.Generic;

namespace Alrilin.Shared.WPF
{
    /// <summary>
    /// Keeps the registered actions per message and runs them on notification.
    /// </summary>
    public class Messenger : IMessenger
    {
        /// <summary>
        /// Keys compare case-sensitively. Registering the same callback twice makes it run twice
        /// per notification.
        /// </summary>
        private readonly Dictionary<string, List<Delegate>> _actions = new Dictionary<string, List<Delegate>>();

        public void Register(string message, Action callback)
        {
            Add(message, callback);
        }

        public void Register<T>(string message, Action<T> callback)
        {
            Add(message, callback);
        }

        public void NotifyColleagues(string message)
        {
            NotifyColleagues(message, null);
        }

        /// <summary>
        /// Actions registered without a parameter run without it; the others get the parameter.
        /// </summary>
        public void NotifyColleagues(string message, object parameter)
        {
            if (!_actions.TryGetValue(message, out var actions))
            {
                return;
            }

            // A snapshot is iterated, so a callback may register further actions without breaking
            // the loop.
            foreach (var action in actions.ToArray())
            {
                if (action is Action plainAction)
                {
                    plainAction();
                }
                else
                {
                    // A parameter of the wrong type throws ArgumentException, and exceptions from
                    // the callback arrive wrapped in TargetInvocationException.
                    action.DynamicInvoke(parameter);
                }
            }
        }

        private void Add(string message, Delegate callback)
        {
            if (!_actions.TryGetValue(message, out var actions))
            {
                actions = new List<Delegate>();
                _actions[message] = actions;
            }

            actions.Add(callback);
        }
    }
}
