// Stand-ins for the outside services the game calls: Everyplay (video recording), Flurry through
// NerdFlurry (analytics), Unity Ads. None can be had here: each prints what it is asked and sends
// nothing. The recording service calls back on a later frame, as the real one does.
using System;
using UnityEngine;

public static class Everyplay
{
    static bool recording;

    public static event Action RecordingStarted;
    public static event Action RecordingStopped;
    public static event Action<bool> ReadyForRecording;

    public static bool IsRecordingSupported() { return true; }

    public static bool IsRecording() { return recording; }

    public static void StartRecording()
    {
        recording = true;
        Debug.Log("Everyplay: start recording");
        Engine.Deliver(() => { if (RecordingStarted != null) RecordingStarted(); });
    }

    public static void StopRecording()
    {
        recording = false;
        Debug.Log("Everyplay: stop recording");
        Engine.Deliver(() => { if (RecordingStopped != null) RecordingStopped(); });
    }

    public static void SetMetadata(string key, object value) { Debug.Log("Everyplay: metadata " + key + " = " + value); }
    public static void Show() { Debug.Log("Everyplay: show"); }
    public static void PlayLastRecording() { Debug.Log("Everyplay: play last recording"); }
    public static void ShowSharingModal() { Debug.Log("Everyplay: share"); }
}

public class NerdFlurry
{
    public void StartSession(string apiKey) { Debug.Log("Flurry: start session"); }
    public void LogEvent(string eventName, bool timed) { Debug.Log("Flurry: event " + eventName); }
    public void EndSession() { Debug.Log("Flurry: end session"); }
    public void EndTimedEvent(string eventName) { Debug.Log("Flurry: end event " + eventName); }
}

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        static bool initialized;

        public static void Initialize(string appId, bool testMode)
        {
            initialized = true;
            Debug.Log("Ads: initialized");
        }

        /// <summary>A zone is ready once the service is initialized.</summary>
        public static bool isReady(string zoneId) { return initialized; }

        public static void Show(string zoneId) { Debug.Log("Ads: show " + zoneId); }
    }
}

// Named by `using` in the project's files only; a namespace reaches them through a type in it.
namespace DG.Tweening { internal static class Empty { } }
namespace Appetizers { internal static class Empty { } }
