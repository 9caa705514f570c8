/*
 * Checks the web menu host: start-up with the splash and spinner, page calls and their callbacks,
 * and exceptions from handlers being logged without stopping the host. It also covers parsing of
 * call parameters, the back key, and the one-time start page hash. Page commands feed uniwebview
 * URLs into the host, and the tests read the JavaScript it runs back from the log.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class WebMenuTests : HostTest
{
    /// <summary>
    /// A page call of loadComplete, which the start-up test needs before the splash is removed.
    /// </summary>
    const string Loaded = "page uniwebview://call?params=loadComplete&callbackIndex=1";

    [Fact]
    public void StartUpLoadsTheGameLevelAndTheSplashAndSpinnerLeaveAfterThePageLoads()
    {
        Start();
        string log = Run("frames 2", "screen", "wait 0.3");
        Assert.Contains("gui texture Splash: splash@2x (x:141.33, y:0.00, width:853.33, height:640.00)", log);
        Assert.Contains("gui texture FootballCoachMark", log);
        Assert.Contains("[engine] level 1 loaded", log);
        log = Run("frames 16", Loaded, "wait 0.9", "screen");
        Assert.Contains("[web view] shown", log);
        // 0.9 s after the page has loaded, the splash is still drawn. By 1.1 s it and the coach
        // mark are gone.
        Assert.Contains("gui texture Splash", log);
        log = Run("wait 0.2", "screen");
        Assert.DoesNotContain("gui texture Splash", log);
        Assert.DoesNotContain("FootballCoachMark", log);
    }

    [Fact]
    public void APageCallReachesWebViewAndItsCallbackComesBack()
    {
        Start();
        Run("wait 0.3", "frames 2");
        string log = Run("page uniwebview://call?params=EnableAR|true&callbackIndex=3", "page uniwebview://call?params=checkSkipTutorial&callbackIndex=7");
        // checkSkipTutorial answers through handleCallback with its own index 7. It also stores
        // SKIP_TUTORIAL.
        Assert.Contains("[web view] page runs window.handleCallback(7, 'True');", log);
        Assert.Equal(1, PlayerPrefs.GetInt("SKIP_TUTORIAL"));
    }

    [Fact]
    public void WhatAScriptThrowsOnADeviceReportIsLoggedAndTheHostGoesOn()
    {
        Start();
        Run("wait 0.3", "frames 2");
        // The index "x" cannot be parsed, so a FormatException is logged, and the next call is
        // still answered with index 3.
        string log = Run("page uniwebview://call?params=checkSkipTutorial&callbackIndex=x", "page uniwebview://call?params=checkSkipTutorial&callbackIndex=3");
        Assert.Contains("exception: System.FormatException", log);
        Assert.Contains("window.handleCallback(3, 'False');", log);
        // Each handler added here throws, and the test checks that the host logs each exception
        // and keeps running the commands that follow.
        GameObject.Find("WebView").GetComponent<UniWebView>().OnReceivedKeyCode += (view, key) => throw new System.Exception("key");
        FingerGestures.EventHandler throwing = gesture => throw new System.Exception("gesture");
        FingerGestures.OnGestureEvent += throwing;
        Run(EnableAR, "frames 3");
        GameObject.Find("Exit").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => throw new System.Exception("click"));
        Events.instance.AddListener<TrackingStateChangedEvent>(e => throw new System.Exception("track"));
        log = Run("webkey 4", "tap 1 1", "swipe 1 1 2 2 1", "track on", "click Exit");
        // OnGestureEvent is static, so the throwing handler is removed to keep it out of later
        // tests.
        FingerGestures.OnGestureEvent -= throwing;
        foreach (string thrown in new[] { "key", "gesture", "click" }) Assert.Contains("exception: System.Exception: " + thrown, log);
        // The exception from the tracking listener shows up as an inner exception, wrapped by
        // whatever raised the event.
        Assert.Contains("---> System.Exception: track", log);
    }

    [Fact]
    public void CallParamsParseWithAndWithoutACallbackIndex()
    {
        var withIndex = WebView.WebViewCallParams.Parse(new Dictionary<string, string> { ["params"] = "openLink|\"x\"", ["callbackIndex"] = "12" });
        Assert.Equal("openLink", withIndex.MethodName);
        // Args keeps the method name as its first element, followed by each argument as written.
        Assert.Equal(new[] { "openLink", "\"x\"" }, withIndex.Args);
        Assert.Equal("window.handleCallback(12, 'ok');", withIndex.GetCallbackString("ok"));
        var without = WebView.WebViewCallParams.Parse(new Dictionary<string, string> { ["params"] = "playTapSound" });
        Assert.False(without.HasCallback);
        // Asking for a callback string without a callback index throws.
        Assert.Throws<System.Exception>(() => without.GetCallbackString("ok"));
        Assert.Equal("[WebViewJavscriptException: ErrorMsg=boom, Url=index.html, LineNumber=12]", new WebViewJavscriptException("boom", "index.html", "12").ToString());
    }

    [Fact]
    public void TheBackKeyRunsGoBackOnlyWhileAROff()
    {
        Start();
        Run("wait 0.3", "frames 2");
        Assert.Contains("page runs window.goBack();", Run("webkey 4"));
        // Once the page has enabled AR, the back key no longer runs goBack.
        Assert.DoesNotContain("window.goBack", Run("page uniwebview://call?params=EnableAR|true", "webkey 4"));
    }

    [Fact]
    public void TheStartPageHashIsUsedOnce()
    {
        Start();
        PersistantState.WebViewStartPage = "helpSlide1";
        // The stored start page is added as the hash on the first load.
        Assert.Contains("loads " + Application.streamingAssetsPath + "/index.html?LorvaviaARWebview=true#helpSlide1", Run("wait 0.3", "frames 1"));
        Engine.LoadLevel(1);
        string log = Run("frames 1");
        // Line endings are normalised so that "\n" proves the second URL ends right after the
        // query, with no hash.
        Assert.Contains("index.html?LorvaviaARWebview=true\n", log.Replace("\r", ""));
        Assert.DoesNotContain("#", log);
    }
}
