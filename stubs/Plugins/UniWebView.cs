// Stand-in for the UniWebView plug-in (UniWebView, UniWebViewMessage, UniWebViewPlugin). There is
// no browser here: the view prints what it loads and shows, and the host passes on what the page
// sends (a uniwebview:// address) and the keys the view reports.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UniWebViewMessage
{
    /// <summary>Parses uniwebview://PATH?key=value&amp;...; values are URL-decoded.</summary>
    public UniWebViewMessage(string rawMessage)
    {
        string rest = rawMessage.Substring(rawMessage.IndexOf("://", StringComparison.Ordinal) + 3);
        int query = rest.IndexOf('?');
        path = query < 0 ? rest : rest.Substring(0, query);
        args = new Dictionary<string, string>();
        if (query < 0) return;
        foreach (string pair in rest.Substring(query + 1).Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int eq = pair.IndexOf('=');
            string key = eq < 0 ? pair : pair.Substring(0, eq);
            args[Uri.UnescapeDataString(key)] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
        }
    }

    public string path { get; private set; }
    public Dictionary<string, string> args { get; private set; }
}

public class UniWebView : MonoBehaviour
{
    public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);
    public delegate void LoadBeginDelegate(UniWebView webView, string loadingUrl);
    public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
    public delegate bool WebViewShouldCloseDelegate(UniWebView webView);
    public delegate void ReceivedKeyCodeDelegate(UniWebView webView, int keyCode);
    public delegate void EvalJavaScriptFinishedDelegate(UniWebView webView, string result);

    public event ReceivedMessageDelegate OnReceivedMessage;
    public event LoadBeginDelegate OnLoadBegin;
    public event LoadCompleteDelegate OnLoadComplete;
    public event WebViewShouldCloseDelegate OnWebViewShouldClose;
    public event ReceivedKeyCodeDelegate OnReceivedKeyCode;
    public event EvalJavaScriptFinishedDelegate OnEvalJavaScriptFinished;

    public bool backButtonEnable = true;
    public bool autoShowWhenLoadComplete;
    public string url { get; private set; }
    public bool Shown { get; private set; }

    void Say(string what) { Console.WriteLine("[web view] " + what); }

    /// <summary>
    /// This stub raises OnLoadBegin and then OnLoadComplete with success at once, inside Load. The
    /// plug-in loads the page asynchronously in a native view and reports completion later.
    /// </summary>
    public void Load(string address)
    {
        url = address;
        Say("loads " + address);
        OnLoadBegin?.Invoke(this, address);
        OnLoadComplete?.Invoke(this, true, null);
        if (autoShowWhenLoadComplete) Show();
    }

    public void Show() { Shown = true; Say("shown"); }
    public void HideToolBar(bool animate) { }
    public void SetTransparentBackground(bool transparent) { }
    public void SetShowSpinnerWhenLoading(bool show) { }

    /// <summary>
    /// The stub runs no script and reports an empty result right away, unlike the plug-in, which
    /// evaluates it in the page.
    /// </summary>
    public void EvaluatingJavaScript(string javaScript)
    {
        Say("page runs " + javaScript);
        OnEvalJavaScriptFinished?.Invoke(this, "");
    }

    /// <summary>Host side: the page sends a uniwebview:// address.</summary>
    public void ReceiveMessage(string rawMessage) { OnReceivedMessage?.Invoke(this, new UniWebViewMessage(rawMessage)); }

    /// <summary>Host side: the view reports a key.</summary>
    public void ReceiveKeyCode(int keyCode) { OnReceivedKeyCode?.Invoke(this, keyCode); }

    void OnDestroy() { if (Shown) Say("removed"); Shown = false; }
}

public static class UniWebViewPlugin
{
    public static void SavePoster(string gameObjectName, string path)
    {
        Console.WriteLine("[device] poster " + path + " saved to the photo library");
    }

    public static void AskForPhotoPermission(string gameObjectName)
    {
        Console.WriteLine("[device] asks for permission to use the photo library");
    }

    public static void ShowPosterEmailPopup(string gameObjectName, string subject, string body, string path)
    {
        Console.WriteLine("[device] email popup: subject \"" + subject + "\", attachment " + path + ", body:\n" + body);
    }
}
