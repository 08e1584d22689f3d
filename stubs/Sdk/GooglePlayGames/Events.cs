// Stands in for the Google Play Games plugin's events client: increments go nowhere; fetching answers "not authorized" with an empty list.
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
        public void IncrementEvent(string eventId, uint stepsToIncrement)
        {
        }

        public void FetchAllEvents(DataSource source, Action<ResponseStatus, List<IEvent>> callback)
        {
            callback(ResponseStatus.NotAuthorized, new List<IEvent>());
        }
    }
}
