// Stand-in for the Vuforia AR SDK (Qualcomm.Vuforia): the camera device, the image tracker, the
// trackable and its event handlers, the abstract behaviours the game subclasses, the wireframe
// behaviour and the video player helper. No camera or tracking here: the host says when the
// poster is found or lost, and the device parts print what a player would see.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Qualcomm.Vuforia
{
    public class AndroidUnityPlayer { }

    public abstract class QCARAbstractBehaviour : MonoBehaviour
    {
        protected AndroidUnityPlayer mAndroidUnityPlayer;
    }

    public abstract class SmartTerrainAbstractBehaviour : MonoBehaviour { }
    public abstract class SurfaceAbstractBehaviour : MonoBehaviour { }
    public abstract class TextRecoAbstractBehaviour : MonoBehaviour { }
    public abstract class TurnOffAbstractBehaviour : MonoBehaviour { }
    public abstract class UserDefinedTargetBuildingAbstractBehaviour : MonoBehaviour { }
    public abstract class VirtualButtonAbstractBehaviour : MonoBehaviour { }
    public abstract class WebCamAbstractBehaviour : MonoBehaviour { }
    public abstract class WordAbstractBehaviour : MonoBehaviour { }
    public abstract class SetBGCameraLayerAbstractBehaviour : MonoBehaviour { }

    public class WireframeBehaviour : MonoBehaviour { }

    public static class QCARUnity
    {
        public enum InitError { INIT_SUCCESS = 0 }
        public static InitError CheckInitializationError() { return InitError.INIT_SUCCESS; }
    }

    public static class QCARRuntimeUtilities
    {
        public static void DisableSleepMode() { Screen.sleepTimeout = SleepTimeout.NeverSleep; }
        public static void ResetSleepMode() { Screen.sleepTimeout = SleepTimeout.SystemSetting; }
        public static bool IsQCAREnabled() { return true; }
    }

    public class CameraDevice
    {
        public enum CameraDirection { CAMERA_DEFAULT, CAMERA_BACK, CAMERA_FRONT }

        public static CameraDevice Instance { get; private set; } = new CameraDevice();
        /// <summary>Host side: whether the device has a torch.</summary>
        public bool HasTorch = true;

        /// <summary>Host side: a new device, as at start-up.</summary>
        public static void Reset(bool hasTorch) { Instance = new CameraDevice { HasTorch = hasTorch }; }

        public bool Init(CameraDirection direction) { Console.WriteLine("[camera] init " + direction); return true; }
        public bool Deinit() { Console.WriteLine("[camera] deinit"); return true; }
        public bool Start() { Console.WriteLine("[camera] start"); return true; }
        public bool Stop() { Console.WriteLine("[camera] stop"); return true; }
        public bool SetFlashTorchMode(bool on)
        {
            Console.WriteLine(HasTorch ? "[camera] torch " + (on ? "on" : "off") : "[camera] no torch");
            return HasTorch;
        }
    }

    public abstract class Tracker { }

    public class ImageTracker : Tracker
    {
        public bool IsActive { get; private set; }
        public bool Start() { IsActive = true; Console.WriteLine("[tracker] image tracker started"); return true; }
        public void Stop() { IsActive = false; Console.WriteLine("[tracker] image tracker stopped"); }
    }

    public class TrackerManager
    {
        public static TrackerManager Instance { get; private set; } = new TrackerManager();
        readonly ImageTracker imageTracker = new ImageTracker();
        /// <summary>Host side: new trackers, as at start-up.</summary>
        public static void Reset() { Instance = new TrackerManager(); }
        public T GetTracker<T>() where T : Tracker { return imageTracker as T; }
    }

    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    public class TrackableBehaviour : MonoBehaviour
    {
        public enum Status { UNKNOWN, UNDEFINED, NOT_FOUND, DETECTED, TRACKED, EXTENDED_TRACKED }

        public string TrackableName = "";
        [NonSerialized] readonly List<ITrackableEventHandler> handlers = new List<ITrackableEventHandler>();
        public Status CurrentStatus { get; private set; } = Status.NOT_FOUND;

        public void RegisterTrackableEventHandler(ITrackableEventHandler handler)
        {
            if (handlers.Contains(handler)) return;
            handlers.Add(handler);
            // A new handler learns the target's current status.
            handler.OnTrackableStateChanged(CurrentStatus, CurrentStatus);
        }

        /// <summary>Host side: the camera finds or loses this target.</summary>
        public void SetStatus(Status status)
        {
            Status previous = CurrentStatus;
            CurrentStatus = status;
            foreach (ITrackableEventHandler h in handlers.ToArray()) h.OnTrackableStateChanged(previous, status);
        }
    }
}

// Kept outside the namespace, where the game looks for it.
/// <summary>Plays one video file on a texture; the position advances with game time while playing.</summary>
public class VideoPlayerHelper
{
    public enum MediaState { REACHED_END, PAUSED, STOPPED, PLAYING, READY, NOT_READY, ERROR }

    string file;
    MediaState state = MediaState.NOT_READY;
    float position, playedAt;

    void Say(string what) { Console.WriteLine("[video] " + file + ": " + what); }
    static string Seconds(float s) { return s.ToString("F2", CultureInfo.InvariantCulture) + " s"; }

    public bool Load(string filename) { file = filename; state = MediaState.READY; position = 0; Say("loaded"); return true; }
    public bool Unload() { state = MediaState.NOT_READY; position = 0; Say("unloaded"); return true; }
    public MediaState GetStatus() { return state; }
    public float GetCurrentPosition() { return state == MediaState.PLAYING ? position + Time.time - playedAt : position; }

    public bool Play(bool fullScreen, float seekPosition)
    {
        if (state == MediaState.NOT_READY) return false;
        position = seekPosition;
        playedAt = Time.time;
        state = MediaState.PLAYING;
        Say("plays from " + Seconds(seekPosition));
        return true;
    }

    public bool SeekTo(float seekPosition)
    {
        if (state == MediaState.NOT_READY) return false;
        position = Math.Max(0, seekPosition);
        playedAt = Time.time;
        Say("seeks to " + Seconds(position));
        return true;
    }

    public bool Stop()
    {
        if (state == MediaState.NOT_READY) return false;
        state = MediaState.STOPPED;
        position = 0;
        Say("stops");
        return true;
    }
}
