using UnityEngine;
using CommandLibrary;

/// <summary>
/// Fades music in while the target is tracked and no configured video is playing, and fades it out
/// otherwise.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class MusicController : MonoBehaviour
{
    /// <summary>
    /// The audio clip associated with the music
    /// </summary>
    public AudioClip MusicClip;

    /// <summary>
    /// Reference to the video playback behaviour that / if set will mute the audio fades while the video is playing and restores the audio once the video finished
    /// </summary>
    public VideoPlaybackBehaviour MuteVideo;

    private CommandQueue _queue;

    private bool _tracking;
    private bool _videoMuted;
    /// <summary>
    /// Starts true so the first RefreshState that wants sound always runs Restore.
    /// </summary>
    private bool _muted = true;

    /// <summary>
    /// Overwritten in Awake by the inspector volume, which becomes the fade-in target.
    /// </summary>
    float _originalAudioLevel = 0.5f;

    void Awake()
    {
        _originalAudioLevel = audio.volume;
    }

    void OnEnable()
    {
        Events.instance.AddListener<TrackingStateChangedEvent>(HandleTrackingStateChangedEvent);
        Events.instance.AddListener<AnimControllerFinishedVideoEvent>(HandleAnimControllerFinishedVideoEvent);
        Events.instance.AddListener<AnimControllerPlayVideoEvent>(HandleAnimControllerPlayVideoEvent);

        // Recreated on every enable, so a fade still running when the component is disabled is
        // dropped.
        _queue = new CommandQueue();

        audio.clip = MusicClip;
    }

    void Update()
    {
        _queue.Update(Time.deltaTime);
    }

    void OnDisable()
    {
        Events.instance.RemoveListener<TrackingStateChangedEvent>(HandleTrackingStateChangedEvent);
        Events.instance.RemoveListener<AnimControllerFinishedVideoEvent>(HandleAnimControllerFinishedVideoEvent);
        Events.instance.RemoveListener<AnimControllerPlayVideoEvent>(HandleAnimControllerPlayVideoEvent);
    }


    Ref<float> GetVolumeRef()
    {
        return new Ref<float>(()=>audio.volume, v => audio.volume = v);
    }
    
    void Mute()
    {
        if (!_muted)
        {
            // Replacing the queue cancels any fade in progress, so a later fade starts from the
            // current volume, not from the end of the previous one.
            _queue = new CommandQueue();

            _queue.Enqueue(
                Commands.ChangeTo(GetVolumeRef(), 0.0f, 0.5, Ease.Smooth()),
                Commands.Do(() => audio.Pause()));
            // Set right away, not after the fade, so repeat calls during the fade do nothing.
            _muted = true;
        }
    }

    void Restore()
    {
        if (_muted)
        {
            _queue = new CommandQueue();

            // Play must come before the fade, because Mute leaves the source paused.
            _queue.Enqueue(
                Commands.Do(() => audio.Play()),
                Commands.ChangeTo(GetVolumeRef(), _originalAudioLevel, 0.5, Ease.Smooth()));
            _muted = false;
        }
    }

    void RefreshState()
    {
        // Sound needs both conditions; any other combination mutes.
        if (!_videoMuted && _tracking)
        {
            Restore();
        }
        else
        {
            Mute();
        }
    }

    void HandleAnimControllerPlayVideoEvent(AnimControllerPlayVideoEvent e)
    {
        // if this media player needs to mute our sound then mute
        if (MuteVideo && e.TargetVideo.gameObject == MuteVideo.gameObject)
        {
            _videoMuted = true;
            RefreshState();
        }
    }

    void HandleTrackingStateChangedEvent(TrackingStateChangedEvent e)
    {
        _tracking = e.IsTracking;
        RefreshState();
    }

    void HandleAnimControllerFinishedVideoEvent(AnimControllerFinishedVideoEvent e)
    {
        // if this media player muted our sound then restore it
        if (MuteVideo && e.TargetVideo.gameObject == MuteVideo.gameObject)
        {
            _videoMuted = false;
            RefreshState();
        }
    }
}
