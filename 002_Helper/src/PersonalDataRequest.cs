/*
 * Fetches the user's personal data from the server as a coroutine and passes it to the callback.
 * The callback gets null when there is no network, when the statistics manager never appears, on
 * timeout, or when the response is empty. The coroutine blocks the UI, waits up to 15 real seconds
 * for ServerCurrencyStatisticsManager, then steps RequestPersonalData once per frame, and the same
 * deadline also caps that loop. RequestPersonalData yields null while the server request is
 * pending and yields the deserialized data once a response arrives.
 */
using CommonNetwork;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class PersonalDataRequest : AbstractDataRemovalManager
{
    private const string _logHeader = "DATA_REQUEST: ";

    public PersonalDataRequest()
    {
    }

    public static IEnumerator RequestGameData(Action<UserPersonalData> callback, bool debug = false)
    {
        if (!NativePlugin.IsNetworkAvailable())
        {
            if (debug)
                Debug.Log("DATA_REQUEST: network is not available");
            callback(null);
            yield break;
        }

        AbstractDataRemovalManager.blockUI();
        yield return new WaitForEndOfFrame();

        // waiting for ServerCurrencyStatisticsManager can be inited and data may be received from the server
        float ttl = Time.realtimeSinceStartup + 15f;
        while (ServerCurrencyStatisticsManager.Instance == null && Time.realtimeSinceStartup < ttl)
            yield return Useful.WaitForRealSeconds(0.05f);

        if (ServerCurrencyStatisticsManager.Instance == null)
        {
            if (debug)
                Debug.Log("DATA_REQUEST: ServerCurrencyStatisticsManager is not inited");

            AbstractDataRemovalManager.unblockUI();
            callback(null);
            yield break;
        }

        UserPersonalData data = null;
        // The inner request has its own 10-second timeout, but the outer loop also stops at the
        // shared deadline, so time spent waiting for the manager shortens the time left for the
        // request.
        IEnumerator<UserPersonalData> request = RequestPersonalData(TimeSpan.FromSeconds(10.0));
        while (request.MoveNext() && Time.realtimeSinceStartup < ttl)
        {
            data = request.Current;
            yield return null;
        }

        AbstractDataRemovalManager.unblockUI();
        callback(data);
    }

    private static IEnumerator<UserPersonalData> RequestPersonalData(TimeSpan timeout)
    {
        byte[] requestContent = new byte[] { (byte)OperationType.PersonalDataRequest };
        IEnumerator<byte[]> request = ServerConnection.Request(requestContent, timeout);
        byte[] responseContent = null;

        // The first yield comes before any request step, so the caller's data stays null until a
        // response is deserialized.
        yield return null;
        while (request.MoveNext())
        {
            responseContent = request.Current;
            yield return null;
        }

        // With no response bytes the enumerator ends without yielding data, which leaves the
        // caller's data null.
        if (responseContent == null)
            yield break;

        UserPersonalData personalData = new UserPersonalData();
        using (MemoryStream stream = new MemoryStream(responseContent))
        using (BinaryReader reader = new BinaryReader(stream))
        {
            personalData.Deserialize(reader);
            yield return personalData;
        }
    }
}
