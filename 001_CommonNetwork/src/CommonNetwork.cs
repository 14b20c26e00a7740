using System;
using System.IO;
using UnityEngine;
using System.Security.Cryptography;

namespace CommonNetwork
{
    [Serializable]
    public enum LoginResultType : byte
    {
        Success,
        LoginTimeExpired,
        WrongOperationType,
        WrongClientVersion,
        WrongProtocolVersion,
        WrongUdid,
        ServerInternalError,
    }

    [Serializable]
    public enum GameModes : byte
    {
        NONE,
        STORY,
        SURVIVAL,
        ADVENTURE,
        STORY2,
        SURVIVAL2,
        TUTORIAL
    }

    /// <summary>
    /// Each value is the byte sent on the wire, and client and server must agree on every number;
    /// there is no member for 1.
    /// </summary>
    public enum OperationType : byte
	{
		Undefined = 0,
		AskLogin = 2,
		Login = 3,
		AskAction = 4,
		ActionSelect = 5,
		Disconnect = 6,
		ActionSuccess = 7,
        UpdateFiles = 8,
        UpdateFilesResp = 9,
        SaveFile = 10,
        AddPoints = 11,
        AddPointsResp = 12,
        CheckConnection = 13,
        Error = 14,
        Response = 15,
        CheatherNote = 16,
        PurchaseStatistics = 17,
        CurrencyCorrection = 18,
        CurrencyStatictics = 19,
        DownloadSave = 20,
        UploadGameConfigs = 21,
		ServerTime = 22,
		GameEventsSchedule = 23,
		GameEventCfg = 24,
		CustomFile = 25,
		SetLoginName = 26,
		CheckLoginName = 27,
		GetLoginName = 28,
		RatingStat = 29,
        Leaderboard = 30,
		Iap = 31,
		AntiCheat = 32,
		CfgFilesList = 33,
        RestorePurchases = 34,
		ClientValidationStatusSet = 35,
		PersonalDataRequest = 36,
		PersonalDataRemoval = 37
    } 

	/// <summary>
	/// Stored as a single byte, so any new member must stay within 0 to 255.
	/// </summary>
	public enum PacketType : byte
    {
        Event = 0,
        Post = 1,
        Request = 2,
        Response = 3,
    }

	/// <summary>
	/// Deserialize must read fields in exactly the order Serialize wrote them, since the binary
	/// stream carries no field names.
	/// </summary>
	public interface ISerializable
	{
		void Serialize(BinaryWriter writer);
		void Deserialize(BinaryReader reader);
	}
}
