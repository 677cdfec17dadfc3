/*
 * Keeps a retention tracker alive across scene loads and passes it the app's pause and resume;
 * quitting counts as a pause. The tracker gets the game database and the analytics implementation
 * registered under the id that GetAdjust looks up. That implementation is null when the analytics
 * service is not an AnalyticsProxy.
 */
using UnityEngine;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Analytics;

public class RetentionBehaviour : MonoBehaviour
{
    RetentionTracker _retentionTracker;
    IAnalytics _analytics;

    void Awake()
    {

    }

    // Use this for initialization
    void Start()
    {
        _retentionTracker = new RetentionTracker(GameServices.GetDB(), GetAdjust());

        DontDestroyOnLoad(gameObject);
    }

    void OnApplicationPause(bool isPaused)
    {
        // A pause callback that arrives before Start has created the tracker is ignored.
        if (_retentionTracker != null)
        {
            if (isPaused)
            {
                _retentionTracker.OnPause();
            }
            else
            {
                _retentionTracker.OnResume();
            }
        }
    }

    void OnApplicationQuit()
    {
        _retentionTracker.OnPause();
    }

    IAnalytics GetAdjust()
    {
        AnalyticsProxy analyticsProxy = GameServices.GetAnalytics() as AnalyticsProxy;

        if (analyticsProxy == null)
        {
            return null;
        }

        AnalyticsImplementationAbstract adjust = analyticsProxy.GetImplementationById("Adjust");
        return adjust;
    }
}
