/*
 * Hosts the UniWebView page that serves as the app's menu and bridges it to the game's event
 * system. Start sets up the view and loads the start URL with an optional hash page. After 15
 * frames it raises SceneCompletlyLoadedEvent, which this component also handles. The view is
 * shown, and WebViewLoadCompleteEvent raised, only once both that event and the page's
 * loadComplete call have arrived, in either order. Page messages on the call path are parsed into
 * WebViewCallParams and dispatched by name through SendMessage to the private handlers below,
 * which may answer through window.handleCallback. Enabling AR hands over to tracking and destroys
 * this object two seconds later.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Qualcomm.Vuforia;
using System.Threading;
using System.Linq;

[RequireComponent(typeof(UniWebView))]
[RequireComponent(typeof(AudioSource))]
public class WebView : MonoBehaviour
{
    /// <summary>
    /// Page names; EnableAREvent defaults its page to none.
    /// </summary>
    public enum Pages
    {
        none, mainMenu, cameraPermissionHelp, 
		parentGate, lorvaviaCentral, helpSlide1, helpSlide2
    }
    
	public const int KEYCODE_BACK = 4;
	public const bool DEBUG_JS_EXCEPTIONS = false;
	
	public string Url;
	public string SameDomainUrl;
	public AudioClip WebViewTapSound;
	
	private static bool FirstLoad = true;
	
	private UniWebView _webViewObject;
	
	private bool _domLoaded;
	private bool _sceneLoaded;
	
	private bool _arEnabled;
	
	private CommandLibrary.CommandQueue _queue;
    private System.Action<bool> _cameraSupportCallback;

    /// <summary>
    /// Parsed form of a call message from the page; because the constructor is private, only Parse
    /// creates instances.
    /// </summary>
    public class WebViewCallParams
    {
        private WebViewCallParams() { }

        public static WebViewCallParams Parse(Dictionary<string, string> dict)
        {
            // A message without a params key throws KeyNotFoundException here.
            string rawMessage = dict["params"];
            
			Debug.Log("-----> WebView: Raw Message:" + rawMessage);

            // Format: Method|Param1|Param2
            string[] paramsArr = rawMessage.Split('|');
            WebViewCallParams wvc = new WebViewCallParams();

            wvc.MethodName = paramsArr[0];
            // Args keeps the method name at index 0, so handlers read their first parameter at
            // Args[1]. For example, "EnableAR|true" gives MethodName EnableAR and Args [EnableAR,
            // true].
            wvc.Args = paramsArr;

            if (dict.ContainsKey("callbackIndex"))
            {
                wvc.HasCallback = true;
                // A non-numeric callbackIndex makes Convert.ToInt32 throw FormatException.
                wvc.CallbackId = Convert.ToInt32(dict["callbackIndex"]);
            }

            return wvc;
        }

        public String MethodName { get; private set; }
        public String[] Args { get; private set; }
        public int CallbackId { get; private set; }
        public bool HasCallback { get; private set; }
        /// <summary>
        /// Builds the script that answers the page's pending callback, placing the value between
        /// single quotes unchanged. For example, id 3 with "True" gives window.handleCallback(3,
        /// 'True');. Throws when the message carried no callbackIndex.
        /// </summary>
        public string GetCallbackString(string value)
        {
            if (!HasCallback) throw new Exception("Can't callback when no callback Id was provided.");
            return String.Format("window.handleCallback({0}, '{1}');", CallbackId, value);
        }
    }


    void OnEnable()
    {
        // Start replaces this queue, so anything enqueued before Start runs is dropped.
        _queue = new CommandLibrary.CommandQueue();

        Events.instance.AddListener<EnableAREvent>(HandleEnableAREvent);
        Events.instance.AddListener<BackButtonPressedEvent>(HandleBackButtonPressedEvent);
        Events.instance.AddListener<SceneCompletlyLoadedEvent>(HandleSceneCompletlyLoadedEvent);
    }

    void OnDisable()
    {
        Events.instance.RemoveListener<EnableAREvent>(HandleEnableAREvent);
        Events.instance.RemoveListener<BackButtonPressedEvent>(HandleBackButtonPressedEvent);
        Events.instance.RemoveListener<SceneCompletlyLoadedEvent>(HandleSceneCompletlyLoadedEvent);
    }

    // Update for input support
    void Update()
    {
        _queue.Update(Time.deltaTime);

        // If tracking is disabled then make sure Sleep Mode is being set.
        // Needed since we keep the webview around ignoring the Vuforia configuration.xml setting.
        if (!_arEnabled)
        {
            QCARRuntimeUtilities.ResetSleepMode();
        }
    }

    void Start()
    {
        initDeviceWebView();

        _queue = new CommandLibrary.CommandQueue();

        // The raised event comes back to this component's HandleSceneCompletlyLoadedEvent, which
        // sets the scene half of the show condition.
        _queue.Enqueue(
            CommandLibrary.Commands.WaitForFrames(15),

            CommandLibrary.Commands.Do(delegate()
            {
                Events.instance.Raise(new SceneCompletlyLoadedEvent());
            }));
    }

    private void initDeviceWebView()
    {
        // RequireComponent guarantees that a UniWebView exists on this object.
        _webViewObject = GetComponent<UniWebView>();
		
		// Don't use the UIWebView built in back button.
		_webViewObject.backButtonEnable = false;
	
        // Handle messages sent from UniWebView.
        _webViewObject.OnReceivedMessage += (UniWebView webView, UniWebViewMessage message) =>
        {
            if (message.path == "exception")
            {
                // Handled in window.onerror in uni_webview.js.
            }
            else if (message.path == "call")
            {
                WebViewCallParams p = WebViewCallParams.Parse(message.args);
                // Page calls reach methods by name: SendMessage invokes the matching method on
                // every component of this object, including private ones. DontRequireReceiver
                // turns an unknown name into a silent no-op. Renaming a handler below therefore
                // breaks the page's call to it without any error.
                SendMessage(p.MethodName, p, SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                Debug.LogWarning("Unknown path passed in from webview: " + message.path);
            }
        };

        _webViewObject.OnLoadBegin += (UniWebView webView, string loadingUrl) =>
        {
            Debug.Log("WebView: OnLoadBegin:" + loadingUrl);
        };

        _webViewObject.OnLoadComplete += (UniWebView webView, bool success, string errorMessage) =>
        {
            Debug.Log("WebView: OnLoadComplete: success:" + success + " errorMessage: " + errorMessage);
        };

        _webViewObject.OnWebViewShouldClose += (UniWebView webView) =>
        {
            Debug.Log("OnWebViewShouldClose");
            // Returning true allows the view to close.
            return true;
        };

        _webViewObject.OnReceivedKeyCode += HandleOnReceivedKeyCode;

        _webViewObject.OnEvalJavaScriptFinished += (UniWebView webView, string result) =>
        {
            Debug.Log("OnEvalJavaScriptFinished: result: " + result);
        };

        _webViewObject.HideToolBar(false);
        _webViewObject.SetTransparentBackground(false);
        _webViewObject.SetShowSpinnerWhenLoading(false);
        // Keeps the view hidden after loading, so ShowWebViewIfAble alone decides when it appears.
        _webViewObject.autoShowWhenLoadComplete = false;
		
		// Loading local files for webview is bugging out on device with the
		// "small black box".
		loadPath(Url);

        if (Application.platform == RuntimePlatform.Android)
        {
            FirstLoad = false;
        }

        // Want to explicitally set load complete to fire on OSX.
        if (Application.platform == RuntimePlatform.OSXEditor)
        {
            // Marks the DOM as loaded at once in the OSX editor, so there only the 15-frame scene
            // event gates showing the view.
            loadComplete(null);
        }
    }
	
	/// <summary>
	/// The parameter shadows the Url field. WebViewStartPage is cleared after use, so a start page
	/// applies to one load only.
	/// </summary>
	private void loadPath(string Url) { 
        // The query goes before the hash: "index.html" with hash "mainMenu" becomes
        // "index.html?LorvaviaARWebview=true#mainMenu".
        Url += "?LorvaviaARWebview=true";
        string hash = PersistantState.WebViewStartPage;
        if (hash != null && hash.Trim().Length > 0)
        {
            Url = Url + "#" + hash;
            PersistantState.WebViewStartPage = null;
        }

		// Platforms other than Android, iOS and the OSX editor fall through with nothing loaded,
		// and the view then stays hidden.
		switch (Application.platform) {
	        case RuntimePlatform.Android:
	            string AndroidPath = Path.Combine(Application.streamingAssetsPath, Url);

	            Debug.Log ("WebView: Android webview loading from: file:///android_asset/" + AndroidPath);
	            _webViewObject.Load("file:///android_asset" + AndroidPath);
	            break;
	        case RuntimePlatform.IPhonePlayer:                
	            Debug.Log ("WebView: iOS webview loading from: " + Application.streamingAssetsPath + Url);
	            _webViewObject.Load(Application.streamingAssetsPath + Url);
	            break;
	        case RuntimePlatform.OSXEditor:                
	            Debug.Log ("WebView: OSX webview loading from: " + Application.streamingAssetsPath + Url);
	            _webViewObject.Load(Application.streamingAssetsPath + Url);
	            break;
    	}        
	}

    /// <summary>
    /// Only the back key is forwarded. It returns through HandleBackButtonPressedEvent, which calls
    /// window.goBack() when AR is off.
    /// </summary>
    private void HandleOnReceivedKeyCode(UniWebView webView, int keyCode)
    {
        if (keyCode == KEYCODE_BACK)
        {
            Events.instance.Raise(new BackButtonPressedEvent());
        }
    }
	
    /// <summary>
    /// As iOSVideoCheck is written, the permission query always returns true, so the callback runs
    /// synchronously. Otherwise only one request can be pending, because a new request replaces the
    /// stored callback that onPermissionResponse later invokes.
    /// </summary>
    private void checkCameraSupport(System.Action<bool> callback)
    {
        iOSVideoCheck.iOSVideoCheck_SetGameObjectName(gameObject.name);

        // If permission was already granted, then just return to caller.
        bool permissionStatus = iOSVideoCheck.iOSVideoCheck_GetCameraHasPermission();
        if (permissionStatus)
        {
            callback(true);
        }
        else
        {
            // Otherwise ask and then callback when we get response from plugin.
            _cameraSupportCallback = callback;
            iOSVideoCheck.iOSVideoCheck_AskForCameraPermission();
        }
    }
    
	/// <summary>
	/// Both flags must be set, in either order; whenever this runs with both set, the view is shown
	/// and WebViewLoadCompleteEvent is raised.
	/// </summary>
	private void ShowWebViewIfAble() { 
		if(_domLoaded && _sceneLoaded) {
			Debug.Log("WebViewLoadCompleteEvent");
			_webViewObject.Show ();
			Events.instance.Raise(new WebViewLoadCompleteEvent());
		}	
	}
	
	private void EnableAR(WebViewCallParams paramsObj) {
	    // Args[1] must be true or false in any letter case, or Convert.ToBoolean throws
	    // FormatException; a missing parameter throws IndexOutOfRangeException.
	    bool enable = Convert.ToBoolean(paramsObj.Args[1]);

        // The tutorial flag is set whether AR is being turned on or off.
        PlayerPrefs.SetInt(PlayerPrefKeys.SKIP_TUTORIAL, 1);

	    Events.instance.Raise(new EnableAREvent(enable));
	}

    private void setDevicePixelRatio(WebViewCallParams paramsObj)
    {
        // The page sends the ratio scaled by 1000, so for example 2000 becomes 2.0.
        float ratio = Convert.ToSingle(paramsObj.Args[1]) / 1000f;
        Events.instance.Raise(new DevicePixelRatioChangedEvent(ratio));
    }

	private void loadComplete(WebViewCallParams paramsObj) {
		_domLoaded = true;
		ShowWebViewIfAble();
	}
    
    private void checkSkipTutorial(WebViewCallParams paramsObj)
    {
        bool skipTutorial = false;

        if(PlayerPrefs.HasKey(PlayerPrefKeys.SKIP_TUTORIAL)) {
            // A missing key leaves the answer false, and any stored value other than 1 also means
            // false.
            skipTutorial = PlayerPrefs.GetInt(PlayerPrefKeys.SKIP_TUTORIAL) == 1;
        }

        // bool.ToString yields True or False, so the page receives those capitalised strings.
        _webViewObject.EvaluatingJavaScript(paramsObj.GetCallbackString(skipTutorial.ToString()));
    }

    private void openLink(WebViewCallParams paramsObj)
    {
        // Removes double quotes from both ends of the value before opening it.
        string unwrappedUrl = paramsObj.Args[1].Trim ('"');
        Debug.Log ("Attempting to open url: " + unwrappedUrl);

        Application.OpenURL(unwrappedUrl);

    }

	private void playTapSound(WebViewCallParams paramsObj) {
		// The second test uses UnityEngine.Object's bool conversion, which is also false for a
		// destroyed clip.
		if(WebViewTapSound != null && WebViewTapSound) {
			audio.PlayOneShot(WebViewTapSound);
		}
	}
	
	private void savePoster(WebViewCallParams paramsObj) {
		Debug.Log ("Attempting to save poster to device.");
		
		string path = "Marker.jpg";
		// The plugin receives this object's name and a relative file name; openEmailDialog passes
		// the same file name.
		UniWebViewPlugin.SavePoster(gameObject.name, path);
	}

    private void getCameraHasPermission(WebViewCallParams paramsObj)
    {
        Debug.Log("---> Checking camera permission support.");

        // The page's callback is answered with True or False once checkCameraSupport reports a
        // result.
        checkCameraSupport((permissionGranted) =>
        {
            Debug.Log("---> Camera permission: " + permissionGranted);
            // Raise javascript event to tell webview to respond with a error dialog.
            _webViewObject.EvaluatingJavaScript(paramsObj.GetCallbackString(permissionGranted.ToString())); 
        });
    }
	
	private void checkPhotoPermission(WebViewCallParams paramsObj) { 
		Debug.Log("---> Checking photo permission.");

		UniWebViewPlugin.AskForPhotoPermission (gameObject.name);
		
        // The callback is answered at once with an empty string, without waiting for the
        // permission result.
        _webViewObject.EvaluatingJavaScript(paramsObj.GetCallbackString(""));
    }
	
	private void openEmailDialog(WebViewCallParams paramsObj) {
		// Reads email.html from the assets folder inside the application archive through a jar
		// URL.
		string bundleUrl = "jar:file://" + Application.dataPath + "!/assets/";
        WWW www = new WWW(bundleUrl+"email.html");
        
        // Blocks the calling thread in 500 ms steps until the asset has been read.
        while (!www.isDone) {
            Thread.Sleep(500);
        }

        string msgBody = www.text;
	
		string path = "Marker.jpg";
		// The loaded text becomes the email body, sent with the same Marker.jpg name that
		// savePoster passes.
		UniWebViewPlugin.ShowPosterEmailPopup(gameObject.name, 
			"Northwind LANLADOR Lorvavia poster", msgBody, path);
	}


    private void HandleSceneCompletlyLoadedEvent(SceneCompletlyLoadedEvent e)
    {
       _sceneLoaded = true;
       ShowWebViewIfAble();
    }

    private void HandleEnableAREvent(EnableAREvent e)
    {
        // Disabling only clears the flag; the object stays alive and keeps handling the back key.
        _arEnabled = e.Enable;
    
        if (e.Enable) {
    		// Two seconds after enabling, tracking is requested and then this object is destroyed.
    		// Destruction also runs OnDisable, which removes the listeners.
    		_queue.Enqueue(
    			CommandLibrary.Commands.WaitForSeconds(2.0),

    			CommandLibrary.Commands.Do(delegate () {
    				Events.instance.Raise(new ShouldStartTrackingEvent());
    			}),
			
    			CommandLibrary.Commands.Do(
    			delegate() {
    				Destroy(gameObject);
    			}));
        }
    }

    private void HandleBackButtonPressedEvent(BackButtonPressedEvent e)
    {
        Debug.Log("WebView::HandleBackButtonPressedEvent (_arEnabled: " + _arEnabled + ")");

        // Only care about back buttons when in webviwe and not AR.
        if (!_arEnabled)
        {
            Debug.Log("executing window.goBack()");
            _webViewObject.EvaluatingJavaScript("window.goBack();");
        }
    }
	
    private void onPermissionResponse(string strResponse)
    {
        // Only the exact string true counts as granted.
        bool permissionGranted = strResponse == "true";

        if (_cameraSupportCallback != null)
        {
            _cameraSupportCallback(permissionGranted);
            // Clearing the callback means each request is answered once; a late or repeated
            // response only logs an error.
            _cameraSupportCallback = null;
        }
        else
        {
            Debug.LogError("Camera permission callback is firing but it was not requested.");
        }
    }
}
