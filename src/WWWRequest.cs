/*
 * Sends one JSON payload as a POST form field through BestHTTP, waits for the reply inside a Unity
 * coroutine, records ERROR or SUCCESS in status and reports back through OnComplete. Make builds a
 * throwaway GameObject that carries this component and fills in its settings. Unity then runs
 * Start, which builds, sends and awaits the HTTPRequest. After the listeners run, the GameObject
 * is destroyed, because Make always turns autoDestroy on. The diagnostic getters read the
 * HTTPRequest created in Start, so they only work once Start has begun.
 */
#region using

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BestHTTP;

#endregion

public class WWWRequest : MonoBehaviour {
    public enum Status {
        SUCCESS,
        ERROR
    }

    #region Vars

    /// <summary>
    /// Passed to new Uri in Start, so a malformed address throws there before anything is sent.
    /// </summary>
    [SerializeField] private string url;
    public string method;

    /// <summary>
    /// When true, Start destroys the GameObject right after OnComplete, so listeners must take what
    /// they need during the callback.
    /// </summary>
    [SerializeField] private bool autoDestroy;

    [SerializeField] public int attempt;

    private HTTPRequest _www;

    public event Action<WWWRequest> OnComplete;

    private JSONObject _data;

    private bool enableGzip;

    [SerializeField]
    private int _cmdId;

    private int _timeOutSeconds;

    [SerializeField]
    private bool _testDebug;

    #endregion

    #region Public Methods

    /// <summary>
    /// data must be set before this runs, because ToString is called on it first. Make sets it
    /// right after AddComponent, and Unity calls Start later, before the component's first Update,
    /// so the values set in Make are in place.
    /// </summary>
    private IEnumerator Start() {
        string json = data.ToString();

        Singleton<DebugLogger>.Instance.HelpshiftLog("wwwRequest", "Start WWWRequest url:" + url + " attempt:" + attempt);

        _www = new HTTPRequest(new Uri(url), HTTPMethods.Post);
        // Limits the whole request, while the connect phase alone has its own fixed 20 second cap.
        _www.Timeout = TimeSpan.FromSeconds(timeOutSeconds);
        _www.ConnectTimeout = TimeSpan.FromSeconds(20);

        // The server receives the payload as a single form field named data that holds the
        // serialized JSON text.
        _www.AddField("data", json);

        _www.OnProgress += OnProgress;

        if (!enableGzip) {
            _www.AddHeader("Accept-Encoding", "identity");
        }

        _www.DisableCache = true;

        Singleton<DebugLogger>.Instance.HelpshiftLog("wwwRequest", "Send() WWWRequest url:" + url);

        _www.Send();

        // Yielding the HTTPRequest suspends the coroutine until BestHTTP reports the request done,
        // whether it succeeded, failed or timed out.
        yield return _www;

        Singleton<DebugLogger>.Instance.HelpshiftLog("wwwRequest", "Finished WWWRequest url:" + url + " info:" + getStatusInfoString());
        // No response at all, as after a timeout or abort, counts as ERROR just like a non-success
        // response.
        if (_www.Response == null || !_www.Response.IsSuccess) {
            Singleton<DebugLogger>.Instance.HelpshiftLog("wwwRequest", "Finished WWWRequest url:" + url + " status:" + Status.ERROR);
            status = Status.ERROR;
        } else {
            Singleton<DebugLogger>.Instance.HelpshiftLog("wwwRequest", "Finished WWWRequest url:" + url + " status:" + Status.SUCCESS);
            status = Status.SUCCESS;
        }

        // Listeners run before the optional destroy below, so the component and www are still
        // usable inside the callback.
        if (OnComplete != null) {
            OnComplete(this);
        } else {
            Singleton<DebugLogger>.Instance.HelpshiftLog("wwwRequest", "OnComplete delegate is missing for call:" + url);
        }

        if (autoDestroy) {
            Destroy(gameObject);
        }
    }

    private void OnProgress(HTTPRequest req, int bytesDownloaded, int lenth) {
        Singleton<DebugLogger>.Instance.HelpshiftLog("WWW Progress", "url:" + url + " attempt:" + attempt + " downloading: " + bytesDownloaded + " /" + lenth);
        Debug.Log("WWW Progress downloading: " + bytesDownloaded + "/" + lenth);
    }

    public string getErrorMessage() {
        string message = string.Empty;

        message += (www.Exception == null ? string.Empty : www.Exception.Message);

        return message;
    }

    /// <summary>
    /// With trimmedInfo false the text starts with the original URL and whether it is well formed,
    /// and an Error state adds the stack trace; true drops both.
    /// </summary>
    public string getStatusInfoString(bool trimmedInfo = false) {
        string log = !trimmedInfo ? "url =" + www.Uri.OriginalString + " formatCorrect" + www.Uri.IsWellFormedOriginalString() + " " : string.Empty;

        // States not listed below add nothing, so a request still in flight yields only the URL
        // prefix, or an empty string when trimmed.
        switch (www.State) {
            // The request finished without any problem.
            case HTTPRequestStates.Finished:
                // Only codes 500 to 503 get the service-error text, and every other code, 404
                // included, gets the finished text, so status and not this string tells whether
                // the call worked.
                if (www.Response != null) {
                    switch (www.Response.StatusCode) {
                        case 500:
                        case 501:
                        case 502:
                        case 503:
                            log += "Service error: " + www.Response.StatusCode;
                            break;
                        default:
                            log += "Request Finished Successfully!";
                            break;
                    }
                }
                break;
            // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
            case HTTPRequestStates.Error:
                log += string.Empty + (www.Exception == null ? "No Exception" : (www.Exception.Message + (!trimmedInfo ? ("\n" + www.Exception.StackTrace) : string.Empty)));
                break;
            // The request aborted, initiated by the user.
            case HTTPRequestStates.Aborted:
                log += "Request Aborted!";
                break;
            // Connecting to the server is timed out.
            case HTTPRequestStates.ConnectionTimedOut:
                log += "Connection Timed Out!";
                break;
            // The request didn't finished in the given time.
            case HTTPRequestStates.TimedOut:
                log += "Processing the request Timed Out!";
                break;
        }

        return log;
    }

    #endregion

    #region Public Properties

    public JSONObject data {
        get { return _data; }
        set { _data = value; }
    }

    /// <summary>
    /// The request starts when Unity runs Start, not when this returns, so callers can still
    /// subscribe to OnComplete on the returned object.
    /// </summary>
    public static WWWRequest Make(string url, JSONObject data, int cmdId, int attempt, int timeOutSeconds, bool testDebug, string method, bool enableGzip) {
        GameObject go = new GameObject(nameof(WWWRequest));
        WWWRequest req = go.AddComponent<WWWRequest>();
        req.data = data;
        req.url = url;
        req.autoDestroy = true;
        req.cmdId = cmdId;
        req.attempt = attempt;
        req.testDebug = testDebug;
        req.timeOutSeconds = timeOutSeconds;
        req.method = method;
        req.enableGzip = enableGzip;
        return req;
    }

    /// <summary>
    /// Reads SUCCESS, the enum's first value, until Start sets it after the response, so only read
    /// it from OnComplete onward.
    /// </summary>
    public Status status { get; protected set; }

    public void Clear() {
        Destroy(gameObject);
    }

    public HTTPRequest www {
        get { return _www; }
    }

    public int cmdId {
        get { return _cmdId; }
        set {
            _cmdId = value;
        }
    }

    public int timeOutSeconds {
        get { return _timeOutSeconds; }
        set { _timeOutSeconds = value; }
    }

    public bool testDebug {
        get { return _testDebug; }
        set { _testDebug = value; }
    }

    #endregion
}
