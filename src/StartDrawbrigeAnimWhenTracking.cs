using System;
using CommandLibrary;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Represents a behabiour that is attached to the drawbrige, starts the animation as soon as the our code is picked up by Vuforia (normally after a few frames)
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class StartDrawbrigeAnimWhenTracking : MonoBehaviour
{

    /// <summary>
    /// The trigger in the main animator component that starts the logo intro animation
    /// </summary>
    public string MainAnimationName = "OpenDrawBridge";

    /// <summary>
    /// The name of the animation that's supposed to play after playback was finished
    /// </summary>
    public string FinishedAnimationName = "EndLoop";

    /// <summary>
    /// Clip whose position follows the drawbridge animation when tracking resumes.
    /// </summary>
    public AudioClip DrawbridgeAudioClip;

    public AudioClip AudioOnStart;
    
    /// <summary>
    /// Seconds of animation before this clip should start.
    /// </summary>
    public float DrawbridgeAudioDelay;

    private Animator _animator;
    private bool _finished;
    private float _playbackTime;
    private bool _firstAudioTriggered;
    private bool _supressStateSaveOnDestroy;
    private bool _clearStateOnDestroy;

    private bool _saveCurrentPos = false;
    /// <summary>
    /// Unity message, called as soon as the script is initialized
    /// </summary>
    void Awake()
    {
        Events.instance.AddListener<SupressGameSequenceStateSaveEvent>(HandleSupressAnimControllerStateSaveEvent);

        // restore the playback time
        _playbackTime = PlayerPrefs.GetFloat(PlayerPrefKeys.DRAWBRIDGE_ANIM_POS, 0f);
        // A saved position above zero means the start sound already played in an earlier session,
        // so it is not played again.
        if (_playbackTime > float.Epsilon)
        {
            _firstAudioTriggered = true;
        }
    }


    /// <summary>
    /// Unity message, called when the component is enabled or when the game object was instantiated
    /// </summary>
    void OnEnable()
    {
        _animator = GetComponent<Animator>();

        audio.clip = DrawbridgeAudioClip;

        Events.instance.AddListener<TrackingStateChangedEvent>(HandleTrackingStateChangedEvent);
    }

    /// <summary>
    /// Unity message, called when the component is disabled or when the behaviour is destroyed
    /// </summary>
    void OnDisable()
    {
        Events.instance.RemoveListener<TrackingStateChangedEvent>(HandleTrackingStateChangedEvent);
    }

    /// <summary>
    /// Unity message, called once per frame
    /// </summary>
    void Update()
    {
        // Layer 0 only; normalizedTime is the fraction of the state played so far.
        var time = _animator.GetCurrentAnimatorStateInfo(0).normalizedTime;

        // be generous here, there are 0.0, 0.25, 0.5 and 0.75 steps in the animation, after 75% we can be sure that the animation is within
        // the last 25% and we're safe switching to a new animation.
        if (time > 0.75f)
        {
            Debug.Log("Triggering DrawbridgeAnimationFinishedEvent");

            // Saved so that a later session starts past the threshold again.
            _playbackTime = time;

            _finished = true;
            // Stops further Update calls, so the finished event is raised only once.
            enabled = false;

            _animator.enabled = false;

            Events.instance.Raise(new DrawbridgeAnimationFinishedEvent());
        }
    }

    /// <summary>
    /// Unity message, called when the behaviour is destroyed
    /// </summary>
    void OnDestroy()
    {
        // A suppress event skips the save, and if it also asks to clear state the stored position
        // is deleted.
        if (!_supressStateSaveOnDestroy)
        {
            // write the playback time to the app
            PlayerPrefs.SetFloat(PlayerPrefKeys.DRAWBRIDGE_ANIM_POS, _playbackTime);
        }

        if (_clearStateOnDestroy)
        {
            PlayerPrefs.DeleteKey(PlayerPrefKeys.DRAWBRIDGE_ANIM_POS);
        }

        Events.instance.RemoveListener<SupressGameSequenceStateSaveEvent>(HandleSupressAnimControllerStateSaveEvent);
    }

    /// <summary>
    /// Called as soon as the tracking state changed (target picked up or target lost).
    /// </summary>
    /// <param name="e">Event data</param>
    void HandleTrackingStateChangedEvent(TrackingStateChangedEvent e)
    {
        if (!_finished)
        {
            // The animator runs only while tracked, which pauses the animation when the target is
            // lost.
            _animator.enabled = e.IsTracking;

            if (e.IsTracking)
            {
                // play the animation
                if (!_firstAudioTriggered)
                {
                    audio.PlayOneShot(AudioOnStart);
                    _firstAudioTriggered = true;
                }

			    Debug.Log("Resuming _playbackTime at: " + _playbackTime);
                // Resumes the main state at the saved normalized time, zero on first run.
                _animator.Play(MainAnimationName, 0, _playbackTime);
                
                // correct to playback time because of the wind up of the drawbridge
                var playbackTime = _playbackTime*DrawbridgeAudioClip.length - DrawbridgeAudioDelay;

                // if it is after 0 we can simply adjust the start
                if (playbackTime >= 0)
                {
                    audio.Play();
                    audio.time = playbackTime;
                }
                else
                {                                                
                    // A negative result means the wind-up has not finished, so the audio waits
                    // that many seconds.
                    audio.PlayDelayed(Mathf.Abs(playbackTime));
                }


                // Position is read back on loss only after at least one start, so a loss before
                // any tracking keeps the restored value.
                _saveCurrentPos = true;
            }
            else
            {
                if (_saveCurrentPos)
                {
                    // pause drawbridge animation
                    _playbackTime = _animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
				    Debug.Log("_playbackTime set at: " + _playbackTime);
                }

                // pause audio
                audio.Stop();
            }
        }
    }

    /// <summary>
    /// Called if the code is supposed to erase all ref's to our state that we've stored (normally when app is synchronized and returns to its default state)
    /// </summary>
    /// <param name="e">Event data</param>
    void HandleSupressAnimControllerStateSaveEvent(SupressGameSequenceStateSaveEvent e)
    {
        _supressStateSaveOnDestroy = true;
        _clearStateOnDestroy = e.ClearCurrentState;
    }
}
