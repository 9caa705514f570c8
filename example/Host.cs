// The console host: it does the engine's and the device's part and no more. It registers the two
// levels, builds level 0 and runs one command a line (see the README for the list).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Qualcomm.Vuforia;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Host
{
    /// <summary>
    /// Static state that the scripts keep between scenes (event listeners, the web view's start
    /// page, camera and tracker) is reset before anything is built, so each new Host starts like a
    /// freshly launched app. Both levels must be registered before LoadLevel(0) builds the loader.
    /// </summary>
    public Host(string platform = "IPhonePlayer", bool torch = true, string prefsPath = null)
    {
        Engine.Reset();
        Events.ResetEvents();
        PersistantState.WebViewStartPage = null;
        CameraDevice.Reset(torch);
        TrackerManager.Reset();
        // Enum.Parse throws for a name that is not a RuntimePlatform member, so a mistyped
        // platform stops the host here.
        Application.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), platform);
        Application.dataPath = AppContext.BaseDirectory;
        Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        // With no prefsPath, saved preferences go to playerprefs.json next to the program.
        PlayerPrefs.FilePath = prefsPath ?? Path.Combine(AppContext.BaseDirectory, "playerprefs.json");
        // Layer 8 is the layer that Levels puts the two clouds on.
        LayerMask.Names[8] = "Clouds";
        Engine.RegisterLevel(0, Levels.Loader);
        Engine.RegisterLevel(1, Levels.Game);
        Engine.LoadLevel(0);
    }

    /// <summary>
    /// The invariant culture makes 0.5 parse the same on a machine whose locale uses a decimal
    /// comma.
    /// </summary>
    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    public void Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.Frame();
    }

    /// <summary>
    /// Rounds up to whole frames. The 1e-4 keeps a time that is an exact multiple of the frame time
    /// from gaining a frame through float error: a ratio of 3.00001 still gives 3 frames, while 2.5
    /// gives 3. Zero or negative seconds run no frames.
    /// </summary>
    public void Wait(float seconds) { Frames((int)Math.Ceiling(seconds / Engine.FrameTime - 1e-4)); }

    /// <summary>Runs one command; false once the command is quit.</summary>
    public bool Run(string line)
    {
        string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with # are skipped, and the host keeps running.
        if (w.Length == 0 || w[0].StartsWith("#")) return true;
        // rest keeps everything after the command word, inner spaces included, for page messages,
        // object names and GUI labels.
        string rest = line.Trim().Substring(w[0].Length).Trim();
        switch (w[0])
        {
            // A missing or malformed argument throws from Run itself, not through Deliver.
            case "frames": Frames(int.Parse(w[1])); break;
            case "wait": Wait(Number(w[1])); break;
            case "page": Deliver(() => WebView()?.ReceiveMessage(rest)); break;
            // The key number is parsed before the lambda, so a bad number throws here rather than
            // being logged as a script error by Deliver.
            case "webkey": int key = int.Parse(w[1]); Deliver(() => WebView()?.ReceiveKeyCode(key)); break;
            case "key":
                // Escape is held for exactly one frame and released on the next, so scripts see it
                // go down and come back up.
                Input.SetKey(KeyCode.Escape, true);
                Engine.Frame();
                Input.SetKey(KeyCode.Escape, false);
                Engine.Frame();
                break;
            // Any word other than on reports the targets as lost.
            case "track": Track(w[1] == "on"); break;
            case "tap": Touch(new Vector2(Number(w[1]), Number(w[2])), false); break;
            case "click": Click(rest); break;
            case "swipe": Swipe(new Vector2(Number(w[1]), Number(w[2])), new Vector2(Number(w[3]), Number(w[4])), Number(w[5])); break;
            case "tilt":
                Input.acceleration = new Vector3(Number(w[1]), Number(w[2]), Number(w[3]));
                // The reading stays until the next tilt, because nothing here clears it.
                Input.accelerationEventCount = 1;
                break;
            case "gui":
                GUI.Press(rest);
                Engine.Frame();
                break;
            // No frame is run after the pause message, so use frames or wait to let scripts react.
            case "pause": Engine.SendToAll("OnApplicationPause", w[1] == "on"); break;
            case "screen": Screen(); break;
            case "quit": return false;
            default: Console.WriteLine("[host] unknown command: " + w[0]); break;
        }
        return true;
    }

    /// <summary>Hands a device report to the scripts as the engine does: what a script throws is logged.</summary>
    static void Deliver(Action report)
    {
        // A throwing script handler is logged and not passed on, so one failing report does not
        // stop the command loop.
        try { report(); }
        catch (Exception e) { Debug.LogException(e); }
    }

    static UniWebView WebView()
    {
        // Only the first active web view is used. With none, the callers' ?. skips the report.
        UniWebView view = UnityEngine.Object.FindObjectsOfType<UniWebView>().FirstOrDefault(v => v.gameObject.activeInHierarchy);
        if (!view) Console.WriteLine("[host] there is no web view");
        return view;
    }

    static void Track(bool found)
    {
        // Nothing is reported unless the image tracker is active and some enabled AR camera
        // behaviour sits on an active object. Each active target then gets its status in its own
        // Deliver, so one throwing handler does not keep the rest from being told.
        ImageTracker tracker = TrackerManager.Instance.GetTracker<ImageTracker>();
        bool cameraOn = UnityEngine.Object.FindObjectsOfType<QCARAbstractBehaviour>().Any(b => b.enabled && b.gameObject.activeInHierarchy);
        if (!tracker.IsActive || !cameraOn)
        {
            Console.WriteLine("[host] the AR camera is not tracking");
            return;
        }
        foreach (TrackableBehaviour target in UnityEngine.Object.FindObjectsOfType<TrackableBehaviour>().Where(t => t.gameObject.activeInHierarchy))
            Deliver(() => target.SetStatus(found ? TrackableBehaviour.Status.TRACKED : TrackableBehaviour.Status.NOT_FOUND));
    }

    static void Touch(Vector2 point, bool overUI)
    {
        // PointerOverUI is raised only for the length of the tap, so TapGestureBridge can mark it
        // as a UI event, and is then put back to false. With no EventSystem the tap is still
        // delivered, as a non-UI one.
        EventSystem events = EventSystem.current;
        if (events) events.PointerOverUI = overUI;
        Deliver(() => FingerGestures.Fire(new TapGesture { StartPosition = point, Position = point }));
        if (events) events.PointerOverUI = false;
    }

    static void Click(string name)
    {
        GameObject go = GameObject.Find(name);
        Button button = go ? go.GetComponent<Button>() : null;
        Image image = go ? go.GetComponent<Image>() : null;
        // && binds tighter than ||, so a button without an Image is accepted and one with a
        // disabled Image is not.
        if (!button || !button.enabled || image && !image.enabled)
        {
            Console.WriteLine("[host] no button " + name + " on the screen");
            return;
        }
        // The click runs first, then a tap at the button's position flagged as over UI, so tap
        // listeners can tell it apart from a tap on the scene.
        Deliver(button.onClick.Invoke);
        Touch(go.transform.position, true);
    }

    static void Swipe(Vector2 from, Vector2 to, float seconds)
    {
        // A drag that has already Ended is sent before the swipe, both with the same endpoints.
        // Velocity is distance over time, so (0,0) to (300,400) in 0.5 s gives 500 / 0.5 = 1000
        // pixels a second.
        Deliver(() => FingerGestures.Fire(new DragGesture { StartPosition = from, Position = to, ElapsedTime = seconds, Phase = ContinuousGesturePhase.Ended }));
        Deliver(() => FingerGestures.Fire(new SwipeGesture { StartPosition = from, Position = to, ElapsedTime = seconds, Velocity = (to - from).magnitude / seconds }));
    }

    static void Screen()
    {
        Camera camera = Camera.main;
        // Each component of each active object adds at most one line: the first kind in this chain
        // that it matches while enabled or shown.
        foreach (GameObject go in Engine.AllSceneObjects().Where(g => g.activeInHierarchy))
            foreach (Component c in go.GetComponents<Component>())
            {
                string what = null;
                if (c is UniWebView view && view.Shown) what = "web view " + view.url;
                else if (c is GUITexture t && t.enabled) what = "gui texture " + go.name + ": " + (t.texture ? t.texture.name : "none") + " " + t.pixelInset;
                else if (c is GUIText text && text.enabled) what = "gui text " + go.name + ": " + text.text;
                else if (c is Image image && image.enabled) what = "image " + go.name;
                else if (c is Renderer r && r.enabled)
                {
                    what = "renderer " + go.name + (r.material ? " (" + r.material.name + ")" : "");
                    // WorldToScreenPoint puts the depth in front of the camera in z. A point
                    // behind the camera (z not above 0), or a missing main camera, prints no
                    // screen position.
                    Vector3 p = camera ? camera.WorldToScreenPoint(go.transform.position) : Vector3.zero;
                    if (camera && p.z > 0) what += string.Format(CultureInfo.InvariantCulture, " at screen {0:F0} {1:F0}", p.x, p.y);
                }
                if (what != null) Console.WriteLine("[screen] " + what);
            }
        // GUI buttons come from GUI.Drawn and are printed after all scene objects.
        foreach (string label in GUI.Drawn) Console.WriteLine("[screen] gui button " + label);
    }
}
