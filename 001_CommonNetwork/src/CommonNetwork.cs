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
        TUTORIAL,
        TOWN_EVENT,
        HARDCORE,
        BATTLE,
        ClusterBattle,
        HORDE,
        DEATHMATCH,
        TRIAL,
        TOWER_DEFENSE,
        PRIMORDIAL,
        QuestAssault,
        GameAdvanced,
        GameMultiplayer,
        CasualGameMode,
        Arena,
        SINGLE_PLAYER,
        SINGLE_PLAYER_CUSTOMGAME_SPAWN,
        SINGLE_PLAYER_CUSTOMGAME_STORY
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
    /// Currencies as sent on the wire (one byte).
    /// </summary>
    public enum CurrencyType : byte
    {
        NONE,
        CRYSTALS,
        GOLD_TOKENS,
        SKILL_POINTS,
        AD,
        REAL_MONEY,
        DISPLAY
    }

    /// <summary>
    /// Why a balance changed, as sent on the wire (one byte).
    /// </summary>
    public enum CurrencyChangeReason : byte
    {
        UNKNOWN,
        Purchase,
        IAPPurchase,
        IAPRefund,
        IAPCrossCurrencyPurchase,
        Refund,
        BalanceSync,
        DAY_BONUS,
        CONTINUE,
        BOOK_SPEED_UP,
        StoryGameFinish,
        Sleept_Time_Recovery,
        GAME_AD_OFFER_COMPLETE,
        SYSTEM_COMPENSATION,
        SkillTreeUnlock,
        QuestComplete,
        AwardForLevelup,
        CheatsDebug
    }

    /// <summary>
    /// The client's licence status, as sent on the wire (one byte). WAITING is the value of a new save.
    /// </summary>
    public enum ClientValidationStatus : byte
    {
        WAITING,
        VALID,
        COMPROMISED,
        VALIDATED,
        LICENSE_WRONG
    }

    /// <summary>
    /// State of a socket session.
    /// </summary>
    public enum ConnectionState
    {
        None,
        Connected,
        Disconnecting,
        Disconnected
    }

    /// <summary>
    /// First byte of a game event config; selects the config class that follows.
    /// </summary>
    public enum GameEventType : byte
    {
        Shop,
        Personal,
        DailyMaraphone,
        RateGame
    }

    /// <summary>
    /// First byte of an entry of the events schedule: ServerState is followed by the id of an event to
    /// remove, Start and ChangeState by an EventTiming.
    /// </summary>
    public enum EventSchedulingType : byte
    {
        ServerState,
        Start,
        ChangeState
    }

    /// <summary>
    /// What the server says of a custom file: keep the cached copy, add the bytes that follow, or remove it.
    /// </summary>
    public enum FileAction : byte
    {
        Keep,
        Add,
        Remove
    }

    /// <summary>
    /// Result of a connectivity check: no network, a network, or the game server reached.
    /// </summary>
    public enum ConnectivityTypes
    {
        NONE,
        CONNECTED,
        SERVER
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
