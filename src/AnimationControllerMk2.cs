/*
 * Drives a three-stage AR video sequence from Unity's per-frame Update: an intro video, a
 * highlights video that starts partway through the intro, then an interactive events video. Each
 * frame, updateState folds the boolean progress fields and the players' ready and playing status
 * into one flag set. handleState then reads those flags to init, play, finish, seek or rescale
 * videos, and to fire particles, sounds and events on the shared Events bus. Event handlers only
 * set fields (tracking, interactive mode, drawbridge done, save suppression), and the next frame
 * picks them up; a loss of tracking is debounced before the videos are reset. Progress survives
 * scene changes because the state bucket is serialized to XML in PlayerPrefs on destroy and
 * restored in Start.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// RequireComponent guarantees the AudioSource that every audio.PlayOneShot call in this class
/// plays through.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class AnimationControllerMk2 : MonoBehaviour {
    #region Animation State Enum
    /// <summary>
    /// Bit flags, each a distinct power of two, describing the controller for the current frame.
    /// They are never kept between frames, because updateState rebuilds the whole set from scratch
    /// before handleState reads it.
    /// </summary>
    [Flags]
    private enum AnimationStateFlags {
        Blank = 0,
        IntroVideoInited = 1,
        HighlightsVideoInited = 2,
        EventsVideoInited = 4,
        IntroVideoPlaying = 8,
        HighlightsVideoPlaying = 16,
        EventsVideoPlaying = 32,
        IntroVideoFinished = 64,
        HighlightsVideoFinished = 128,
        IntroVideoEffectShown = 256,
        HighlightsVideoEffectShown = 512,
        Tracking = 1024,
        InteractiveModeEnabled = 2048,
        IntroAudioClipPlayed = 4096,
        TriggeredFinishMainSequence = 8192,
        DrawbridgeAnimationFinished = 16384,
        EventSeeked = 32768,
    }
    #endregion Animation State Enum

    #region Public Members
    #region Videos
    /// <summary>
    /// The players are driven in order: intro, then highlights overlapping it, then events once
    /// both are finished. handleState waits until each unfinished one reports IsReady.
    /// </summary>
    public VideoPlaybackBehaviour IntroVideo;
    public VideoPlaybackBehaviour HighlightsVideo;
    public VideoPlaybackBehaviour EventsVideo;
    #endregion Videos

    #region Other Objects
    /// <summary>
    /// Frame object shown when the highlights appear effect fires and hidden again when the
    /// highlights finish.
    /// </summary>
    public GameObject HighlightsVideoFrame;
    /// <summary>
    /// Prefab instantiated by SpawnParticleEffect each time a video appears or disappears.
    /// </summary>
    public UnityEngine.Object ParticleEffect;
    #endregion Other Objects

    #region Timings
    /// <summary>
    /// Position that intro and highlights must pass before their appear effect fires and their
    /// scale-up begins; the events video is also played from this position.
    /// </summary>
    public float IntroTime = 4.0f;
    /// <summary>
    /// Once IntroVideo.Position exceeds this, the intro is reset and marked finished.
    /// </summary>
    public float IntroVideoLength = 80.0f;
    public float HighlightsVideoLength = 20.0f;
    /// <summary>
    /// Highlights begin playing once the intro passes HighlightsStartTime - IntroTime, which is 16
    /// - 4 = 12 with the defaults.
    /// </summary>
    public float HighlightsStartTime = 16.0f;
    /// <summary>
    /// Minimum Time.time gap between play attempts for each video, so a player that is still
    /// starting is not asked to play again every frame.
    /// </summary>
    public float PlayCooldownTime = 1.0f;
    /// <summary>
    /// Extra margin for the fallback highlights finish: with the defaults, highlights are forced
    /// finished once the intro passes 16 + 20 + 1 = 37.
    /// </summary>
    public float StopGraceTime = 1.0f;
    /// <summary>
    /// Seconds after the last events play or seek before an events video that has not been seeked
    /// is seeked to the current event's start.
    /// </summary>
    public float SeekCooldownTime = 2.0f;
    /// <summary>
    /// A tracking change must hold this long, with no newer change, before _tracking takes it.
    /// </summary>
    public float TrackingStateDeBounceTime = 0.5f;
    /// <summary>
    /// The scale fraction is (Position - IntroTime + offset) / this time, clamped to 0..1. With the
    /// defaults, a video at position 4.5 shows at half its initial scale and reaches full scale at
    /// 5.
    /// </summary>
    public float VideoAppearScaleEffectTime = 1.0f;
    public float VideoAppearScaleEffectOffset = 0.0f;
    public float InstructTimeout = 15.0f;
    #endregion Timings

    #region Object Positioning

    /// <summary>
    /// Distance the particle spawn point is pulled back toward the camera along the camera's
    /// forward axis.
    /// </summary>
    public float ParticleSpawnOffset = 1.0f;

    #endregion

    #region Video Event Settings
    /// <summary>
    /// Inspector table mapping VideoEvents values to candidate event time ranges; triggerEvent uses
    /// the first entry whose VideoEvent matches.
    /// </summary>
    public VideoEventPair[] VideoEventPairs;
    #endregion Video Event Settings

    #region Audio
    public AudioClip AudioOnBeginInteractiveMode;
    public AudioClip CrawfAppearSound;
    public AudioClip CrawfDisappearSound;
    public AudioClip HighlightsAppearSound;
    public AudioClip HighlightsDisappearSound;
    public AudioClip BeginSound;
    public AudioClip EndSound;
    #endregion Audio

    #region References
    /// <summary>
    /// Camera whose forward axis offsets and orients the spawned particle effects.
    /// </summary>
    public Camera ARCamera;
    #endregion References
    #endregion Public members

    #region Private Members
    #region Animation State
    /// <summary>
    /// Rebuilt every frame by updateState, so a boolean below that is set mid-frame only shows up
    /// in these flags on the next frame.
    /// </summary>
    private AnimationStateFlags _animationState;
    /// <summary>
    /// These booleans are the lasting state: they feed the flags, and all except _tracking are
    /// saved in the state bucket.
    /// </summary>
    private bool _highlightsFinished;
    private bool _introFinished;
    private bool _introVideoEffectShown;
    private bool _highlightsVideoEffectShown;
    private bool _tracking;
    private bool _introAudioClipPlayed;
    private bool _interactiveModeEnabled;
    private bool _triggeredFinishMainSequence;
    private bool _drawbridgeAnimationFinished;
    #endregion Animation State

    #region Positions and Scales
    /// <summary>
    /// Resume positions handed to Play when intro or highlights restart after losing tracking; of
    /// these, only the intro and highlights positions are saved.
    /// </summary>
    private float _introVideoLastPosition = 2.0f;
    private float _highlightsVideoLastPosition;
    private float _eventVideoLastPosition;
    /// <summary>
    /// Scales captured on the first play and used as full size for the appear scale effect; null
    /// until then.
    /// </summary>
    private Vector3? _initialIntroVideoScale;
    private Vector3? _initialHighlightsVideoScale;
    #endregion Positions and Scales

    #region Timings
    private float _lastIntroVideoPlayTime;
    private float _lastHighlightsVideoPlayTime;
    /// <summary>
    /// Shared by the events play and the out-of-range seek, so each one starts the other's
    /// cooldown.
    /// </summary>
    private float _lastEventsVideoPlayOrSeekTime;
    private float _lastEventTime;
    #endregion Timings

    #region State De-bouncing
    /// <summary>
    /// Latest tracking value reported by the event, waiting in Update for the debounce time to
    /// pass.
    /// </summary>
    private bool _pendingTrackingState;
    private float _lastStateChangeTime;
    #endregion State De-bouncing

    #region Floating point
    /// <summary>
    /// Equals 100. VideoEventTimes values are divided by this to get video positions, so a value of
    /// 1250 would become 12.5.
    /// </summary>
    private float _fixedPointOffset = Mathf.Pow(10, 2);
    #endregion Floating point

    #region Video Event Settings
    /// <summary>
    /// Maps each VideoEventTimes value to the next one in value order, which gives the end of the
    /// range that a start value opens.
    /// </summary>
    private Dictionary<VideoEventTimes, VideoEventTimes> _nextEventTimeMap;
    /// <summary>
    /// Bounds of the current event range; these open defaults hold until the first event is
    /// triggered.
    /// </summary>
    private float _minEventVideoTime = float.MinValue;
    private float _maxEventVideoTime = float.MaxValue;
    /// <summary>
    /// False after a new range is chosen, until the events video has been seeked to the range
    /// start.
    /// </summary>
    private bool _eventSeeked = false;
    #endregion Video Event Settings

    #region State Save
    /// <summary>
    /// Both are set only by the suppress-save event handler and read in OnDestroy.
    /// </summary>
    private bool _supressStateSaveOnDestroy;
    private bool _clearStateOnDestroy;
    #endregion State Save
    #endregion Private Members

    #region Methods
    #region Event Handlers
    /// <summary>
    /// Listeners are added here and removed in OnDisable with the same delegates, so a disabled
    /// controller receives no events.
    /// </summary>
    private void OnEnable()
    {
        Events.instance.AddListener<TrackingStateChangedEvent>(handleTrackingStateChangedEvent);
        Events.instance.AddListener<InteractiveVideoEvent>(HandleInteractiveVideoEvent);
        Events.instance.AddListener<StartInteractiveModeEvent>(HandleStartInteractiveModeEvent);
        Events.instance.AddListener<DrawbridgeAnimationFinishedEvent>(HandleDrawbridgeAnimationFinishedEvent);
        Events.instance.AddListener<SupressGameSequenceStateSaveEvent>(HandleSupressAnimControllerStateSaveEvent);
    }

    private void OnDisable()
    {
        Events.instance.RemoveListener<TrackingStateChangedEvent>(handleTrackingStateChangedEvent);
        Events.instance.RemoveListener<InteractiveVideoEvent>(HandleInteractiveVideoEvent);
        Events.instance.RemoveListener<StartInteractiveModeEvent>(HandleStartInteractiveModeEvent);
        Events.instance.RemoveListener<DrawbridgeAnimationFinishedEvent>(HandleDrawbridgeAnimationFinishedEvent);
        Events.instance.RemoveListener<SupressGameSequenceStateSaveEvent>(HandleSupressAnimControllerStateSaveEvent);
    }

    #endregion Event Handlers

    #region Init / Decay
    /// <summary>
    /// Runs once before the first Update. Restoring comes last so that saved progress replaces the
    /// resets above it.
    /// </summary>
    private void Start()
    {
        // Reset state
        _introFinished = false;
        _highlightsFinished = false;
        _animationState = AnimationStateFlags.Blank;

        _nextEventTimeMap = new Dictionary<VideoEventTimes, VideoEventTimes>();
        // Enum.GetValues returns values sorted by value, so each is linked to its successor. For
        // example, values A < B < C give A→B and B→C; the last value has no entry, so it cannot
        // serve as an event start.
        VideoEventTimes[] eventTimesVals = (VideoEventTimes[])Enum.GetValues(typeof(VideoEventTimes));
        for (int i = 1; i < eventTimesVals.Length; i++)
        {
            _nextEventTimeMap[eventTimesVals[i - 1]] = eventTimesVals[i];
        }

        // Restore state from previous scene if it exists
        RestoreGlobalState();
    }
    
    /// <summary>
    /// Order matters: flags are rebuilt, acted on, and only then is the debounced tracking change
    /// applied, so a tracking change reaches the flags on the next frame.
    /// </summary>
    private void Update()
    {
        updateState();
        handleState();

        // With a 0.5 s debounce, a loss reported at t=10 and not reverted applies on the first
        // frame after t=10.5. A reacquire reported at 10.3 restarts the timer, and since the
        // pending value then matches _tracking, nothing changes.
        if(Time.time - _lastStateChangeTime > TrackingStateDeBounceTime && _tracking != _pendingTrackingState)
        {
            _tracking = _pendingTrackingState;
            if (!_tracking)
            {
                Debug.Log("AnimationController: Not tracking. Stopping videos.");
                // Losing tracking resets every unfinished video; a later Play resumes from the
                // cached last positions.
                resetVideos();
            }
        }
    }

    /// <summary>
    /// Unless a suppress event arrived, the state bucket and the ball controller flag are written.
    /// Keys are cleared only when that event asked for it, and then both keys are deleted.
    /// </summary>
    void OnDestroy()
    {
        if (!_supressStateSaveOnDestroy)
        {
            SaveGlobalState();
            // The ball controller flag is stored as active exactly when the main sequence finish
            // was triggered.
            PlayerPrefs.SetInt(PlayerPrefKeys.BALL_CONTROLLER_ACTIVE, _triggeredFinishMainSequence ? BallController.TRUE_INT : BallController.FALSE_INT);
        }
        if (_clearStateOnDestroy)
        {
            PlayerPrefs.DeleteKey(PlayerPrefKeys.ANIM_CONTROLLER_STATE);
            PlayerPrefs.DeleteKey(PlayerPrefKeys.BALL_CONTROLLER_ACTIVE);
        }
    }

    #endregion Init / Decay

    #region Persistance
    /// <summary>
    /// Pausing the app resets unfinished videos the same way losing tracking does.
    /// </summary>
    private void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            resetVideos();
        }
    }

    private void SpawnParticleEffect(Vector3 position)
    {
        // With an offset of 1, the effect spawns one unit nearer the camera than the given
        // position, rotated to face along the camera's forward axis.
        position -= ARCamera.transform.forward * ParticleSpawnOffset;
        GameObject.Instantiate(ParticleEffect, position, Quaternion.LookRotation(ARCamera.transform.forward));
    }    

    #endregion Persistance

    #region State Handling
    /// <summary>
    /// Called every frame after updateState. Each block is an independent check on this frame's
    /// flags, so several can fire in one frame; a block that depends on a field set earlier in the
    /// same frame waits for the next frame's flags.
    /// </summary>
    private void handleState()
    {
        // Init Videos and Wait
        bool initingAnyIntroVideo = !stateHasFlags(AnimationStateFlags.IntroVideoInited) &&
            !stateHasFlags(AnimationStateFlags.IntroVideoFinished);
        bool initingHighlightsVideo = !stateHasFlags(AnimationStateFlags.HighlightsVideoInited) &&
            !stateHasFlags(AnimationStateFlags.HighlightsVideoFinished);
        bool initingEventsVideo = !stateHasFlags(AnimationStateFlags.EventsVideoInited);
        if (initingAnyIntroVideo || initingHighlightsVideo || initingEventsVideo)
        {
            initVideos();
            Debug.Log("AnimationController: Initing videos...");
            return;
        }
        // When everything is ok and tracking, play the intro video
        else if (stateHasFlags(AnimationStateFlags.DrawbridgeAnimationFinished))
        {
            // With the defaults, the intro ends past position 80. It is reset and _introFinished
            // is set, which also stops the intro play check below from restarting it.
            if (IntroVideo.Position > IntroVideoLength &&
                !stateHasFlags(AnimationStateFlags.IntroVideoFinished))
            {
                Debug.Log("AnimationController: IntroVideo is finished.");
                IntroVideo.Reset(false, true);
                _introFinished = true;
                SpawnParticleEffect(IntroVideo.transform.position);
                audio.PlayOneShot(CrawfDisappearSound);
                audio.PlayOneShot(EndSound);
            }
            // Highlights end either on their own length (20 by default) or, as a fallback, once
            // the intro passes 37 with the defaults.
            if (HighlightsVideo.Position > HighlightsVideoLength ||
                (IntroVideo.Position > HighlightsStartTime + HighlightsVideoLength + StopGraceTime &&
                 !stateHasFlags(AnimationStateFlags.HighlightsVideoFinished)))
            {
                Debug.Log("AnimationController: HighlightsVideo is finished.");
                HighlightsVideo.Reset(false, true);
                HighlightsVideoFrame.SetActive(false);
                HighlightsVideo.renderer.enabled = false;
                SpawnParticleEffect(HighlightsVideoFrame.transform.position);
                audio.PlayOneShot(HighlightsDisappearSound);
                Events.instance.Raise(new AnimControllerFinishedVideoEvent(HighlightsVideo));
                _highlightsFinished = true;
            }
            // The events video is reset if interactive mode is off while it plays.
            if (stateHasFlags(AnimationStateFlags.EventsVideoPlaying) && !stateHasFlags(AnimationStateFlags.InteractiveModeEnabled))
            {
                Debug.Log("AnimationController: EventsVideo is getting cancelled as InteractiveModeEnabled has been disabled.");
                EventsVideo.Reset(false, false);
            }
            // Play resumes from _introVideoLastPosition, so on reacquiring tracking the intro
            // continues where it stopped; the cooldown prevents a repeat Play each frame while the
            // player starts.
            if (stateHasFlags(AnimationStateFlags.Tracking) &&
                !stateHasFlags(AnimationStateFlags.IntroVideoPlaying) &&
                !stateHasFlags(AnimationStateFlags.IntroVideoFinished) &&
                Time.time - _lastIntroVideoPlayTime > PlayCooldownTime)
            {
                Debug.Log("AnimationController: Playing IntroVideo.");
                _lastIntroVideoPlayTime = Time.time;
                IntroVideo.VideoPlayer.Play(false, _introVideoLastPosition);
                if (!_initialIntroVideoScale.HasValue)
                {
                    _initialIntroVideoScale = IntroVideo.transform.localScale;
                }
                // The begin sound plays only while _introAudioClipPlayed is unset, and that field
                // is persisted, so it plays once across scene restores.
                if (!stateHasFlags(AnimationStateFlags.IntroAudioClipPlayed) &&
                    BeginSound != null && BeginSound)
                {
                    audio.PlayOneShot(BeginSound);
                    _introAudioClipPlayed = true;
                }
            }
            // Highlights wait for the intro to pass HighlightsStartTime - IntroTime, and resume
            // from their own cached position.
            if (stateHasFlags(AnimationStateFlags.Tracking) &&
                !stateHasFlags(AnimationStateFlags.HighlightsVideoPlaying) &&
                !stateHasFlags(AnimationStateFlags.HighlightsVideoFinished) &&
                IntroVideo.Position > HighlightsStartTime - IntroTime &&
                Time.time - _lastHighlightsVideoPlayTime > PlayCooldownTime)
            {
                Debug.Log("AnimationController: Playing HighlightsVideo.");
                _lastHighlightsVideoPlayTime = Time.time;
                HighlightsVideo.VideoPlayer.Play(false, _highlightsVideoLastPosition);
                if (!_initialHighlightsVideoScale.HasValue)
                {
                    _initialHighlightsVideoScale = HighlightsVideo.transform.localScale;
                }
                // When resuming past IntroTime, the appear effect block, which also raises this
                // event, has normally already run, so the event is raised here for the restarted
                // playback.
                if (HighlightsVideo.Position > IntroTime)
                {
                    Events.instance.Raise(new AnimControllerPlayVideoEvent(HighlightsVideo));
                }
            }
            // The events video needs both earlier videos finished and interactive mode on; it
            // always starts from IntroTime.
            if (stateHasFlags(AnimationStateFlags.Tracking) &&
                stateHasFlags(AnimationStateFlags.IntroVideoFinished) &&
                stateHasFlags(AnimationStateFlags.HighlightsVideoFinished) && 
                !stateHasFlags(AnimationStateFlags.EventsVideoPlaying) &&
                stateHasFlags(AnimationStateFlags.InteractiveModeEnabled) &&
                Time.time - _lastEventsVideoPlayOrSeekTime > PlayCooldownTime)
            {
                Debug.Log("AnimationController: Playing EventsVideo.");
                _lastEventsVideoPlayOrSeekTime = Time.time;
                EventsVideo.VideoPlayer.Play(false, IntroTime);
            }
            // Each appear effect fires once, when the video's position first passes IntroTime; the
            // shown flag is persisted so the effect does not repeat after a restore.
            if (stateHasFlags(AnimationStateFlags.IntroVideoPlaying) &&
                IntroVideo.Position > IntroTime && !stateHasFlags(AnimationStateFlags.IntroVideoEffectShown))
            {
                Debug.Log("AnimationController: Showing IntroVideo effect");
                SpawnParticleEffect(IntroVideo.transform.position);
                _introVideoEffectShown = true;
                audio.PlayOneShot(CrawfAppearSound);
            }
            if (stateHasFlags(AnimationStateFlags.HighlightsVideoPlaying) &&
                HighlightsVideo.Position > IntroTime && !stateHasFlags(AnimationStateFlags.HighlightsVideoEffectShown))
            {
                Debug.Log("AnimationController: Showing HighlightsVideo effect");
                SpawnParticleEffect(HighlightsVideo.transform.position);
                HighlightsVideoFrame.SetActive(true);
                _highlightsVideoEffectShown = true;
                Events.instance.Raise(new AnimControllerPlayVideoEvent(HighlightsVideo));
                audio.PlayOneShot(HighlightsAppearSound);
            }
            // Raised once; the flag is saved, and on destroy it also sets BALL_CONTROLLER_ACTIVE.
            if (stateHasFlags(AnimationStateFlags.IntroVideoFinished) &&
                stateHasFlags(AnimationStateFlags.HighlightsVideoFinished) &&
                !stateHasFlags(AnimationStateFlags.TriggeredFinishMainSequence))
            {
                Debug.Log("AnimationController: AnimControllerFinishedSequenceEvent.");
                _triggeredFinishMainSequence = true;
                Events.instance.Raise(new AnimControllerFinishedSequenceEvent());
            }
            // Once a seeked event range plays past its end, Idle is triggered. That picks a new
            // range and clears _eventSeeked, so the events video keeps moving through idle ranges.
            if (stateHasFlags(AnimationStateFlags.EventsVideoPlaying) &&
                EventsVideo.Position > _maxEventVideoTime &&
                stateHasFlags(AnimationStateFlags.EventSeeked)) 
            {
                Debug.Log("AnimationController: Triggering idle state as EventVideo position > _maxEventVideoTime and was in bounds before");
                triggerEvent(VideoEvents.Idle);
            }
            // After a new range is picked, the seek waits SeekCooldownTime from the last play or
            // seek, then jumps to the range start and marks it seeked so the end check above can
            // act.
            if (stateHasFlags(AnimationStateFlags.EventsVideoPlaying) &&
                !stateHasFlags(AnimationStateFlags.EventSeeked) &&
                Time.time - _lastEventsVideoPlayOrSeekTime > SeekCooldownTime)
            {
                Debug.Log("AnimationController: Seeking EventVideo as EventVideo position is out of bounds");
                Debug.Log("AnimationController: Video position: " + EventsVideo.Position);
                Debug.Log("AnimationController: _minEventVideoTime: " + _minEventVideoTime);
                Debug.Log("AnimationController: _maxEventVideoTime: " + _maxEventVideoTime);
                _lastEventsVideoPlayOrSeekTime = Time.time;
                EventsVideo.VideoPlayer.SeekTo(_minEventVideoTime);
                _eventSeeked = true;
            }
            // Cache the last video positions to pass on to the next step when we play again
            if (stateHasFlags(AnimationStateFlags.IntroVideoPlaying))
            {

                _introVideoLastPosition = IntroVideo.Position;
            }
            if (stateHasFlags(AnimationStateFlags.HighlightsVideoPlaying))
            {
                _highlightsVideoLastPosition = HighlightsVideo.Position;
            }
            if (stateHasFlags(AnimationStateFlags.IntroVideoPlaying))
            {
                _introVideoLastPosition = IntroVideo.Position;
            }
            if (stateHasFlags(AnimationStateFlags.EventsVideoPlaying))
            {
                _eventVideoLastPosition = EventsVideo.Position;
            }
            // Update the scale on the effects video
            if (stateHasFlags(AnimationStateFlags.IntroVideoPlaying) && _initialIntroVideoScale.HasValue)
            {
                float timeDiff = IntroVideo.Position - IntroTime + VideoAppearScaleEffectOffset;
                IntroVideo.transform.localScale = _initialIntroVideoScale.Value * Mathf.Clamp(timeDiff / VideoAppearScaleEffectTime, 0f, 1f);
            }
            if (stateHasFlags(AnimationStateFlags.HighlightsVideoPlaying) && _initialHighlightsVideoScale.HasValue)
            {
                float timeDiff = HighlightsVideo.Position - IntroTime + VideoAppearScaleEffectOffset;
                HighlightsVideo.transform.localScale = _initialHighlightsVideoScale.Value * Mathf.Clamp(timeDiff / VideoAppearScaleEffectTime, 0f, 1f);
            }
        }

    }

    private void initVideos()
    {
        initVideo(IntroVideo);
        initVideo(HighlightsVideo);
        initVideo(EventsVideo);
    }

    /// <summary>
    /// Starts a player's init loop only if the player is not ready and allows it; handleState calls
    /// this every frame until the player is ready.
    /// </summary>
    private void initVideo(VideoPlaybackBehaviour video)
    {
        if (!video.IsReady && video.RunInitLoop)
        {
            video.InitialiseLoop();
        }
    }

    /// <summary>
    /// Rebuilds the flags from scratch; each playing flag also requires its player to be ready
    /// before its status is read.
    /// </summary>
    private void updateState()
    {
        _animationState = AnimationStateFlags.Blank;

        if (IntroVideo.IsReady)
            _animationState |= AnimationStateFlags.IntroVideoInited;

        if (HighlightsVideo.IsReady)
            _animationState |= AnimationStateFlags.HighlightsVideoInited;

        if (EventsVideo.IsReady)
            _animationState |= AnimationStateFlags.EventsVideoInited;

        if (IntroVideo.IsReady &&
            IntroVideo.VideoPlayer.GetStatus() == VideoPlayerHelper.MediaState.PLAYING)
            _animationState |= AnimationStateFlags.IntroVideoPlaying;

        if (HighlightsVideo.IsReady &&
            HighlightsVideo.VideoPlayer.GetStatus() == VideoPlayerHelper.MediaState.PLAYING)
            _animationState |= AnimationStateFlags.HighlightsVideoPlaying;

        if (EventsVideo.IsReady &&
            EventsVideo.VideoPlayer.GetStatus() == VideoPlayerHelper.MediaState.PLAYING)
            _animationState |= AnimationStateFlags.EventsVideoPlaying;

        if (_highlightsFinished)
            _animationState |= AnimationStateFlags.HighlightsVideoFinished;

        if (_introFinished)
            _animationState |= AnimationStateFlags.IntroVideoFinished;

        if (_introVideoEffectShown)
            _animationState |= AnimationStateFlags.IntroVideoEffectShown;

        if (_highlightsVideoEffectShown)
            _animationState |= AnimationStateFlags.HighlightsVideoEffectShown;

        if (_tracking)
            _animationState |= AnimationStateFlags.Tracking;

        if (_interactiveModeEnabled)
            _animationState |= AnimationStateFlags.InteractiveModeEnabled;

        if (_introAudioClipPlayed)
            _animationState |= AnimationStateFlags.IntroAudioClipPlayed;

        if (_triggeredFinishMainSequence)
            _animationState |= AnimationStateFlags.TriggeredFinishMainSequence;

        if (_drawbridgeAnimationFinished)
            _animationState |= AnimationStateFlags.DrawbridgeAnimationFinished;

        if (_eventSeeked)
            _animationState |= AnimationStateFlags.EventSeeked;
    }

    /// <summary>
    /// True if any of the given bits is set. Every call passes a single flag, so here it means that
    /// flag is set.
    /// </summary>
    private bool stateHasFlags(AnimationStateFlags flags)
    {
        return (_animationState & flags) > 0;
    }
    #endregion State Handling

    #region Logic Functions    
    /// <summary>
    /// Finished intro and highlights are left alone, while the events video is always reset; final
    /// is passed through as Reset's second argument.
    /// </summary>
    private void resetVideos(bool final=false)
    {
        if (!stateHasFlags(AnimationStateFlags.IntroVideoFinished))
        {
            IntroVideo.Reset(false, final);
        }
        if (!stateHasFlags(AnimationStateFlags.HighlightsVideoFinished))
        {
            HighlightsVideo.Reset(false, final);
        }
        EventsVideo.Reset(false, final);
    }

    private void triggerEvent(VideoEvents videoEvent)
    {
        // Array.Find returns the first matching pair or null; an event with no pair only logs a
        // warning and keeps the current range.
        VideoEventPair matchingPair = Array.Find<VideoEventPair>(VideoEventPairs,
            p => p.VideoEvent == videoEvent);
        if (matchingPair != null)
        {
            playEventTime(matchingPair);
        }
        else
        {
            Debug.LogWarning("Could not find event pair for: " + videoEvent.ToString());
        }
    }

    /// <summary>
    /// A start value of 1250 whose successor is 1800 would give the range 12.5 to 18. Clearing
    /// _eventSeeked makes handleState seek to the new start after the cooldown.
    /// </summary>
    private void playEventTime(VideoEventPair matchingPair)
    {
        // The null check and Unity's object bool conversion together skip a missing or destroyed
        // clip.
        if (matchingPair.TriggeredAudio != null && matchingPair.TriggeredAudio)
        {
            audio.PlayOneShot(matchingPair.TriggeredAudio);
        }
        VideoEventTimes startTime = matchingPair.GetEventNextTime();
        VideoEventTimes endTime = _nextEventTimeMap[startTime];
        _minEventVideoTime = (int)startTime / _fixedPointOffset;
        _maxEventVideoTime = (int)endTime / _fixedPointOffset;
        _eventSeeked = false;
    }

    [Flags]
    public enum VideoEventSequenceMode
    {
        Random = 0,
        Sequential = 1
    }

    /// <summary>
    /// Inspector-editable entry tying one VideoEvents value to its possible start times and an
    /// optional sound.
    /// </summary>
    [Serializable]
    public class VideoEventPair
    {
        /// <summary>
        /// Next index into VideoEventTimes for sequential mode, kept separately by each pair
        /// instance.
        /// </summary>
        private int _currentIndex = 0;

        public VideoEvents VideoEvent;
        public VideoEventTimes[] VideoEventTimes;
        public VideoEventSequenceMode SequenceMode;
        public AudioClip TriggeredAudio;

        /// <summary>
        /// Sequential mode cycles through the array in order, so three times give indices 0, 1, 2,
        /// 0. Random mode picks any index, because Random.Range with ints excludes the upper bound.
        /// The array must not be empty.
        /// </summary>
        public VideoEventTimes GetEventNextTime()
        {
            int timeIndex = -1;
            if (SequenceMode == VideoEventSequenceMode.Sequential)
            {
                timeIndex = _currentIndex;
                _currentIndex = (_currentIndex + 1) % VideoEventTimes.Length;
            }
            else
            {
                timeIndex = UnityEngine.Random.Range(0, VideoEventTimes.Length);
            }

            return VideoEventTimes[timeIndex];
        }
    }

    #endregion Logic Functions

    #region Event Handlers
    /// <summary>
    /// Turning interactive mode on also raises an Instruct video event, which this controller
    /// listens for, so the instruct range gets picked.
    /// </summary>
    private void HandleStartInteractiveModeEvent(StartInteractiveModeEvent e)
    {
        Debug.Log("AnimationController: HandleStartInteractiveModeEvent");
        _interactiveModeEnabled = true;
        audio.PlayOneShot(AudioOnBeginInteractiveMode);
        Events.instance.Raise(new InteractiveVideoEvent(VideoEvents.Instruct));
    }

    /// <summary>
    /// Only records the pending value and its time; Update applies it after the debounce.
    /// </summary>
    private void handleTrackingStateChangedEvent(TrackingStateChangedEvent e)
    {
        _pendingTrackingState = e.IsTracking;
        _lastStateChangeTime = Time.time;
    }

    void HandleInteractiveVideoEvent(InteractiveVideoEvent e)
    {
        _lastEventTime = Time.time;
        triggerEvent(e.VideoEvent);
    }

    /// <summary>
    /// Unlocks all playback in handleState; persisted so that a restored scene does not wait for
    /// the drawbridge again.
    /// </summary>
    private void HandleDrawbridgeAnimationFinishedEvent(DrawbridgeAnimationFinishedEvent e)
    {
        _drawbridgeAnimationFinished = true;
    }

    private void HandleSupressAnimControllerStateSaveEvent(SupressGameSequenceStateSaveEvent e)
    {
        _supressStateSaveOnDestroy = true;
        _clearStateOnDestroy = e.ClearCurrentState;
    }
    #endregion Event Handlers

    #region State Bits
    /// <summary>
    /// Serializable snapshot of the lasting progress fields; being nested in the controller lets it
    /// read and write the private fields.
    /// </summary>
    [Serializable]
    public class AnimControllerStateBucket
    {
        public bool HighlightsFinished;
        public bool IntroFinished;
        public bool IntroVideoEffectShown;
        public bool HighlightsVideoEffectShown;
        public bool IntroAudioClipPlayed;
        public bool InteractiveModeEnabled;
        public bool TriggeredFinishMainSequence;
        public bool DrawbridgeAnimationFinished;

        public float IntroVideoLastPosition;
        public float HighlightsVideoLastPosition;
        public Vector3? InitialIntroVideoScale;
        public Vector3? InitialHighlightsVideoScale;

        /// <summary>
        /// Interactive mode is saved as on whenever the main sequence finish was triggered, so a
        /// restore after finishing enables the events video.
        /// </summary>
        public static AnimControllerStateBucket FromAnimController(AnimationControllerMk2 animController)
        {
            AnimControllerStateBucket stateBucket = new AnimControllerStateBucket
            {
                HighlightsFinished = animController._highlightsFinished,
                IntroFinished = animController._introFinished,
                IntroVideoEffectShown = animController._introVideoEffectShown,
                HighlightsVideoEffectShown = animController._highlightsVideoEffectShown,
                IntroAudioClipPlayed = animController._introAudioClipPlayed,
                InteractiveModeEnabled = animController._interactiveModeEnabled || animController._triggeredFinishMainSequence,
                TriggeredFinishMainSequence = animController._triggeredFinishMainSequence,
                DrawbridgeAnimationFinished = animController._drawbridgeAnimationFinished,

                IntroVideoLastPosition = animController._introVideoLastPosition,
                HighlightsVideoLastPosition = animController._highlightsVideoLastPosition,
                InitialIntroVideoScale = animController._initialIntroVideoScale,
                InitialHighlightsVideoScale = animController._initialHighlightsVideoScale
            };
            return stateBucket;
        }

        /// <summary>
        /// Overwrites only these fields; tracking, event ranges and seek state keep the values they
        /// already have.
        /// </summary>
        public void ToAnimController(AnimationControllerMk2 animController)
        {
            animController._highlightsFinished = HighlightsFinished;
            animController._introFinished = IntroFinished;
            animController._introVideoEffectShown = IntroVideoEffectShown;
            animController._highlightsVideoEffectShown = HighlightsVideoEffectShown;
            animController._introAudioClipPlayed = IntroAudioClipPlayed;
            animController._interactiveModeEnabled = InteractiveModeEnabled;
            animController._triggeredFinishMainSequence = TriggeredFinishMainSequence;
            animController._drawbridgeAnimationFinished = DrawbridgeAnimationFinished;

            animController._introVideoLastPosition = IntroVideoLastPosition;
            animController._highlightsVideoLastPosition = HighlightsVideoLastPosition;
            animController._initialIntroVideoScale = InitialIntroVideoScale;
            animController._initialHighlightsVideoScale = InitialHighlightsVideoScale;
        }
    }

    /// <summary>
    /// Any failure while serializing deletes the saved key, so the next Start begins fresh instead
    /// of restoring older state.
    /// </summary>
    private void SaveGlobalState()
    {
        try
        {
            AnimControllerStateBucket state = AnimControllerStateBucket.FromAnimController(this);
            XmlSerializer serializer = new XmlSerializer(typeof(AnimControllerStateBucket));
            StringWriter writer = new StringWriter();
            serializer.Serialize(writer, state);
            Debug.Log("Saving animation controller state...");
            PlayerPrefs.SetString(PlayerPrefKeys.ANIM_CONTROLLER_STATE, writer.ToString());
        }
        catch (Exception e)
        {
            Debug.LogError("Exception occurred when trying to save animation controller state. See below:");
            Debug.LogException(e);
            Debug.LogError("State will not be restored.");
            PlayerPrefs.DeleteKey(PlayerPrefKeys.ANIM_CONTROLLER_STATE);
        }
    }

    /// <summary>
    /// PlayerPrefs.GetString returns an empty string when the key is missing, and the length check
    /// skips that case. A null XmlResolver stops the reader from resolving external references. A
    /// parse failure deletes the key and leaves the fields as Start set them.
    /// </summary>
    private void RestoreGlobalState()
    {
        try
        {
            string serializedState = PlayerPrefs.GetString(PlayerPrefKeys.ANIM_CONTROLLER_STATE);
            if (serializedState != null && serializedState.Trim().Length > 0)
            {
                XmlSerializer serializer = new XmlSerializer(typeof(AnimControllerStateBucket));
                StringReader reader = new StringReader(serializedState);
                XmlReader xmlReader = XmlReader.Create(reader, new XmlReaderSettings { XmlResolver = null });
                AnimControllerStateBucket state = (AnimControllerStateBucket)serializer.Deserialize(xmlReader);
                Debug.Log("Restoring animation controller state...");
                state.ToAnimController(this);
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Exception occurred when trying to restore saved animation controller state. See below:");
            Debug.LogException(e);
            Debug.LogError("State will be reset.");
            PlayerPrefs.DeleteKey(PlayerPrefKeys.ANIM_CONTROLLER_STATE);
        }
    }
    #endregion State Bits
    #endregion Methods
}
