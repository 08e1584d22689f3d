// Stands in for the Google Play Games plugin's events client: increments are kept for tests; fetching answers "not authorized" with an empty list.
namespace GooglePlayGames.BasicApi.Events
{
    using System;
    using System.Collections.Generic;

    public interface IEvent
    {
        string Id { get; }

        string Name { get; }

        ulong CurrentCount { get; }
    }

    public class EventsClient
    {
        private readonly List<KeyValuePair<string, uint>> m_increments = new List<KeyValuePair<string, uint>>();

        /// <summary>
        /// Every IncrementEvent call: event id and step count.
        /// </summary>
        public List<KeyValuePair<string, uint>> Increments
        {
            get { return m_increments; }
        }

        public void IncrementEvent(string eventId, uint stepsToIncrement)
        {
            m_increments.Add(new KeyValuePair<string, uint>(eventId, stepsToIncrement));
        }

        public void FetchAllEvents(DataSource source, Action<ResponseStatus, List<IEvent>> callback)
        {
            callback(ResponseStatus.NotAuthorized, new List<IEvent>());
        }
    }
}
