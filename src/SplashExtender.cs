/*
 * Keeps a splash image on screen across scene loads until the web view is ready. Start picks a
 * retina or non-retina texture by screen dpi, fits it to the full screen height and centres it
 * horizontally. It then subscribes to WebViewLoadCompleteEvent and ResetGameEvent. On load
 * complete, a fresh command queue waits one second and destroys the object, and Update drives that
 * queue.
 */
using UnityEngine;

public class SplashExtender : MonoBehaviour
{
	public Texture2D nonRetinaTexture;
	public Texture2D retinaTexture;
	
	private CommandLibrary.CommandQueue _queue = new CommandLibrary.CommandQueue();
	
    // Use this for initialization
    void Start ()
	{
		DontDestroyOnLoad(gameObject);
		
		// Screen size.
		int screenHeight = Screen.height;
		int screenWidth = Screen.width;

		// A dpi of 0, which Unity reports when the value is unknown, selects the non-retina
		// texture.
		bool isRetinaDisplay = Screen.dpi >= 150;
		
		if(isRetinaDisplay){
			guiTexture.texture = retinaTexture;
		} else {
			guiTexture.texture = nonRetinaTexture;
		}		

		float aspect = ((float)guiTexture.texture.width) / guiTexture.texture.height;

		// Our custom screen size has the same aspect ratio.
		float screenAspect = ((float)screenWidth) / screenHeight;

		// Fills the screen height while keeping the texture's aspect. For example, a 1024x768
		// texture on a 1136x640 screen gives a width of 853.3 and an x of 141.3.
		float width = screenHeight * aspect;
		float height = screenHeight;
		
		float y = 0f;
		float x = (screenWidth - width) / 2f;
		
		Debug.Log("Screen.width: " + screenWidth);
		Debug.Log("Screen.height: " + screenHeight);

		Debug.Log("guiTexture.texture.width: " + guiTexture.texture.width);
		Debug.Log("guiTexture.texture.height: " + guiTexture.texture.height);

		Debug.Log("aspect: " + aspect);
		Debug.Log("guiTexture.pixelInset: " + new Rect(x, y, width, height));
		
		guiTexture.pixelInset = new Rect(x, y, width, height);
		
		Events.instance.AddListener<WebViewLoadCompleteEvent>(HandleWebViewLoadCompleteEvent);
		Events.instance.AddListener<ResetGameEvent>(HandleResetGameEvent);
	}
	
	void Update ()
	{
		_queue.Update(Time.deltaTime);
	}
	
	void OnDestroy() {
		Events.instance.RemoveListener<WebViewLoadCompleteEvent>(HandleWebViewLoadCompleteEvent);
		Events.instance.RemoveListener<ResetGameEvent>(HandleResetGameEvent);
	}
	
	void HandleWebViewLoadCompleteEvent(WebViewLoadCompleteEvent e) {
		// Replacing the queue drops anything still pending, so a second load-complete event
		// restarts the one-second wait.
		_queue = new CommandLibrary.CommandQueue();
	
		_queue.Enqueue(
			CommandLibrary.Commands.WaitForSeconds(1),
			
			CommandLibrary.Commands.Do(delegate() {
			    Destroy(gameObject);
				
			}));
	}
	
	void HandleResetGameEvent(ResetGameEvent e) {
	}
}
