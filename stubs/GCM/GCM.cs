// Plain stand-in for the GCM (Google Cloud Messaging) push plug-in: only the members the project
// uses. There is no push service on this machine: registration is logged and its callback is
// never called.
using System;
using UnityEngine;

public static class GCM
{
    private static Action<string> _registered;
    private static Action<string> _error;
    private static Action<string> _message;

    public static bool IsInitialized { get; private set; }

    public static void Initialize()
    {
        IsInitialized = true;
    }

    public static void SetRegisteredCallback(Action<string> callback) { _registered = callback; }

    public static void SetUnregisteredCallback(Action<string> callback) { }

    public static void SetErrorCallback(Action<string> callback) { _error = callback; }

    public static void SetMessageCallback(Action<string> callback) { _message = callback; }

    public static void Register(params string[] senderIds)
    {
        Debug.Log("[GCM stand-in] Register(" + string.Join(", ", senderIds ?? new string[0]) + "): no push service, no registration id.");
    }

    public static void Unregister() { }
}
