/*
 * Keeps a static, id-keyed registry of server-scheduled game events of four kinds (ShopAction,
 * PersonalEvent, Maraphone, RateGame) and reports every change through the static Added, Changed
 * and Removed events. When server time becomes synced, a coroutine asks the server for the
 * schedule. Each timing entry then removes an event, reschedules a known one, or, for an unknown
 * id, requests its config so AddNew can build the matching subclass. Config pushes go to
 * ChangeExisting(BinaryReader), which refreshes a registered event's content. A frame Update
 * recomputes every event's Wait/Active/Finish state once per _updatePeriod seconds.
 */
using CommonNetwork;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class GameEventManager : SingletoneNetworkController
{
	/// <summary>
	/// Base for all events: holds the timing (start, duration, optional repeate) and derives the
	/// schedule state and the time of the next state change from ServerTime.Now.
	/// </summary>
	private abstract class GameEvent : IGameEvent, IGameEventScheduling
	{
		private GameEventScheduleState _state = GameEventScheduleState.Finish;

		private DateTime _nextStateIn;

		public string Id
		{
			get;
			set;
		}

		public abstract GameEventType Type
		{
			get;
		}

		public TimeSpan duration;

		public TimeSpan? repeate;

		public DateTime start;

		public GameEventScheduleState ScheduleState
		{
			get
			{
				return _state;
			}
			set
			{
				if (_state != value)
				{
					GameEventScheduleState oldState = _state;
					_state = value;
					if (this.StateChanged != null)
					{
						this.StateChanged(this, oldState);
					}
				}
			}
		}

		/// <summary>
		/// Goes negative once _nextStateIn has passed, until the next Update. In the Finish state
		/// it measures up to DateTime.MaxValue.
		/// </summary>
		public TimeSpan ToNextState => _nextStateIn - ServerTime.Now;

		public event Action<IGameEventScheduling, GameEventScheduleState> StateChanged;

		/// <summary>
		/// Init writes _state directly, so the first state is set without raising StateChanged.
		/// Update goes through ScheduleState, which raises StateChanged only on a real change and
		/// passes the old state.
		/// </summary>
		public void Init()
		{
			Update(delegate(GameEventScheduleState s)
			{
				_state = s;
			});
		}

		public void Update()
		{
			Update(delegate(GameEventScheduleState s)
			{
				ScheduleState = s;
			});
		}

		/// <summary>
		/// Example with start 10:00, duration 1h, repeate 2h. At 9:00 the state is Wait until
		/// 10:00, and at 10:30 it is Active until 11:00. At 14:30 fromStart is 4.5h and the cycle
		/// is 3h, so the position is 1.5h. That is past the 1h active window, so the state is Wait
		/// until 14:30 + (3h − 1.5h) = 16:00.
		/// </summary>
		private void Update(Action<GameEventScheduleState> setState)
		{
			DateTime now = ServerTime.Now;
			if (now < start)
			{
				_nextStateIn = start;
				setState(GameEventScheduleState.Wait);
			}
			else if (now < start + duration)
			{
				_nextStateIn = start + duration;
				setState(GameEventScheduleState.Active);
			}
			else if (!repeate.HasValue)
			{
				_nextStateIn = DateTime.MaxValue;
				setState(GameEventScheduleState.Finish);
			}
			else
			{
				TimeSpan fromStart = now - start;
				// One cycle is an active window followed by a gap of repeate, so repeate is the
				// pause between windows, not the period.
				TimeSpan unitTime = duration + repeate.Value;
				double time = fromStart.TotalSeconds % unitTime.TotalSeconds ;
				TimeSpan timeSpan = TimeSpan.FromSeconds(time);
				if (timeSpan < duration)
				{
					_nextStateIn = now + (duration - timeSpan);
					setState(GameEventScheduleState.Active);
				}
				else
				{
					_nextStateIn = now + (duration + repeate.Value - timeSpan);
					setState(GameEventScheduleState.Wait);
				}

			}
		}
	}

	private class ShopAction : GameEvent, IShopAction, IGameEvent, IGameEventScheduling
	{
		public override GameEventType Type => GameEventType.Shop;

		public string ProductId
		{
			get;
			set;
		}

		public uint NewAmount
		{
			get;
			set;
		}

		public bool IsVisible
		{
			get;
			set;
		}

		public System.Collections.ObjectModel.ReadOnlyCollection<KeyValuePair<string, uint>> AdditionalItems
		{
			get;
			set;
		}

		public void Change(ShopActionConfigData data)
		{
			NewAmount = data.newAmount;
			ProductId = data.productId;
			IsVisible = data.isVisible;
			// ToArray copies the items, so the read-only collection is a snapshot and later edits
			// to the config data's list do not show through it.
			AdditionalItems = new System.Collections.ObjectModel.ReadOnlyCollection<KeyValuePair<string, uint>>(data.additionalItems.ToArray());
			Debug.Log($"GameEventManager.ShopAction.Change: id: {Id}");
		}
	}

	private class PersonalEvent : GameEvent, IPersonalEvent, IGameEvent, IGameEventScheduling
	{
		public override GameEventType Type => GameEventType.Personal;

		public string Banner
		{
			get;
			set;
		}

		public System.Collections.ObjectModel.ReadOnlyCollection<KeyValuePair<string, uint>> Gather
		{
			get;
			set;
		}

		public System.Collections.ObjectModel.ReadOnlyCollection<KeyValuePair<string, uint>> Kill
		{
			get;
			set;
		}

		public System.Collections.ObjectModel.ReadOnlyCollection<KeyValuePair<string, uint>> Reward
		{
			get;
			set;
		}

		public void Change(PersonalEventConfigData data)
		{
			Banner = data.banner;
			Kill = new System.Collections.ObjectModel.ReadOnlyCollection<KeyValuePair<string, uint>>(data.kill.ToArray());
			Gather = new System.Collections.ObjectModel.ReadOnlyCollection<KeyValuePair<string, uint>>(data.gather.ToArray());
			Reward = new System.Collections.ObjectModel.ReadOnlyCollection<KeyValuePair<string, uint>>(data.reward.ToArray());
		}
	}

	private class Maraphone : GameEvent, IDailyMaraphone, IGameEvent, IGameEventScheduling
	{
		/// <summary>
		/// Day number to that day's items; the indexer returns null for a day with no entry.
		/// </summary>
		private readonly Dictionary<ushort, System.Collections.ObjectModel.ReadOnlyCollection<KeyValuePair<string, uint>>> _days = new Dictionary<ushort, System.Collections.ObjectModel.ReadOnlyCollection<KeyValuePair<string, uint>>>();

		public System.Collections.ObjectModel.ReadOnlyCollection<KeyValuePair<string, uint>> this[ushort dayNo]
		{
			get
			{
				System.Collections.ObjectModel.ReadOnlyCollection<KeyValuePair<string, uint>> res = null;
				_days.TryGetValue(dayNo, out res);
				return res;
			}
		}

		public override GameEventType Type => GameEventType.DailyMaraphone;

		public string Banner
		{
			get;
			set;
		}

		public ushort DaysCount
		{
			get;
			set;
		}

		public System.Collections.ObjectModel.ReadOnlyCollection<KeyValuePair<string, uint>> Reward
		{
			get;
			set;
		}

		public void Change(DailyMaraphoneConfigData data)
		{
			Banner = data.banner;
			Reward = new System.Collections.ObjectModel.ReadOnlyCollection<KeyValuePair<string, uint>>(data.rewards.ToList());
			// This counts the entries, not the highest day number, so gaps in the numbering make
			// the two differ. The cast keeps only the low 16 bits of the count.
			DaysCount = (ushort)data.days.Count;
			_days.Clear();
			foreach (KeyValuePair<ushort, IDictionary<string, uint>> keyValuePair in data.days)
			{
				_days[keyValuePair.Key] = new System.Collections.ObjectModel.ReadOnlyCollection<KeyValuePair<string, uint>>(keyValuePair.Value.ToList());
			}
		}
	}

	private class RateGame : GameEvent, IRateGameAction, IGameEvent, IGameEventScheduling
	{
		public string Banner
		{
			get;
			set;
		}

		public System.Collections.ObjectModel.ReadOnlyCollection<KeyValuePair<string, uint>> Reward
		{
			get;
			set;
		}

		public override GameEventType Type => GameEventType.RateGame;

		public void Change(RateGameActionConfigData data)
		{
			Banner = data.banner;
			Reward = new System.Collections.ObjectModel.ReadOnlyCollection<KeyValuePair<string, uint>>(data.reward.ToList());
		}
	}

	[SerializeField]
	private float _updatePeriod = 1f;

	/// <summary>
	/// Static so the static server handlers and the Events enumeration share one registry
	/// regardless of which instance exists.
	/// </summary>
	private static readonly Dictionary<string, GameEvent> _events = new Dictionary<string, GameEvent>();

	/// <summary>
	/// Deadline on the Time.realtimeSinceStartup clock. It starts at 0, so the first Update
	/// refreshes at once.
	/// </summary>
	private float updateTime;

	public static IEnumerable<IGameEvent> Events
	{
		get
		{
			foreach (KeyValuePair<string, GameEvent> pair in _events)
			{
				yield return pair.Value;
			}
		}
	}

	public static event Action<IGameEvent> Added;

	public static event Action<IGameEvent> Changed;

	public static event Action<IGameEvent> Removed;

	/// <summary>
	/// Runs once before the type's first use, so server pushes are handled from then on even while
	/// no instance is alive.
	/// </summary>
	static GameEventManager()
	{
		ServerEventHandler.GameEventsReceived += OnGameEventTimingsReceived;
		ServerEventHandler.GameEventCfgReceived += OnGameEventCfgReceived;
	}

	/// <summary>
	/// An unknown id does nothing. Removed is raised after the entry is already gone from the
	/// registry.
	/// </summary>
	private static void Remove(string toRemove)
	{
		if (_events.TryGetValue(toRemove, out GameEvent @event))
		{
			_events.Remove(toRemove);
			if (GameEventManager.Removed != null)
			{
				GameEventManager.Removed(@event);
			}
		}
	}

	/// <summary>
	/// Reads a type byte, then that type's config from the same reader, and applies the timing
	/// before the content. An unrecognised type byte adds nothing.
	/// </summary>
	private static void AddNew(EventTiming timing, BinaryReader reader)
	{
		Action<GameEvent> initEvent = delegate(GameEvent evt)
		{
			evt.Id = timing.id;
			evt.duration = timing.duration;
			evt.repeate = timing.repeateInterval;
			evt.start = timing.start;
			evt.Init();
		};
		// Registers and announces the event only when the banner step succeeded. On false the
		// built event is dropped, and a later timing entry for that id will request its config
		// again.
		Action<bool, GameEvent> onBannerRequestFinished = delegate (bool result, GameEvent evt)
		{
			if (result)
			{
				_events[evt.Id] = evt;
				if (GameEventManager.Added != null)
				{
					GameEventManager.Added(evt);
				}
			}
		};
		GameEventType type = (GameEventType)reader.ReadByte();
		switch (type)
		{
			case GameEventType.Shop:
				{
					ShopActionConfigData obj2 = new ShopActionConfigData().DeserializeWith(reader);
					ShopAction newEvent = new ShopAction();
					initEvent(newEvent);
					newEvent.Change(obj2);

					// Shop events carry no banner, so they are registered at once.
					_events[timing.id] = newEvent;
					if (GameEventManager.Added != null)
					{
						GameEventManager.Added(newEvent);
					}
					break;
				}
			case GameEventType.Personal:
				{
					PersonalEventConfigData obj = new PersonalEventConfigData().DeserializeWith(reader);
					PersonalEvent personalEvent = new PersonalEvent();
					initEvent(personalEvent);
					personalEvent.Change(obj);
					// With no banner there is nothing to fetch, so registration happens
					// synchronously.
					if (string.IsNullOrEmpty(obj.banner) == true)
					{
						onBannerRequestFinished(true, personalEvent);
						break;
					}
					// The download runs as a coroutine on the object returned by
					// OfType<GameEventManager>(), and its bool result decides whether the event is
					// registered.
					CoroutineExtensions.On(CustomFilesManager.RequestFile(obj.banner, false).ContinueWith(delegate (bool res)
					{
						onBannerRequestFinished(res, personalEvent);
					}), OfType<GameEventManager>());
					break;
				}
			case GameEventType.DailyMaraphone:
				{
					DailyMaraphoneConfigData obj = new DailyMaraphoneConfigData().DeserializeWith(reader);
					Maraphone maraphone = new Maraphone();
					initEvent(maraphone);
					maraphone.Change(obj);
					if (string.IsNullOrEmpty(obj.banner) == true)
					{
						onBannerRequestFinished(true, maraphone);
						break;
					}
					CoroutineExtensions.On(CustomFilesManager.RequestFile(obj.banner, false).ContinueWith(delegate (bool res)
					{
						onBannerRequestFinished(res, maraphone);
					}), OfType<GameEventManager>());
					break;
				}
			case GameEventType.RateGame:
				{
					RateGameActionConfigData obj = new RateGameActionConfigData().DeserializeWith(reader);
					RateGame rateGame = new RateGame();
					initEvent(rateGame);
					rateGame.Change(obj);
					if (string.IsNullOrEmpty(obj.banner) == true)
					{
						onBannerRequestFinished(true, rateGame);
						break;
					}
					CoroutineExtensions.On(CustomFilesManager.RequestFile(obj.banner, false).ContinueWith(delegate (bool res)
					{
						onBannerRequestFinished(res, rateGame);
					}), OfType<GameEventManager>());
					break;
				}
		}
	}

	/// <summary>
	/// Applies a pushed config to an already registered event of the same subclass; ids not in the
	/// registry, or registered with a different subclass, are read and ignored.
	/// </summary>
	private static void ChangeExisting(BinaryReader reader)
	{
		Func<string, GameEvent> getEvent = (string id) =>
		{
			GameEvent evt = null;
			_events.TryGetValue(id, out evt);
			return evt;
		};
		// For bannered types, Changed fires at once when the event has no banner, else only after a
		// successful download. The new data is already applied even if the download fails.
		Action<bool, GameEvent> onBannerRequestfinished = delegate (bool result, GameEvent evt)
		{
			if (result == true && GameEventManager.Changed != null)
			{
				GameEventManager.Changed(evt);
			}
		};
		// Used only for Shop, which raises Changed immediately because it has no banner.
		Action<GameEvent> postProcess = delegate (GameEvent evt)
		{
			if (GameEventManager.Changed != null)
			{
				GameEventManager.Changed(evt);
			}
		};
		GameEventType type = (GameEventType)reader.ReadByte();
		switch (type)
		{
			case GameEventType.Shop:
				{
					ShopActionConfigData obj = new ShopActionConfigData().DeserializeWith(reader);
					var changingEvent = getEvent(obj.id) as ShopAction;
					if (changingEvent != null)
					{
						changingEvent.Change(obj);
						postProcess(changingEvent);
					}
					break;
				}
			case GameEventType.Personal:
				{
					PersonalEventConfigData obj = new PersonalEventConfigData().DeserializeWith(reader);
					var changingEvent = getEvent(obj.id) as PersonalEvent;
					if (changingEvent == null)
					{
						break;
					}
					changingEvent.Change(obj);
					if (string.IsNullOrEmpty(obj.banner) == true)
					{
						onBannerRequestfinished(true, changingEvent);
						break;
					}
					CoroutineExtensions.On(CustomFilesManager.RequestFile(obj.banner, false).ContinueWith(delegate (bool res)
					{
						onBannerRequestfinished(res, changingEvent);
					}), OfType<GameEventManager>());
					break;
				}
			case GameEventType.DailyMaraphone:
				{
					DailyMaraphoneConfigData obj = new DailyMaraphoneConfigData().DeserializeWith(reader);
					Maraphone changingEvent = getEvent(obj.id) as Maraphone;
					if (changingEvent == null)
					{
						break;
					}
					changingEvent.Change(obj);
					if (string.IsNullOrEmpty(obj.banner) == true)
					{
						onBannerRequestfinished(true, changingEvent);
						break;
					}
					CoroutineExtensions.On(CustomFilesManager.RequestFile(obj.banner, false).ContinueWith(delegate (bool res)
					{
						onBannerRequestfinished(res, changingEvent);
					}), OfType<GameEventManager>());
					break;
				}
			case GameEventType.RateGame:
				{
					RateGameActionConfigData obj = new RateGameActionConfigData().DeserializeWith(reader);
					RateGame changingEvent = getEvent(obj.id) as RateGame;
					if (changingEvent != null)
					{
						changingEvent.Change(obj);
						if (string.IsNullOrEmpty(obj.banner) == true)
						{
							onBannerRequestfinished(true, changingEvent);
							break;
						}
						CoroutineExtensions.On(CustomFilesManager.RequestFile(obj.banner, false).ContinueWith(delegate (bool res)
						{
							onBannerRequestfinished(res, changingEvent);
						}), OfType<GameEventManager>());
					}
					break;
				}
		}
	}

	/// <summary>
	/// For a known id the timing is overwritten and the state recomputed; this may raise
	/// StateChanged before Changed. For an unknown id the config is requested, and AddNew builds
	/// the event from the reply.
	/// </summary>
	private static void ChangeExisting(EventTiming timing)
	{
		if (_events.TryGetValue(timing.id, out GameEvent changingEvent) == true)
		{
			changingEvent.start = timing.start;
			changingEvent.duration = timing.duration;
			changingEvent.repeate = timing.repeateInterval;
			changingEvent.Update();
			if (GameEventManager.Changed != null)
			{
				GameEventManager.Changed(changingEvent);
			}
		}
		else
		{
			byte[] request = null;
			using (MemoryStream stream = new MemoryStream())
			{
				using (BinaryWriter writer = new BinaryWriter(stream))
				{
					// The request is the GameEventCfg operation byte followed by the event id
					// written as a BinaryWriter length-prefixed string.
					writer.Write((byte)OperationType.GameEventCfg);
					writer.Write(timing.id);
					stream.Seek(0, SeekOrigin.Begin);
					request = stream.ToArray();
				}
			}
			Action<byte[]> processResponse = delegate (byte[] content)
			{
				// A null reply adds nothing, so the id stays unknown until another timing entry
				// triggers a new request.
				if (content != null)
				{
					using (MemoryStream stream = new MemoryStream(content))
					{
						using (BinaryReader reader = new BinaryReader(stream))
						{
							AddNew(timing, reader);
						}
					}
				}
			};
			ServerConnection.Request(request, TimeSpan.FromSeconds(10.0), processResponse);
		}
	}

	/// <summary>
	/// The payload is a UInt16 entry count, and each entry is a scheduling-type byte followed by
	/// its own data. ServerState entries carry only an id and remove that event. Start and
	/// ChangeState entries carry an EventTiming and share one path.
	/// </summary>
	private static void OnGameEventTimingsReceived(BinaryReader reader)
	{
		for (ushort num = reader.ReadUInt16(); num > 0; num--)
		{
			EventSchedulingType schType = (EventSchedulingType)reader.ReadByte();
			switch (schType)
			{
				case EventSchedulingType.ServerState:
					Remove(reader.ReadString());
					break;
				case EventSchedulingType.Start:
				case EventSchedulingType.ChangeState:
					ChangeExisting(new EventTiming().DeserializeWith(reader));
					break;
			}
		}
	}

	private static void OnGameEventCfgReceived(BinaryReader reader)
	{
		ChangeExisting(reader);
	}

	/// <summary>
	/// Calling the handler with the current status before subscribing means an already synced clock
	/// still triggers the schedule request.
	/// </summary>
	protected override void AwakeActions()
	{
		OnServerTimeSynck(ServerTime.IsSyncked);
		ServerTime.IsSynckedChanged += OnServerTimeSynck;
	}

	protected override void DestroyActions()
	{
		ServerTime.IsSynckedChanged -= OnServerTimeSynck;
	}

	/// <summary>
	/// Throttles state refreshes to one pass per _updatePeriod seconds of real time, independent of
	/// the frame rate and time scale.
	/// </summary>
	private void Update()
	{
		if (Time.realtimeSinceStartup >= updateTime)
		{
			updateTime = Time.realtimeSinceStartup + _updatePeriod;
			foreach (KeyValuePair<string, GameEvent> pair in _events)
			{
				pair.Value.Update();
			}
		}
	}

	private void OnServerTimeSynck(bool status)
	{
		if (status)
		{
			StartCoroutine(RequestEventsSchedule());
		}
		else
		{
			// Removes through Remove one key at a time so Removed fires for each event. Looping on
			// First avoids changing the dictionary while enumerating it.
			while (_events.Count > 0)
			{
				Remove(_events.First().Key);
			}
		}
	}

	/// <summary>
	/// Advances the request enumerator once per frame and keeps the last value it yielded as the
	/// response. The reply uses the same format as pushed timings, so it goes through
	/// OnGameEventTimingsReceived; a null response changes nothing.
	/// </summary>
	private IEnumerator RequestEventsSchedule()
	{
		IEnumerator<byte[]> request = ServerConnection.Request(new byte[1]
		{
			(byte)OperationType.GameEventsSchedule
		}, TimeSpan.FromSeconds(10.0));
		byte[] response = null;
		while (request.MoveNext())
		{
			response = request.Current;
			yield return null;
		}
		if (response != null)
		{
			using (MemoryStream stream = new MemoryStream(response))
			{
				using (BinaryReader reader = new BinaryReader(stream))
				{
					OnGameEventTimingsReceived(reader);
				}
			}
		}
	}
}
