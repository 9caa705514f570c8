/*
 * Exception describing a JavaScript error reported by the web view. Its message joins the error
 * text, URL and line number, and ToString returns only that message, without the type name or
 * stack trace.
 */
using System;

public class WebViewJavscriptException : Exception {
    public WebViewJavscriptException(string errorMsg, string url, string lineNumber) : 
        base(String.Format("[WebViewJavscriptException: ErrorMsg={0}, Url={1}, LineNumber={2}]", errorMsg, url, lineNumber)) {
        ErrorMsg = errorMsg;
        Url = url;
        LineNumber = lineNumber;        
    }

    public string ErrorMsg { get; private set; }
    
	public string Url { get; private set; }
	
	public string LineNumber { get; private set; }

	public override string ToString() { 
		return Message;
	}
    
}
