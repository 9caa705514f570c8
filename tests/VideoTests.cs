/*
 * Checks the video side of the AR sequence. It follows the drawbridge intro into the highlights
 * and the end of the sequence, the music following tracking and the highlights, the cue windows
 * for interactive events, short and long tracking loss, and saving and restoring state across a
 * level reload. Most tests listen for AnimationController events and compare the video lines in
 * the log with elapsed time. One test calls VideoEventPair alone.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class VideoTests : HostTest
{
    static VideoPlaybackBehaviour Video(string name) { return GameObject.Find(name).GetComponent<VideoPlaybackBehaviour>(); }

    [Fact]
    public void TheSequencePlaysFromTheDrawbridgeToItsEnd()
    {
        StartAR();
        int ends = 0;
        string played = null, finished = null;
        Events.instance.AddListener<AnimControllerFinishedSequenceEvent>(e => ends++);
        Events.instance.AddListener<AnimControllerPlayVideoEvent>(e => played = e.TargetVideo.name);
        Events.instance.AddListener<AnimControllerFinishedVideoEvent>(e => finished = e.TargetVideo.name);

        string log = Run("track on", "wait 2.9");
        // At 2.9 s after tracking starts, the intro has not begun; by 3.1 s it plays from its 2 s
        // offset.
        Assert.DoesNotContain("IntroVideo.mp4: plays", log);
        Assert.Contains("[video] IntroVideo.mp4: plays from 2.00 s", Run("wait 0.2"));
        Run("frames 1");
        // The intro starts at zero scale and reaches full scale a few seconds later.
        Assert.Equal(Vector3.zero, Video("IntroVideo").transform.localScale);

        log = Run("wait 2.5");
        Assert.Contains("Showing IntroVideo effect", log);
        Assert.Contains("[audio] AnimationController: plays once appear", log);
        // The appear effect creates a single ParticleEffect, and that effect is gone a second
        // after the intro reaches full size.
        Assert.Single(Object.FindObjectsOfType<ParticleEffect>());
        Run("wait 0.7");
        Assert.Equal(Vector3.one, Video("IntroVideo").transform.localScale);
        Run("wait 1");
        Assert.Empty(Object.FindObjectsOfType<ParticleEffect>());

        Assert.Contains("[video] HighlightsVideo.mp4: plays from 0.00 s", Run("wait 6"));
        // When the highlights begin, the intro has played past 12 s.
        Assert.True(Video("IntroVideo").Position > 12f);
        Run("wait 4.1");
        Assert.Equal("HighlightsVideo", played);
        Assert.True(GameObject.Find("HighlightsVideoFrame"));

        Run("wait 4");
        Assert.Equal("HighlightsVideo", finished);
        Assert.False(GameObject.Find("HighlightsVideoFrame"));
        // The highlights have finished, but the sequence has not ended yet.
        Assert.Equal(0, ends);
        // The event's name shows in the log within 10 s, yet the listener counts it only after 5 s
        // more.
        Assert.Contains("AnimControllerFinishedSequenceEvent", Run("wait 10"));
        Run("wait 5");
        Assert.Equal(1, ends);
    }

    [Fact]
    public void TheMusicFollowsTrackingAndTheHighlightsVideo()
    {
        StartAR();
        AudioSource music = GameObject.Find("Music").GetComponent<AudioSource>();
        Run("track on", "wait 1");
        Assert.True(music.isPlaying);
        // Tracking starts the music at half volume.
        Assert.Equal(0.5f, music.volume);

        Events.instance.Raise(new AnimControllerPlayVideoEvent(Video("HighlightsVideo")));
        Run("wait 0.6");
        Assert.False(music.isPlaying);
        // Playing the highlights fades the music to zero and stops it within 0.6 s.
        Assert.Equal(0f, music.volume);

        Events.instance.Raise(new AnimControllerFinishedVideoEvent(Video("HighlightsVideo")));
        Run("wait 0.25");
        Assert.True(music.isPlaying);
        // After the highlights end, the music restarts and is still fading up after 0.25 s.
        Assert.InRange(music.volume, 0.1f, 0.4f);
        Run("track off", "wait 0.6");
        Assert.False(music.isPlaying);
    }

    [Fact]
    public void SequentialPairsWrapAround()
    {
        var pair = new AnimationControllerMk2.VideoEventPair
        {
            SequenceMode = AnimationControllerMk2.VideoEventSequenceMode.Sequential,
            VideoEventTimes = new[] { VideoEventTimes.goal01, VideoEventTimes.goal02, VideoEventTimes.soclose }
        };
        // Sequential mode hands out the times in order, and the fourth call wraps back to the
        // first.
        Assert.Equal(new[] { VideoEventTimes.goal01, VideoEventTimes.goal02, VideoEventTimes.soclose, VideoEventTimes.goal01 },
            Enumerable.Range(0, 4).Select(i => pair.GetEventNextTime()));
    }

    [Fact]
    public void AnEventSeeksToItsWindowAndIdlesPastItsEnd()
    {
        StartAR();
        Run("track on", "wait 35");
        Events.instance.Raise(new StartInteractiveModeEvent());
        Assert.Contains("[video] EventsVideo.mp4: plays from 4.00 s", Run("wait 1"));
        Events.instance.Raise(new InteractiveVideoEvent(VideoEvents.Goal));
        // greatgoal01 is 4540 hundredths; the next larger cue point, 4780, ends the window.
        string log = Run("wait 6");
        // IndexOf gives -1 for text it cannot find. Both range checks therefore also prove that
        // each seek line is present, with the window seek before the idle line and the idle seek
        // after it.
        int window = log.IndexOf("[video] EventsVideo.mp4: seeks to 45.40 s"), idle = log.IndexOf("Triggering idle state");
        Assert.InRange(window, 0, idle);
        Assert.InRange(log.IndexOf("[video] EventsVideo.mp4: seeks to 90.48 s"), idle, log.Length);
    }

    [Fact]
    public void ABriefLossIsIgnoredAndALongerOneStopsAndResumesTheVideos()
    {
        StartAR();
        Run("track on", "wait 5");
        // A loss of 0.4 s is ignored, while one of 0.6 s stops the videos.
        Assert.DoesNotContain("Stopping videos", Run("track off", "wait 0.4", "track on", "wait 1"));
        string log = Run("track off", "wait 0.6");
        Assert.Contains("[video] IntroVideo.mp4: stops", log);
        log = Run("track on", "wait 1.2");
        Assert.Contains("IntroVideo.mp4: plays from", log);
        // On resume the intro continues from its position instead of restarting from 2 s.
        Assert.DoesNotContain("plays from 2.00", log);
    }

    [Fact]
    public void SavedStateIsRestoredAcrossAReloadAndUnreadableStateDeleted()
    {
        StartAR();
        Run("track on", "wait 35");
        Application.LoadLevel(1);
        Run("frames 1");
        // The flag saved during the sequence shows that interactive mode was active.
        Assert.Equal(1, PlayerPrefs.GetInt("BALL_CONTROLLER_ACTIVE"));
        // After the reload, the saved state goes straight to EventsVideo and a ball without
        // replaying the intro.
        string log = Run("frames 16", EnableAR, "frames 3", "track on", "wait 3");
        Assert.Contains("Restoring animation controller state...", log);
        Assert.Single(Object.FindObjectsOfType<FlickBall>());
        Assert.Contains("Playing EventsVideo", log);
        Assert.DoesNotContain("IntroVideo.mp4: plays", log);

        // An unreadable saved state must be reported and deleted on the next load.
        PlayerPrefs.SetString("ANIM_CONTROLLER_STATE", "<not a state");
        Application.LoadLevel(1);
        Events.instance.Raise(new SupressGameSequenceStateSaveEvent(false));
        log = Run("frames 17", EnableAR, "frames 3");
        Assert.Contains("State will be reset.", log);
        Assert.False(PlayerPrefs.HasKey("ANIM_CONTROLLER_STATE"));
    }
}
