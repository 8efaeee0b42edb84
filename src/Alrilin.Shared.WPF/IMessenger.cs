using System;

namespace Alrilin.Shared.WPF
{
    /// <summary>
    /// Passes messages between view models and views that do not know each other.
    /// </summary>
    public interface IMessenger
    {
        /// <summary>
        /// Registers an action that runs whenever the message is notified.
        /// </summary>
        void Register(string message, Action callback);

        /// <summary>
        /// Registers an action that gets the parameter of each notification of the message.
        /// </summary>
        void Register<T>(string message, Action<T> callback);

        /// <summary>
        /// Runs every action registered for the message.
        /// </summary>
        void NotifyColleagues(string message);

        /// <summary>
        /// Runs every action registered for the message, handing on the parameter.
        /// </summary>
        void NotifyColleagues(string message, object parameter);
    }
}
