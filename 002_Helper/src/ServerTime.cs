/*
 * Keeps a clock that follows the server. After startup sync, Update asks the server for its time
 * every _syncIntervalSeconds. Response stores the server time and the local real time of the
 * reply. Now extrapolates from that pair using local real time, capped at _interpolateSeconds, so
 * the clock stops advancing when replies stop coming. The clock state is static and read through
 * static members; the instance supplies the inspector settings and drives the polling.
 */
using System;
using UnityEngine;

public class ServerTime : SingletoneNetworkController
{
    public static event Action<bool> IsSynckedChanged;

    /// <summary>
    /// IsSynckedChanged fires only on a real change, and WasEverSyncked stays true once set.
    /// </summary>
    public static bool IsSyncked
    {
        get { return _isSyncked; }
        private set
        {
            if (_isSyncked == value) return;

            _isSyncked = value;
            if (_isSyncked) WasEverSyncked = true;
            if (IsSynckedChanged != null) IsSynckedChanged(value);
        }
    }

    public static bool WasEverSyncked { get; private set; }

    public static DateTime Now
    {
        get
        {
            // Until the first valid reply, Now is DateTime.MinValue.
            if (_firstSyncTime == DateTime.MinValue) return DateTime.MinValue;

            // Thirty seconds after a reply, Now is LastSync plus 30 s. With the default cap of 300
            // s and no reply for 400 s, it stays at LastSync plus 300 s. This needs _instance to
            // be set.
            float elapsedSeconds = Mathf.Min(Time.realtimeSinceStartup - _localSyncRealTime, _instance._interpolateSeconds);
            return LastSync + TimeSpan.FromSeconds(elapsedSeconds);
        }
    }

    public static TimeSpan FromStart
    {
        // Server time elapsed since the first successful sync, or zero before it.
        get { return _firstSyncTime == DateTime.MinValue ? TimeSpan.Zero : Now - _firstSyncTime; }
    }

    public static DateTime LastSync { get; private set; }

    [SerializeField]
    private float _syncIntervalSeconds = 60;
    [SerializeField]
    private float _interpolateSeconds = 60 * 5;

    private static float _localSyncRealTime;
    private static DateTime _firstSyncTime = DateTime.MinValue;
    private static ServerTime _instance;
    private static bool _isSyncked;
    private float _nextSyncTime;


    protected override void AwakeActions()
    {
        _instance = this;
        // Kept disabled so that Update does not poll until startup sync has finished.
        enabled = false;
        StartupNetworkSyncronization.StartSyncFinished += OnStartupSyncFinished;
    }

    protected override void DestroyActions()
    {
        StartupNetworkSyncronization.StartSyncFinished -= OnStartupSyncFinished;
    }

    private void Update()
    {
        // _nextSyncTime starts at 0, so the first enabled Update sends a request at once.
        if (Time.realtimeSinceStartup > _nextSyncTime)
        {
            _nextSyncTime = Time.realtimeSinceStartup + _syncIntervalSeconds;

            // Clamps 10 into the range 0.1 to interval minus 0.1, which keeps the timeout below
            // the interval. An interval of 60 gives 10 s; an interval of 5 gives 4.9 s.
            float sec = Mathf.Clamp(10, 0.1f, _syncIntervalSeconds - 0.1f);
            TimeSpan waitTimeout = TimeSpan.FromSeconds(sec);

            byte[] request = new[] { (byte)CommonNetwork.OperationType.ServerTime };
            ServerConnection.Request(request, waitTimeout, Response);
        }
    }

    private void OnApplicationPause(bool pause)
    {
        if (pause == false)
        {
            // On resume, forces a request on the next Update.
            _nextSyncTime = Time.realtimeSinceStartup;
        }
    }

    private void OnStartupSyncFinished(bool sync)
    {
        StartupNetworkSyncronization.StartSyncFinished -= OnStartupSyncFinished;
        // Enabled whatever the sync result was.
        enabled = true;
    }

    private void Response(byte[] response)
    {
        // A missing or short reply marks the clock unsynced but keeps LastSync, so Now keeps
        // extrapolating up to the cap.
        if (response == null || response.Length < 8)
        {
            IsSyncked = false;
            return;
        }

        // The first 8 bytes are DateTime ticks, read in the machine's byte order.
        long tick = BitConverter.ToInt64(response, 0);
        DateTime time = new DateTime(tick);

        LastSync = time;
        _localSyncRealTime = Time.realtimeSinceStartup;
        if (_firstSyncTime == DateTime.MinValue)
        {
            _firstSyncTime = time;
        }

        IsSyncked = true;
    }
}
