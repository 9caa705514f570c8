/*
 * Drives the whole game through the host's text commands and checks what the player sees and
 * hears: the popups after the sequence, the start of interactive mode, ball kicks and goals, the
 * HUD buttons, the torch, the clouds and the gravity tool. Each test starts the host (usually with
 * AR on) and runs commands. It then asserts on the printed log and on live scene queries.
 * PopupsShown and Balls query the scene again on every read. _events records only what arrives
 * after StartInteractive subscribes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameTests : HostTest
{
    /// <summary>
    /// Filled by the listener that StartInteractive adds, so it holds only the
    /// InteractiveVideoEvent values raised after interactive mode has begun. xUnit builds a new
    /// instance for each test, so the list starts empty in every test.
    /// </summary>
    readonly List<VideoEvents> _events = new List<VideoEvents>();

    /// <summary>
    /// Reads the enabled flag of the Popup image, so a Popup object must exist in the scene
    /// whenever this is read.
    /// </summary>
    static bool PopupsShown { get { return GameObject.Find("Popup").GetComponent<Image>().enabled; } }
    static FlickBall[] Balls { get { return Object.FindObjectsOfType<FlickBall>(); } }

    /// <summary>Plays the sequence to its end and starts interactive mode with a tap.</summary>
    void StartInteractive()
    {
        StartAR();
        // The other timings show the sequence ending by 32 s and the popups showing 1.2 s later,
        // so 35 s plus 2.1 s is past both before the tap lands.
        Run("track on", "wait 35", "wait 2.1", "tap 100 100");
        // The listener is added after the tap, so the events raised while interactive mode starts
        // up never reach _events.
        Events.instance.AddListener<InteractiveVideoEvent>(e => _events.Add(e.VideoEvent));
    }

    [Fact]
    public void PopupsFollowTheSequenceAndATapOffTheUIStartsInteractiveMode()
    {
        StartAR();
        bool ended = false;
        Events.instance.AddListener<AnimControllerFinishedSequenceEvent>(e => ended = true);
        Run("track on", "wait 32");
        Assert.True(ended);
        Assert.False(PopupsShown);
        Run("wait 1.2");
        Assert.True(PopupsShown);
        // No ball exists until a tap starts interactive mode.
        Assert.Empty(Balls);

        // A tap at (100, 100) is off the UI, so it starts interactive mode: the whistle plays,
        // EventsVideo seeks, and exactly one ball appears.
        string log = Run("tap 100 100", "wait 3");
        Assert.False(PopupsShown);
        Assert.Contains("[audio] AnimationController: plays once whistle", log);
        Assert.Contains("[video] EventsVideo.mp4: seeks to 12.64 s", log);
        Assert.Single(Balls);
    }

    [Fact]
    public void ATapOverUIIsIgnoredAndMaybeLaterStartsInteractiveModeOnce()
    {
        StartAR();
        int starts = 0;
        Events.instance.AddListener<StartInteractiveModeEvent>(e => starts++);
        Events.instance.Raise(new AnimControllerFinishedSequenceEvent());
        // Clicking TorchOff is a tap over the UI, so the popups must stay up and no start is
        // counted.
        Run("wait 2.1", "click TorchOff");
        Assert.True(PopupsShown);
        Run("click MaybeLater");
        Assert.False(PopupsShown);
        Assert.Equal(1, starts);
    }

    [Fact]
    public void ASwipeKicksTheBallIntoTheGoalAndANewBallReplacesIt()
    {
        StartInteractive();
        FlickBall first = Balls.Single();
        // A straight swipe is expected to log this speed and the kick sound; the goal follows
        // within a second.
        string log = Run("swipe 568 100 568 400 0.2");
        Assert.Contains("v: 45.97", log);
        Assert.Contains("[audio] BallController: plays once kick", log);
        log = Run("wait 1");
        Assert.Contains("Goal!!!", log);
        Assert.Contains("[audio] AnimationController: plays once goal", log);
        Assert.Equal(new[] { VideoEvents.Goal }, _events);
        // The replacement ball exists while the kicked one is still in the scene.
        Assert.Equal(2, Balls.Length);

        Assert.Contains("[audio] Football(Clone): plays once pop", Run("wait 4"));
        // After about four seconds the old ball pops, shrinking to zero scale. Unity's bool
        // conversion then reports it as destroyed 0.6 s later.
        Assert.Equal(Vector3.zero, first.transform.localScale);
        Run("wait 0.6");
        Assert.False(first);
        Assert.Single(Balls);

        // Three more kicks, each from the same start point: one angled left, one angled right, and
        // one that ends far off to the side. Each one adds its own event after the Goal already
        // recorded.
        Run("swipe 568 100 480 400 0.2", "wait 1", "swipe 568 100 656 400 0.2", "wait 1", "swipe 568 100 20 110 0.2", "wait 3");
        Assert.Equal(new[] { VideoEvents.Goal, VideoEvents.PointLeft, VideoEvents.PointRight, VideoEvents.Miss }, _events);
    }

    [Fact]
    public void ABallScoresOnceAndAHardBounceSounds()
    {
        StartInteractive();
        FlickBall ball = Balls.Single();
        Collider goal = GameObject.Find("Goal").GetComponent<Collider>();
        // SendMessage calls OnTriggerEnter on the ball's components directly: first the goal, then
        // the reset zone. A single Goal event proves the ball scores only once.
        ball.gameObject.SendMessage("OnTriggerEnter", goal);
        ball.gameObject.SendMessage("OnTriggerEnter", GameObject.Find("ResetZone").GetComponent<Collider>());
        Assert.Equal(new[] { VideoEvents.Goal }, _events);

        ball = Balls.Last();
        // A ball left at rest for five frames must not play the bounce sound.
        Assert.DoesNotContain("bounce", Run("frames 5"));
        ball.transform.position = new Vector3(0, 12, 2);
        Run("frames 1");
        ball.rigidbody.velocity = new Vector3(0, 0, -30);
        Assert.Contains("[audio] Football(Clone): plays once bounce", Run("frames 5"));
    }

    [Fact]
    public void AStoredActiveBallControllerSpawnsABallAtOnce()
    {
        Start();
        // The flag is stored before AR is enabled, so the ball spawns without any sequence being
        // played.
        PlayerPrefs.SetInt("BALL_CONTROLLER_ACTIVE", 1);
        Run("wait 0.3", "frames 16", EnableAR);
        Assert.Single(Balls);
    }

    [Fact]
    public void ASwipeOfZeroTimeIsClampedToTheTopSpeed()
    {
        StartInteractive();
        // A swipe with zero duration still kicks, and its speed is logged as 80.
        Assert.Contains("v: 80", Run("swipe 568 100 568 400 0"));
    }

    [Theory]
    [InlineData("click Exit", "mainMenu")]
    [InlineData("click Help", "helpSlide1")]
    [InlineData("click Join", "register")]
    [InlineData("key escape", "mainMenu")]
    public void HudButtonsReturnToTheirMenuPageThroughLevelZero(string command, string page)
    {
        StartAR();
        Run("track on", "wait 4");
        // Raising the finish event directly skips most of the sequence. The 2.1 s wait then lets
        // the HUD come up.
        Events.instance.Raise(new AnimControllerFinishedSequenceEvent());
        string log = Run("wait 2.1", command, "wait 0.3");
        // "[audio] HUD: plays click" is exactly 24 characters long, so clicks must find the whole
        // text. For the escape key, Substring(0, 0) gives an empty string, which Contains always
        // finds.
        Assert.Contains("[audio] HUD: plays click".Substring(0, command == "key escape" ? 0 : 24), log);
        Assert.Contains("[engine] level 0 loaded", log);
        // Only Exit clears both saved keys. Every other command must leave at least one of them in
        // place.
        Assert.Equal(command == "click Exit", !PlayerPrefs.HasKey("ANIM_CONTROLLER_STATE") && !PlayerPrefs.HasKey("DRAWBRIDGE_ANIM_POS"));
        Assert.Contains("/index.html?LorvaviaARWebview=true#" + page, Run("wait 0.3", "frames 1"));
    }

    [Fact]
    public void TheTorchButtonsSwitchTheTorchAndShowOffAfterAPause()
    {
        StartAR();
        Assert.Contains("[camera] torch on", Run("click TorchOff"));
        Assert.Contains("[camera] torch off", Run("frames 1", "click TorchOn"));
        // Pausing after the torch is switched on must reset the buttons to the off state.
        // GameObject.Find returns only active objects.
        Run("frames 1", "click TorchOff", "frames 1", "pause on");
        Assert.True(GameObject.Find("TorchOff"));
        Assert.False(GameObject.Find("TorchOn"));
    }

    [Fact]
    public void ATapOnACloudTogglesItsMovementAndATapBesideItDoesNothing()
    {
        StartAR();
        Run("track on", "frames 1");
        Transform cloud = GameObject.Find("CloudLeft").transform;
        Vector3 start = cloud.position;
        // A tap at y 480 misses the cloud, so there is no sound and no movement.
        Assert.DoesNotContain("whoosh", Run("tap 172 480", "wait 1"));
        Assert.Equal(start, cloud.position);
        Assert.Contains("[audio] Clouds: plays whoosh", Run("tap 172 558", "wait 1"));
        // The tap at y 558 hits the cloud, and it moves 2 units in x, compared to one decimal
        // place.
        Assert.Equal(start.x + 2, cloud.position.x, 1);
        // A second tap stops the movement, so x stays at start + 2 instead of growing.
        Run("tap 172 558", "wait 1");
        Assert.Equal(start.x + 2, cloud.position.x, 1);
    }

    [Fact]
    public void TheGravityToolTurnsTheAccelerometerIntoGravityUntilToggledOffAndBackOn()
    {
        Start();
        Run("wait 0.3", "frames 2", "tilt 0.5 0 -0.8", "frames 1");
        // Before any toggle, this tilt is expected to give gravity (-45, 0, -72).
        Assert.Equal(new Vector3(-45, 0, -72), Physics.gravity);
        Assert.Contains("gui text GravityIndicator: Gravity: (-45.0, 0.0, -72.0)", Run("screen"));
        Run("gui Toggle Gravity Mode", "tilt 0 0 -1", "frames 1");
        Assert.Equal(new Vector3(0, 0, 90), Physics.gravity);
        string screen = Run("screen");
        Assert.Contains("Gravity: (0.0, 0.0, 90.0)", screen);
        Assert.Contains("gui button Toggle Gravity Mode", screen);
        // After the second toggle, the same tilt gives the same gravity as at first, so the mode
        // has returned to how it started.
        Run("gui Toggle Gravity Mode", "tilt 0.5 0 -0.8", "frames 1");
        Assert.Equal(new Vector3(-45, 0, -72), Physics.gravity);
    }
}
