// Stand-in for InternetReachabilityVerifier: status comes from a real GET to Url (any HTTP reply = NetVerified), retried while not verified.
using System;
using System.Collections;
using System.Net.Http;
using BestHTTP;
using UnityEngine;

public class InternetReachabilityVerifier : MonoBehaviour
{
    public enum Status { Offline, PendingVerification, Error, Mismatch, NetVerified }
    public delegate void StatusChangedDelegate(Status newStatus);

    /// The URL checked; empty means "wait until one is set". The host points it at its API server, e.g. "http://127.0.0.1:PORT/".
    public static string Url = string.Empty;
    public float retryDelay = 5f;
    public float requestTimeout = 10f;
    public StatusChangedDelegate statusChangedDelegate;

    static InternetReachabilityVerifier _instance;
    Status _status = Status.PendingVerification;
    HTTPRequest pending;
    float nextCheck, offlineSince, lastOfflineTime;

    public static InternetReachabilityVerifier Instance
    {
        get
        {
            if (_instance == null) _instance = FindObjectOfType<InternetReachabilityVerifier>();
            if (_instance == null) _instance = new GameObject(nameof(InternetReachabilityVerifier)).AddComponent<InternetReachabilityVerifier>();
            return _instance;
        }
    }

    public Status status
    {
        get { return _status; }
        private set
        {
            if (value == _status) return;
            if (_status == Status.NetVerified) offlineSince = Time.realtimeSinceStartup;
            if (value == Status.NetVerified) lastOfflineTime = Time.realtimeSinceStartup - offlineSince;
            _status = value;
            statusChangedDelegate?.Invoke(value);
        }
    }

    void Awake()
    {
        if (_instance != null && _instance != this) { Destroy(this); return; }
        _instance = this;
    }

    void Update()
    {
        // Application.internetReachability is never read here, so status only changes through the
        // request; the plugin also reports Offline from that flag without sending anything.
        if (pending == null && status != Status.NetVerified && !string.IsNullOrEmpty(Url) && Time.realtimeSinceStartup >= nextCheck) Verify();
    }

    void Verify()
    {
        nextCheck = Time.realtimeSinceStartup + retryDelay;
        if (!Uri.TryCreate(Url, UriKind.Absolute, out Uri uri)) { status = Status.Error; return; }
        pending = new HTTPRequest(uri, HTTPMethods.Get, (req, resp) =>
        {
            if (req != pending) return;
            pending = null;
            nextCheck = Time.realtimeSinceStartup + retryDelay;
            if (req.State == HTTPRequestStates.Finished) status = Status.NetVerified;
            else if (req.State == HTTPRequestStates.ConnectionTimedOut || req.Exception is HttpRequestException) status = Status.Offline;
            else if (req.State != HTTPRequestStates.Aborted) status = Status.Error;
        });
        pending.Timeout = TimeSpan.FromSeconds(requestTimeout);
        pending.DisableCache = true;
        pending.Send();
    }

    /// Drops the current verdict and checks again at once.
    public void forceReverification()
    {
        pending?.Abort();
        pending = null;
        nextCheck = 0;
        status = Status.PendingVerification;
    }

    public IEnumerator waitForNetVerifiedStatus()
    {
        while (status != Status.NetVerified) yield return null;
    }

    /// Seconds of the current outage, or of the last one once verified again.
    public float getTimeWithoutInternetConnection()
    {
        return status == Status.NetVerified ? lastOfflineTime : Time.realtimeSinceStartup - offlineSince;
    }
}
