/*
 * Erases the player's game data as a coroutine and reports success or failure through the
 * callback. First it checks the network and waits up to 15 real seconds for
 * ServerCurrencyStatisticsManager. It then moves the saves into a backup, asks the server to
 * remove the data, and only after that resets the global save and store balances. A failure after
 * the backup exists restores it through onFail, which also unblocks the UI. On success the backup
 * is deleted, the connection is closed and the stored server user id is cleared.
 * RequestDataRemoval yields false while it waits and yields the server's boolean reply once that
 * reply is read.
 */
using CommonNetwork;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class GameDataRemovalManager : AbstractDataRemovalManager
{
    private const string _logHeader = "DATA_REMOVAL: ";

    public GameDataRemovalManager()
    {
    }

    public static IEnumerator RemoveGameData(Action<bool> callback, bool debug = false)
    {
        if (!NativePlugin.IsNetworkAvailable())
        {
            if (debug)
                Debug.Log("DATA_REMOVAL: network is not available");
            callback(false);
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
                Debug.Log("DATA_REMOVAL: ServerCurrencyStatisticsManager is not inited");

            AbstractDataRemovalManager.unblockUI();
            callback(false);
            yield break;
        }

        try
        {
            AbstractDataRemovalManager.backupSaves();
        }
        catch (Exception exc)
        {
            if (debug)
                Debug.LogError("DATA_REMOVAL: backup save error");
            Debug.LogException(exc);

            AbstractDataRemovalManager.unblockUI();
            callback(false);
            yield break;
        }

        // Shared failure path for every step after the backup exists: it puts the saves back,
        // unblocks the UI and reports false.
        Action onFail = () =>
        {
            AbstractDataRemovalManager.restoreSavesBackup();
            AbstractDataRemovalManager.unblockUI();
            callback(false);
        };

        bool wasServerRequestProcessed = false;
        IEnumerator<bool> request = RequestDataRemoval(TimeSpan.FromSeconds(10.0));
        // The deadline set before waiting for the manager also bounds this loop.
        // wasServerRequestProcessed keeps the last value yielded, so it is true only if the
        // server's true reply arrived before the deadline.
        while (request.MoveNext() && Time.realtimeSinceStartup < ttl)
        {
            wasServerRequestProcessed = request.Current;
            yield return null;
        }

        if (!wasServerRequestProcessed)
        {
            if (debug)
                Debug.Log("DATA_REMOVAL: server request has failed");

            onFail();
            yield break;
        }

        try
        {
            AbstractDataRemovalManager.resetGlobalSave(0);
        }
        catch (Exception exc)
        {
            if (debug)
                Debug.LogError("DATA_REMOVAL: reset global save error");
            Debug.LogException(exc);

            onFail();
            yield break;
        }

        // Store balances are zeroed only after the server has confirmed the removal and the global
        // reset has succeeded.
        AbstractDataRemovalManager.resetSOOMLABalance();
        AbstractDataRemovalManager.removeSavesBackup();

        ServerConnection.Disconnect();
        GlobalPlayerData.S.ServerUserId = -1;
        // Saving right after setting the id to -1 makes the cleared id persist beyond this
        // session.
        GlobalPlayerData.S.SaveData();

        AbstractDataRemovalManager.unblockUI();
        callback(true);
    }

    private static IEnumerator<bool> RequestDataRemoval(TimeSpan timeout)
    {
        byte[] requestContent = new byte[] { (byte)OperationType.PersonalDataRemoval };
        IEnumerator<byte[]> request = ServerConnection.Request(requestContent, timeout);
        byte[] responseContent = null;

        // Yields false once before stepping the request, so the caller always receives a value
        // before any response exists.
        yield return false;
        while (request.MoveNext())
        {
            responseContent = request.Current;
            yield return false;
        }

        // A null response ends the sequence without a true value, so the caller treats the removal
        // as failed.
        if (responseContent == null)
            yield break;

        using (MemoryStream stream = new MemoryStream(responseContent))
        using (BinaryReader reader = new BinaryReader(stream))
        {
            // The reply's first byte is read as a boolean, where any nonzero byte means true.
            yield return reader.ReadBoolean();
        }
    }
}
