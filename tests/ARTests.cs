/*
 * Drives the game's AR flow through the host and checks the results. Each test starts the game and
 * feeds Run a script of steps: waiting seconds, stepping frames, finding or losing the poster,
 * pausing, or sending a page call. It then checks the log text Run returns and the objects left in
 * the scene. Listeners added to Events.instance set local flags, so a test can tell whether an
 * event came inside a given span of time. Tests that call Start run 0.3 s and 16 frames before
 * they send any AR request.
 */
using System.Linq;
using Qualcomm.Vuforia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ARTests : HostTest
{
    /// <summary>
    /// Every TrackableBehaviour in the scene is counted, so the tests expect 1 after a spawn and 0
    /// after a destroy.
    /// </summary>
    static int Spawned { get { return Object.FindObjectsOfType<TrackableBehaviour>().Length; } }

    [Fact]
    public void ThePageTurnsAROnAndOff()
    {
        Start();
        Run("wait 0.3", "frames 16");
        Assert.True(GameObject.Find("MenuBackdrop"));
        Assert.False(GameObject.Find("ARCamera").GetComponent<QCARBehaviour>().enabled);

        string log = Run(EnableAR, "frames 3");
        Assert.Contains("[camera] init CAMERA_BACK", log);
        Assert.Contains("[tracker] image tracker started", log);
        Assert.Contains("Torch available: True", log);
        Assert.True(GameObject.Find("ARCamera").GetComponent<QCARBehaviour>().enabled);
        Assert.False(GameObject.Find("MenuBackdrop"));
        Assert.True(GameObject.Find("Exit"));
        Assert.Equal(1, Spawned);

        // The flag and the two waits bracket the first tracking request: it must not come by 1.8 s
        // after AR comes on, and must come by 2.0 s.
        bool trackingAsked = false;
        Events.instance.AddListener<ShouldStartTrackingEvent>(e => trackingAsked = true);
        Run("wait 1.8");
        Assert.False(trackingAsked);
        Run("wait 0.2");
        Assert.True(trackingAsked);
        Assert.False(GameObject.Find("WebView"));
        Assert.False(GameObject.Find("ARCover"));

        // Raising the event directly, rather than through a page call, must within one frame stop
        // the tracker, remove the target and bring the menu back.
        Events.instance.Raise(new EnableAREvent(false));
        Run("frames 1");
        Assert.False(TrackerManager.Instance.GetTracker<ImageTracker>().IsActive);
        Assert.Equal(0, Spawned);
        Assert.True(GameObject.Find("MenuBackdrop"));
        Assert.False(GameObject.Find("Exit"));
    }

    [Fact]
    public void AnAROffRequestStartsNoCameraAndALaterOnRequestDoes()
    {
        Start();
        // An off request sent before any enable must leave the camera alone, and a later enable
        // must still start it.
        string log = Run("wait 0.3", "frames 16", "page uniwebview://call?params=EnableAR|false", "frames 3");
        Assert.DoesNotContain("[camera]", log);
        Assert.Contains("[camera] init CAMERA_BACK", Run(EnableAR, "frames 3"));
    }

    [Fact]
    public void AReloadedSceneLeavesNoARCameraListening()
    {
        Start();
        Run("wait 0.3", "frames 16");
        // After a scene reload, one enable must log exactly one camera init; a listener left over
        // from the first scene would add a second line.
        Application.LoadLevel(1);
        string log = Run("frames 16", EnableAR, "frames 3");
        Assert.Single(log.Split('\n'), line => line == "[camera] init CAMERA_BACK");
    }

    [Fact]
    public void RepeatedEnablesSpawnOnceAndADisableWithNothingSpawnedIsIgnored()
    {
        StartAR();
        // A second enable while a target exists logs an ignore line and keeps the count at 1. The
        // second disable below finds nothing to remove and logs its own ignore line.
        Assert.Contains("Ignoring spawn request", Run(EnableAR, "frames 1"));
        Assert.Equal(1, Spawned);
        Run("page uniwebview://call?params=EnableAR|false", "frames 1");
        Assert.Contains("Ignoring destroy request", Run("page uniwebview://call?params=EnableAR|false", "frames 1"));
        Assert.Equal(0, Spawned);
    }

    [Fact]
    public void ThePosterFoundAndLostShowsAndHidesTheTarget()
    {
        StartAR();
        bool? tracking = null;
        Events.instance.AddListener<TrackingStateChangedEvent>(e => tracking = e.IsTracking);
        // Before the poster is first found, the marker has no mesh renderer and the word has no
        // Text child.
        Assert.Null(GameObject.Find("Marker").GetComponent<MeshRenderer>());
        Assert.Null(GameObject.Find("Word").transform.FindChild("Text"));

        Run("track on");
        Assert.True(tracking);
        Assert.True(GameObject.Find("PosterFrame").GetComponent<Renderer>().enabled);
        Assert.True(GameObject.Find("PosterFrame").GetComponent<WireframeBehaviour>().enabled);
        Assert.True(GameObject.Find("Goal").GetComponent<Collider>().enabled);
        Assert.False(GameObject.Find("ARTarget").GetComponent<Image>().enabled);

        // The screen step lists what is drawn; once the poster is lost, the frame's renderer is
        // missing from that list and the target hint image shows again.
        Assert.DoesNotContain("renderer PosterFrame", Run("track off", "screen"));
        Assert.False(tracking);
        Assert.True(GameObject.Find("ARTarget").GetComponent<Image>().enabled);
    }

    [Fact]
    public void TheDrawbridgeOpensWhileTrackedAndSavesItsPosition()
    {
        StartAR();
        bool finished = false;
        Events.instance.AddListener<DrawbridgeAnimationFinishedEvent>(e => finished = true);
        // One tracked second gives a saved playback time of 0.25. The five untracked seconds that
        // follow do not finish the bridge, so it only advances while tracked.
        string log = Run("track on", "wait 1", "track off");
        Assert.Contains("[audio] Drawbridge: plays once fanfare", log);
        Assert.Contains("[audio] Drawbridge: plays drawbridge in 0.50 s", log);
        Assert.Contains("_playbackTime set at: 0.25", log);
        Assert.Contains("[audio] Drawbridge: stops drawbridge", log);
        Run("wait 5");
        Assert.False(finished);

        // Tracking again resumes from 0.25, with the sound at 0.50 s. The finish event comes
        // between 1.9 and 2.1 s later.
        log = Run("track on");
        Assert.Contains("OpenDrawBridge from 0.25", log);
        Assert.Contains("[audio] Drawbridge: at 0.50 s of drawbridge", log);
        Run("wait 1.9");
        Assert.False(finished);
        Run("wait 0.2");
        Assert.True(finished);

        Events.instance.Raise(new EnableAREvent(false));
        Run("frames 1");
        Assert.True(PlayerPrefs.GetFloat("DRAWBRIDGE_ANIM_POS") > 0.75f);
    }

    [Fact]
    public void ASavedDrawbridgePositionIsRestoredWithoutTheStartSound()
    {
        Start();
        // The position is saved before AR starts, so the first tracking opens from 0.50 and plays
        // no fanfare.
        PlayerPrefs.SetFloat("DRAWBRIDGE_ANIM_POS", 0.5f);
        Run("wait 0.3", "frames 16", EnableAR, "frames 3");
        string log = Run("track on");
        Assert.Contains("OpenDrawBridge from 0.50", log);
        Assert.DoesNotContain("fanfare", log);
    }

    [Fact]
    public void ADeviceWithoutATorchLosesTheTorchButtons()
    {
        // With no torch, the start log reports it, and one more frame removes both torch buttons
        // while Exit stays.
        Assert.Contains("Torch available: False", StartAR(torch: false));
        Run("frames 1");
        Assert.False(GameObject.Find("TorchOn"));
        Assert.False(GameObject.Find("TorchOff"));
        Assert.True(GameObject.Find("Exit"));
    }

    [Fact]
    public void PausingStopsTheCameraOnIOSAndTheVideosAndTheGameShowsAgainOnResume()
    {
        StartAR();
        Run("track on", "wait 5");
        string log = Run("pause on");
        Assert.Contains("[camera] stop", log);
        Assert.Contains("[camera] deinit", log);
        Assert.Contains("[video] IntroVideo.mp4: stops", log);
        Assert.True(GameObject.Find("Logo"));
        // Resuming touches no camera and restarts the video from 3.9 s. After 1.1 s the video is
        // drawn with neither the cover nor the logo over it.
        log = Run("pause off", "wait 1.1", "screen");
        Assert.DoesNotContain("[camera]", log);
        Assert.Contains("[video] IntroVideo.mp4: plays from 3.9", log);
        Assert.DoesNotContain("gui texture ARCover", log);
        Assert.DoesNotContain("gui texture Logo", log);
        Assert.Contains("renderer IntroVideo", log);
    }
}
