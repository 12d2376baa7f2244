// Plain stand-in for the Google Analytics plug-in for Unity (GoogleAnalyticsV4): only the members
// the project uses. Nothing is sent anywhere: the calls are logged to the console.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    // The last analytics object that woke up.
    public static GoogleAnalyticsV4 instance = null;

    private bool _sessionStarted;

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (ReferenceEquals(instance, this)) instance = null;
    }

    public void StartSession()
    {
        _sessionStarted = true;
        Debug.Log("[GoogleAnalytics stand-in] StartSession");
    }

    public void StopSession()
    {
        _sessionStarted = false;
        Debug.Log("[GoogleAnalytics stand-in] StopSession");
    }

    public void LogScreen(string title)
    {
        Debug.Log("[GoogleAnalytics stand-in] LogScreen: " + title);
    }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Debug.Log(string.Format("[GoogleAnalytics stand-in] LogEvent: {0} / {1} / {2} / {3}", eventCategory, eventAction, eventLabel, value));
    }

    public void DispatchHits() { }
}
