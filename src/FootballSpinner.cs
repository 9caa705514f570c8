using UnityEngine;
using CommandLibrary;

/// <summary>
/// Spins a GUITexture by animating its width between positive and negative until a web view reports
/// it has loaded, then destroys itself a second later.
/// </summary>
[RequireComponent(typeof(GUITexture))]
public class FootballSpinner : MonoBehaviour
{

    public float AnimationTime = 2f;

    private CommandQueue _queue;
    
    private void Start()
    {
        // Android returns before the queue is created and before subscribing, so Update and
        // OnDestroy must not run there; deactivating the object keeps them from running.
        if (Application.platform == RuntimePlatform.Android)
        {
            // nothing to do, this coach mark is not shown on Android.
            this.gameObject.SetActive(false);
            return;
        }

        // Kept across scene loads so the spinner stays until the load-complete event arrives.
        DontDestroyOnLoad(this.gameObject);

        _queue = new CommandQueue();

        // wait for one frame to get the layout sorted.
        _queue.Enqueue(Commands.WaitForFrames(1));

        _queue.Enqueue(Commands.Do(() =>
        {
            // Captured after the one-frame wait so the layout has set the inset before it becomes
            // the reference width and position.
            var initialWidth = this.guiTexture.pixelInset.width;
            var initialX = this.guiTexture.pixelInset.x;
            var textureWidth = new Ref<float>(
                () => this.guiTexture.pixelInset.width,
                width =>
                {
                    var r = this.guiTexture.pixelInset;
                    r.width = width;
                    // Shifts x by half the width change to keep the centre fixed, e.g. initial
                    // width 100 at x 0 shrinking to 60 moves x to 20.
                    r.x = initialX - (width - initialWidth)/2;
                    this.guiTexture.pixelInset = r;
                });

            // animate the width back and forth
            _queue.Enqueue(Commands.While(
                () => true,
                Commands.Sequence(
                    Commands.ChangeTo(textureWidth, -initialWidth, 0.5f*AnimationTime, Ease.OutCubic()),
                    Commands.ChangeTo(textureWidth, initialWidth, 0.5f*AnimationTime, Ease.OutCubic()))));
        }));

        // A load event that arrives before this point is missed.
        Events.instance.AddListener<WebViewLoadCompleteEvent>(HandleWebViewLoadCompleteEvent);
    }

    private void Update()
    {
        _queue.Update(Time.deltaTime);
    }

    void OnDestroy()
    {
        Events.instance.RemoveListener<WebViewLoadCompleteEvent>(HandleWebViewLoadCompleteEvent);
    }

    void HandleWebViewLoadCompleteEvent(WebViewLoadCompleteEvent e)
    {
        // display the coach mark for a bit and remove it again; a fresh queue ends the endless spin
        _queue = new CommandQueue();
        _queue.Enqueue(Commands.WaitForSeconds(1));
        // Destroying the object also runs OnDestroy, which removes the listener.
        _queue.Enqueue(Commands.Do(() => Destroy(this.gameObject)));
    }
}
