namespace VelviBex.Mediator
{
    /// <summary>
    /// A receiver of the messages that the Mediator sends to the colleagues registered for them
    /// </summary>
    public interface IColleague
    {
        /// <summary>
        /// Called by Mediator.NotifyColleagues for each message the colleague is registered for
        /// </summary>
        /// <param name="message">The message identifier</param>
        /// <param name="args">Data associated with the message</param>
        void MessageNotification(string message, object args);
    }
}
