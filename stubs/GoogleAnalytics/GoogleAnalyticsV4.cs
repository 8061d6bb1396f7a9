/*
 * Stand-in for the Google Analytics v4 plug-in: the analytics service is not reached. Hits are
 * held as they are logged and printed through Debug.Log when dispatched.
 */
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    private readonly List<EventHitBuilder> _hits = new List<EventHitBuilder>();

    public void LogEvent(EventHitBuilder builder)
    {
        _hits.Add(builder);
    }

    public void DispatchHits()
    {
        foreach (EventHitBuilder hit in _hits)
        {
            Debug.Log("GoogleAnalytics event: category=" + hit.eventCategory + " action=" + hit.eventAction);
        }
        _hits.Clear();
    }
}

public class EventHitBuilder
{
    public string eventCategory { get; private set; }
    public string eventAction { get; private set; }

    public EventHitBuilder SetEventCategory(string category)
    {
        eventCategory = category;
        return this;
    }

    public EventHitBuilder SetEventAction(string action)
    {
        eventAction = action;
        return this;
    }
}
