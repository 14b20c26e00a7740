/*
 * Interfaces for scheduled game events. Each event has an Id, a GameEventScheduleState and the
 * time left until its next state. StateChanged passes the event itself along with the new state.
 * IGameEvent adds a type, and the four derived interfaces add banners, read-only lists of string
 * and uint pairs for rewards, kills or gathering, or shop product data.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

/// <summary>
/// Stored as a byte: Wait is 0, Active is 1 and Finish is 2.
/// </summary>
public enum GameEventScheduleState : byte
{
  Wait,
  Active,
  Finish,
}

public interface IGameEventScheduling
{
  event Action<IGameEventScheduling, GameEventScheduleState> StateChanged;

  string Id { get; }

  GameEventScheduleState ScheduleState { get; }

  TimeSpan ToNextState { get; }
}

public interface IGameEvent : IGameEventScheduling
{
  CommonNetwork.GameEventType Type { get; }
}

public interface IDailyMaraphone : IGameEvent, IGameEventScheduling
{
  string Banner { get; }

  ReadOnlyCollection<KeyValuePair<string, uint>> Reward { get; }

  ushort DaysCount { get; }

  /// <summary>
  /// Indexer that returns the reward list for the given day number.
  /// </summary>
  ReadOnlyCollection<KeyValuePair<string, uint>> this[ushort dayNo] { get; }
}

public interface IPersonalEvent : IGameEvent, IGameEventScheduling
{
  string Banner { get; }

  ReadOnlyCollection<KeyValuePair<string, uint>> Kill { get; }

  ReadOnlyCollection<KeyValuePair<string, uint>> Gather { get; }

  ReadOnlyCollection<KeyValuePair<string, uint>> Reward { get; }
}

public interface IRateGameAction : IGameEvent, IGameEventScheduling
{
  string Banner { get; }

  ReadOnlyCollection<KeyValuePair<string, uint>> Reward { get; }
}

public interface IShopAction : IGameEvent, IGameEventScheduling
{
  string ProductId { get; }

  uint NewAmount { get; }

  bool IsVisible { get; }

  ReadOnlyCollection<KeyValuePair<string, uint>> AdditionalItems { get; }
}
