/*
 * Checks internet access in two stages and reports the result to a bool callback. It first reads
 * Unity's reachability flag, then pings Constants.cPingAddress and polls that ping once per frame
 * for up to cWaitingTime seconds. OnConnectionEstablished wraps the check and runs its action only
 * when the check succeeds. The ping in flight is kept in a single static field.
 */
using System;
using System.Collections;
using UnityEngine;
using CricketManager.Game;

public class ConnectionChecker
{
    private const bool cAllowCarrierDataNetwork = true;
    private const float cWaitingTime = 5.0f;

    private static Ping _ping;

    public static IEnumerator OnConnectionEstablished(MonoBehaviour behaviour, Action onConnectionEstablished)
    {
        yield return CheckInternetConnection(behaviour, (b) => { OnCheckFinished(b, onConnectionEstablished); });
    }

    public static IEnumerator CheckInternetConnection(MonoBehaviour behaviour, Action<bool> callback)
    {
        var internetPossiblyAvailable = false;
        // NotReachable, or any value other than the two network kinds, fails at once without
        // sending a ping.
        switch (Application.internetReachability)
        {
            case NetworkReachability.ReachableViaLocalAreaNetwork:
                {
                    internetPossiblyAvailable = true;
                    break;
                }

            case NetworkReachability.ReachableViaCarrierDataNetwork:
                {
                    internetPossiblyAvailable = true;
                    break;
                }
            default:
                internetPossiblyAvailable = false;
                break;
        }

        if (!internetPossiblyAvailable)
        {
            callback.Invoke(false);
            yield break;
        }

        _ping = new Ping(Constants.cPingAddress);

        yield return behaviour.StartCoroutine(ProcessServerPing(callback));
    }

    private static IEnumerator ProcessServerPing(Action<bool> callback)
    {
        var timer = 0.0f;
        // The timer adds up frame durations, so at 60 fps the loop gives up after about 300
        // frames, and a ping still pending at that point counts as a failure.
        while (timer < cWaitingTime)
        {
            // A finished ping counts as success only when it has a reply time.
            if (_ping.isDone)
            {
                callback.Invoke(_ping.time >= 0);
                yield break;
            }
            timer += Time.deltaTime;
            yield return null;
        }
        callback.Invoke(false);
    }

    private static void OnCheckFinished(bool isConnectionEstablished, Action onConnectionEstablished)
    {
        if (isConnectionEstablished)
        {
            CricketManager.Game.Helper.Callback.Invoke(onConnectionEstablished);
        }
    }
}
