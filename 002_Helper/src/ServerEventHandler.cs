/*
 * Routes messages the server pushes. It reads the operation byte at the start of each message and
 * raises the matching static event with the same reader, now positioned just after that byte, so
 * handlers read only the payload. Operation types without a case are logged and ignored.
 */
using System;
using System.IO;
using CommonNetwork;
using UnityEngine;

public class ServerEventHandler
{
    public static event Action<BinaryReader> GameEventsReceived;
    public static event Action<BinaryReader> GameEventCfgReceived;
    public static event Action<BinaryReader> CustomFileReceived;
    public static event Action<BinaryReader> IapReceived;
    public static event Action<BinaryReader> PremShopReceived;
    public static event Action<BinaryReader> CurrencyCorrectionReceived;
    public static event Action<BinaryReader> AntiCheatReceived;

    /// <summary>
    /// Runs once, before the class is first used, so nothing is dispatched until some code touches
    /// ServerEventHandler, for example by subscribing to one of its events.
    /// </summary>
    static ServerEventHandler()
    {
        ServerConnection.ServerEventReceived += OnServerEventReceived;
    }


    private static void OnServerEventReceived(BinaryReader reader)
    {
        // Consumes exactly one byte. All handlers of one event share this reader and its position.
        OperationType opType = (OperationType)reader.ReadByte();
        Debug.Log("ServerEventHandler: received event: " + opType);
        switch (opType)
        {
            case OperationType.CurrencyCorrection:
                if (CurrencyCorrectionReceived != null) CurrencyCorrectionReceived(reader);
                break;

            case OperationType.GameEventsSchedule:
                if (GameEventsReceived != null) GameEventsReceived(reader);
                break;

            case OperationType.GameEventCfg:
                if (GameEventCfgReceived != null) GameEventCfgReceived(reader);
                break;

            case OperationType.CustomFile:
                if (CustomFileReceived != null) CustomFileReceived(reader);
                break;

            case OperationType.Iap:
                if (IapReceived != null) IapReceived(reader);
                break;

            case OperationType.AntiCheat:
                if (AntiCheatReceived != null) AntiCheatReceived(reader);
                break;
        }
    }
}
