// The two levels, built in code as the engine would load them from the game's scenes. Placeholder
// art only: clips, textures and materials are blank objects with a name and a length or size.
using Qualcomm.Vuforia;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Levels
{
    /// <summary>
    /// The parent is set before the position, and in Unity position is in world space, so every
    /// position passed here is a world position, even for children.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, Vector3 position = default)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.parent = parent;
        go.transform.position = position;
        return go;
    }

    static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

    /// <summary>
    /// Clips are one second long unless a length is given.
    /// </summary>
    static AudioClip Clip(string name, float length = 1) { return new AudioClip(name, length); }

    /// <summary>
    /// The blank texture takes the inset's width and height, cut to whole pixels, so a 128 by 128
    /// inset gives a 128 by 128 texture.
    /// </summary>
    static GUITexture Picture(GameObject go, string texture, Rect inset)
    {
        GUITexture picture = Add<GUITexture>(go);
        picture.texture = new Texture2D((int)inset.width, (int)inset.height) { name = texture };
        picture.pixelInset = inset;
        return picture;
    }

    /// <summary>Level 0: the loader, the splash and the football coach mark.</summary>
    public static void Loader()
    {
        Add<MainSceneLoader>(Make("Loader"));
        GameObject splash = Make("Splash");
        // The splash keeps a plain GUITexture beside the extender. The extender is given two sizes
        // of splash: 1024 by 768 as nonRetinaTexture and 2048 by 1536 as retinaTexture.
        Add<GUITexture>(splash);
        SplashExtender extender = Add<SplashExtender>(splash);
        extender.nonRetinaTexture = new Texture2D(1024, 768) { name = "splash" };
        extender.retinaTexture = new Texture2D(2048, 1536) { name = "splash@2x" };
        GameObject spinner = Make("FootballCoachMark");
        // The layouts assume a 1136 by 640 screen, as the full-screen covers show: x 504 plus half
        // of 128 is 568, the middle of 1136.
        Picture(spinner, "football", new Rect(504, 40, 128, 128));
        Add<FootballSpinner>(spinner);
    }

    /// <summary>Level 1: the web menu, the AR camera, the HUD and the game prefab.</summary>
    public static void Game()
    {
        GameObject web = Make("WebView");
        // UniWebView and the WebView script share one object, and WebView is given the page
        // address and the tap sound.
        Add<UniWebView>(web);
        WebView webView = Add<WebView>(web);
        webView.Url = "/index.html";
        webView.WebViewTapSound = Clip("tap", 0.2f);
        // A full-screen cover that HideAfterWebviewLoad owns, on its own object.
        Add<HideAfterWebviewLoad>(Picture(Make("LoadingCover"), "loading", new Rect(0, 0, 1136, 640)).gameObject);
        // Centred the same way as the coach mark: 468 plus half of 200 is 568. The logo gets both
        // a 3 second HideAfterTime and EnableWhenBackgrounding.
        GameObject logo = Picture(Make("Logo"), "logo", new Rect(468, 420, 200, 100)).gameObject;
        Add<HideAfterTime>(logo).Timeout = 3f;
        Add<EnableWhenBackgrounding>(logo);
        Add<Initialization>(Make("Initialization"));

        // The camera sits 60 units out on z and looks back along -z, with -y as up.
        GameObject arCamera = Make("ARCamera", null, new Vector3(0, -5, 60));
        arCamera.transform.rotation = Quaternion.LookRotation(new Vector3(0, 0, -1), new Vector3(0, -1, 0));
        // The MainCamera tag is what lets Camera.main, which Host.Screen uses for screen
        // positions, find this camera.
        arCamera.tag = "MainCamera";
        Camera camera = Add<Camera>(arCamera);
        Add<QCARBehaviour>(arCamera);
        Add<ReloadSceneOnBackground>(arCamera);
        Add<ChangeGravityToCameraDown>(arCamera);

        GameObject backdrop = Picture(Make("MenuBackdrop"), "menu-backdrop", new Rect(0, 0, 1136, 640)).gameObject;
        // EnableDisableAR lives on its own object and is handed the menu backdrop, while the AR
        // cover gets DisableWhenAREnabled.
        Add<EnableDisableAR>(Make("AR")).ObjectEnabledWhenARDisabled = backdrop;
        GameObject cover = Picture(Make("ARCover"), "ar-cover", new Rect(0, 0, 1136, 640)).gameObject;
        Add<DisableWhenAREnabled>(cover);

        Hud();
        // Host.Touch and TapGestureBridge read EventSystem.current, so this object must exist for
        // taps to carry the over-UI flag.
        Add<EventSystem>(Make("EventSystem"));
        // The bridge subscribes to FingerGestures when enabled, which is how the host's tap and
        // click commands reach the game's events.
        Add<TapGestureBridge>(Make("Gestures"));
        GameObject indicator = Make("GravityIndicator");
        Add<GUIText>(indicator);
        Add<GravityIndicator>(indicator);
        // The game hierarchy is built here with the AR camera and passed to Engine.Prefab. What
        // that call returns is what the spawner holds.
        Add<GamePrefabSpawner>(Make("GamePrefabSpawner")).GamePrefab = Engine.Prefab(GamePrefab(camera));
    }

    static void Hud()
    {
        GameObject hud = Make("HUD");
        HudController controller = Add<HudController>(hud);
        Add<AudioSource>(hud).clip = Clip("click", 0.1f);
        // Each button is a HUD child with an Image and a UIButton, and Unity's RequireComponent on
        // UIButton adds the Button that Host.Click and UIButton need. It starts inactive, so
        // UIButton's Awake waits until the button is first shown.
        UIButton Button(string name)
        {
            GameObject go = Make(name, hud.transform);
            Add<Image>(go);
            go.SetActive(false);
            return Add<UIButton>(go);
        }
        controller.ExitButton = Button("Exit");
        controller.HelpButton = Button("Help");
        controller.TorchButtonOn = Button("TorchOn");
        controller.TorchButtonOff = Button("TorchOff");
        controller.ARTarget = Button("ARTarget");
        controller.JoinButton = Button("Join");
        controller.MaybeLaterButton = Button("MaybeLater");
        GameObject popup = Make("Popup", hud.transform);
        popup.SetActive(false);
        // The popup's own Image comes first, followed by the Images already on the Join and Maybe
        // Later buttons.
        controller.PopupImages = new[] { Add<Image>(popup), controller.JoinButton.GetComponent<Image>(), controller.MaybeLaterButton.GetComponent<Image>() };
    }

    /// <summary>
    /// A MeshRenderer is what makes Host.Screen list the object as a renderer.
    /// </summary>
    static GameObject Shown(string name, Transform parent, Vector3 position)
    {
        GameObject go = Make(name, parent, position);
        Add<MeshRenderer>(go);
        return go;
    }

    /// <summary>
    /// A BoxCollider is always added and cast to T. Every caller here asks for Collider, which the
    /// cast satisfies.
    /// </summary>
    static T Box<T>(GameObject go, Vector3 size, bool trigger) where T : Collider
    {
        BoxCollider box = Add<BoxCollider>(go);
        box.size = size;
        box.isTrigger = trigger;
        return box as T;
    }

    static GameObject GamePrefab(Camera arCamera)
    {
        GameObject game = Make("Game");
        GameObject poster = Make("Poster", game.transform);
        // The poster is the one trackable, and Host.Track sets its status while it sits on an
        // active object.
        Add<TrackableBehaviour>(poster).TrackableName = "poster";
        Add<WireframeTrackableEventHandler>(poster);
        GameObject frame = Shown("PosterFrame", poster.transform, Vector3.zero);
        Add<WireframeBehaviour>(frame);
        GameObject marker = Shown("Marker", poster.transform, Vector3.zero);
        Add<MeshFilter>(marker);
        Add<TurnOffBehaviour>(marker);
        GameObject word = Shown("Word", poster.transform, Vector3.zero);
        Add<TurnOffWordBehaviour>(word);
        Shown("Text", word.transform, Vector3.zero);

        // The drawbridge's Animator is given a 4 second state, the length of its sound clip, and
        // starts disabled. Its audio starts 0.5 s in.
        GameObject bridge = Shown("Drawbridge", poster.transform, new Vector3(0, -10, 0));
        Add<Animator>(bridge).StateLength = 4f;
        bridge.GetComponent<Animator>().enabled = false;
        StartDrawbrigeAnimWhenTracking drawbridge = Add<StartDrawbrigeAnimWhenTracking>(bridge);
        drawbridge.DrawbridgeAudioClip = Clip("drawbridge", 4f);
        drawbridge.AudioOnStart = Clip("fanfare", 2f);
        drawbridge.DrawbridgeAudioDelay = 0.5f;

        Videos(poster.transform, arCamera);
        Ball(poster.transform, arCamera);

        GameObject clouds = Make("Clouds", poster.transform);
        Add<CloudController>(clouds).GetComponent<AudioSource>().clip = Clip("whoosh");
        // The clouds sit at x -25 and 25 on layer 8, which Host names Clouds, each with a 10 by 5
        // by 2 trigger box. The sign test gives the right cloud a velocity of -2 and the left one
        // 2, so both drift toward the middle.
        foreach (var (name, x) in new[] { ("CloudLeft", -25f), ("CloudRight", 25f) })
        {
            GameObject cloud = Shown(name, clouds.transform, new Vector3(x, -20, 25));
            cloud.layer = 8;
            Box<Collider>(cloud, new Vector3(10, 5, 2), true);
            Add<TapCloudToMove>(cloud).Velocity = new Vector3(x > 0 ? -2 : 2, 0, 0);
        }
        return game;
    }

    static void Videos(Transform poster, Camera arCamera)
    {
        GameObject controllerObject = Make("AnimationController", poster);
        AnimationControllerMk2 controller = Add<AnimationControllerMk2>(controllerObject);
        VideoPlaybackBehaviour Video(string name, Vector3 position)
        {
            VideoPlaybackBehaviour video = Add<VideoPlaybackBehaviour>(Shown(name, controllerObject.transform, position));
            // The file name is the object's name followed by .mp4, as in IntroVideo.mp4.
            video.m_path = name + ".mp4";
            return video;
        }
        controller.IntroVideo = Video("IntroVideo", new Vector3(0, 0, 5));
        controller.HighlightsVideo = Video("HighlightsVideo", new Vector3(15, 0, 5));
        controller.EventsVideo = Video("EventsVideo", new Vector3(0, -15, 8));
        // The highlights frame sits one unit behind the highlights video on z and starts inactive.
        controller.HighlightsVideoFrame = Shown("HighlightsVideoFrame", controllerObject.transform, new Vector3(15, 0, 4));
        controller.HighlightsVideoFrame.SetActive(false);
        controller.IntroVideoLength = 30f;
        controller.HighlightsVideoLength = 8f;
        controller.ARCamera = arCamera;
        // Sparkles has no parent here. It becomes a prefab with a 1.5 second particle system, its
        // own sound and a ParticleEffect.
        GameObject sparkles = Make("Sparkles");
        Add<ParticleSystem>(sparkles).duration = 1.5f;
        Add<AudioSource>(sparkles).clip = Clip("sparkle");
        Add<ParticleEffect>(sparkles);
        controller.ParticleEffect = Engine.Prefab(sparkles);
        controller.AudioOnBeginInteractiveMode = Clip("whistle");
        controller.CrawfAppearSound = Clip("appear");
        controller.CrawfDisappearSound = Clip("disappear");
        controller.HighlightsAppearSound = Clip("highlights-in");
        controller.HighlightsDisappearSound = Clip("highlights-out");
        controller.BeginSound = Clip("begin");
        controller.EndSound = Clip("end");
        AnimationControllerMk2.VideoEventPair Pair(VideoEvents e, AnimationControllerMk2.VideoEventSequenceMode mode, params VideoEventTimes[] times)
        {
            // Each pair's triggered sound is a clip named after the lower-cased event, as in goal
            // for VideoEvents.Goal or pointleft for PointLeft.
            return new AnimationControllerMk2.VideoEventPair { VideoEvent = e, SequenceMode = mode, VideoEventTimes = times, TriggeredAudio = Clip(e.ToString().ToLowerInvariant()) };
        }
        var sequential = AnimationControllerMk2.VideoEventSequenceMode.Sequential;
        var random = AnimationControllerMk2.VideoEventSequenceMode.Random;
        // Goal, Miss, Instruct and Idle use Sequential mode and the two point events use Random.
        // The clip soclose appears in both point lists.
        controller.VideoEventPairs = new[]
        {
            Pair(VideoEvents.Goal, sequential, VideoEventTimes.greatgoal01, VideoEventTimes.goal01, VideoEventTimes.goal02),
            Pair(VideoEvents.PointLeft, random, VideoEventTimes.soclose, VideoEventTimes.justmissed),
            Pair(VideoEvents.PointRight, random, VideoEventTimes.justmissed02_new, VideoEventTimes.soclose),
            Pair(VideoEvents.Miss, sequential, VideoEventTimes.justmissed01, VideoEventTimes.giveitanothershot01),
            Pair(VideoEvents.Instruct, sequential, VideoEventTimes.kickthefootball02, VideoEventTimes.flickthefooty01),
            Pair(VideoEvents.Idle, sequential, VideoEventTimes.idle_smoothloop),
        };
        // VideoInitializer gets all three videos, in the order intro, highlights, events.
        Add<VideoInitializer>(controllerObject).Behaviours = new[] { controller.IntroVideo, controller.HighlightsVideo, controller.EventsVideo };

        GameObject music = Make("Music", poster);
        MusicController musicController = Add<MusicController>(music);
        music.GetComponent<AudioSource>().volume = 0.5f;
        musicController.MusicClip = Clip("theme", 60f);
        // The music plays at half volume and is tied to the highlights video through MuteVideo.
        musicController.MuteVideo = controller.HighlightsVideo;
    }

    static void Ball(Transform poster, Camera arCamera)
    {
        // The scoring boxes are all triggers placed around the goal centre (0, -12, 4). The
        // 12-wide goal spans x -6 to 6, and the 6-wide point boxes at x -11 and 11 span -14 to -8
        // and 8 to 14, leaving a 2-unit gap on each side.
        var goal = new Vector3(0, -12, 4);
        Box<Collider>(Make("Goal", poster, goal), new Vector3(12, 3, 8), true);
        Box<Collider>(Make("PointLeft", poster, goal + new Vector3(-11, 0, 0)), new Vector3(6, 3, 8), true);
        Box<Collider>(Make("PointRight", poster, goal + new Vector3(11, 0, 0)), new Vector3(6, 3, 8), true);
        // ResetZone lies 10 units below the goal line. The ground is the one solid box, 2 thick
        // and centred at z -1, so its face is at z 0.
        Box<Collider>(Make("ResetZone", poster, new Vector3(0, -22, 10)), new Vector3(40, 6, 40), true);
        Box<Collider>(Make("Ground", poster, new Vector3(0, 0, -1)), new Vector3(200, 200, 2), false);

        // The football is built without a parent and becomes a prefab for BallController. It gets
        // a 1-unit sphere, a rigidbody, a sound source, a renderer and FlickBall.
        GameObject football = Make("Football");
        Add<SphereCollider>(football).radius = 1f;
        Add<Rigidbody>(football);
        Add<AudioSource>(football);
        Add<MeshRenderer>(football);
        FlickBall flick = Add<FlickBall>(football);
        flick.goalColliderTag = "Goal";
        flick.pointColliderLeftTag = "PointLeft";
        flick.pointColliderRightTag = "PointRight";
        flick.resetColliderTag = "ResetZone";
        flick.possibleMaterials = new[] { new Material("leather"), new Material("stripes") };
        flick.bounceSFX = Clip("bounce", 0.3f);
        flick.destroySFX = Clip("pop", 0.5f);
        flick.destroySFXVolume = 1f;

        BallController controller = Add<BallController>(Make("BallController", poster));
        controller.AudioClips = new[] { Clip("kick1", 0.3f), Clip("kick2", 0.3f) };
        // PlaneCenter is the same goal centre that the trigger boxes use, and the ball starts at
        // (0, 12, 1), 24 units from the goal on y.
        controller.PlaneCenter = goal;
        controller.ARCamera = arCamera;
        controller.BallInitialLocation = new Vector3(0, 12, 1);
        controller.FootballPrefab = Engine.Prefab(football);
    }
}
