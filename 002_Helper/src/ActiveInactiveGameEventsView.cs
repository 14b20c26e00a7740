/*
 * Splits the game events of GameEventManager into two static lists by schedule state: events in
 * the Active state go in one list and events in any other state go in the other. The static
 * constructor sorts the events already registered, then follows manager additions and removals and
 * each event's StateChanged. Events move between the lists, and the matching Added or Removed
 * callbacks fire.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class ActiveInactiveGameEventsView
{
	public static readonly List<IGameEvent> 	active = new List<IGameEvent>();
	public static readonly List<IGameEvent>		inactive = new List<IGameEvent>();

	public static	Action<IGameEvent>		ActiveAdded;
	public static	Action<IGameEvent>		InactiveAdded;
	public static	Action<IGameEvent>		ActiveRemoved;
	public static	Action<IGameEvent>		InactiveRemoved;

	static ActiveInactiveGameEventsView()
	{
		foreach (IGameEvent item in GameEventManager.Events)
		{
			OnGameEventAdded(item);
		}

		GameEventManager.Added += OnGameEventAdded;
		GameEventManager.Removed += OnGameEventRemoved;
	}
	
	
	private static void RemoveActive(IGameEvent gameEvent)
	{
		// The callback fires only if the event was really in the list.
		if (active.Remove(gameEvent) && ActiveRemoved != null)
		{
			ActiveRemoved(gameEvent);
		}
	}
	
	private static void RemoveInactive(IGameEvent gameEvent)
	{
		if (inactive.Remove(gameEvent) && InactiveRemoved != null)
		{
			InactiveRemoved(gameEvent);
		}
	}
	
	private static void AddActive(IGameEvent gameEvent)
	{
		if (active.Contains(gameEvent))
			return;
		active.Add(gameEvent);
		if (ActiveAdded != null)
			ActiveAdded(gameEvent);
	}
	
	private static void AddInactive(IGameEvent gameEvent)
	{
		if (inactive.Contains(gameEvent))
			return;
		inactive.Add(gameEvent);
		if (InactiveAdded != null)
			InactiveAdded(gameEvent);
	}

	private static void OnGameEventAdded(IGameEvent scheduling)
	{
		// The handler ignores the state argument and reads ScheduleState, so this call sorts the
		// event by its current state.
		OnGameEventSchedulingStateChanged(scheduling, GameEventScheduleState.Finish);
		scheduling.StateChanged += OnGameEventSchedulingStateChanged;
	}
	
	private static void OnGameEventRemoved(IGameEvent evt)
	{
		// Unsubscribing first keeps later state changes from putting a removed event back.
		evt.StateChanged -= OnGameEventSchedulingStateChanged;
		RemoveActive(evt);
		RemoveInactive(evt);
	}
	
	private static void OnGameEventSchedulingStateChanged(IGameEventScheduling scheduling, GameEventScheduleState state)
	{
		if (scheduling.ScheduleState == GameEventScheduleState.Active)
		{
			// Removing before adding keeps an event out of both lists at once.
			RemoveInactive((IGameEvent)scheduling);
			AddActive((IGameEvent)scheduling);
		}
		else
		{
			RemoveActive((IGameEvent)scheduling);
			AddInactive((IGameEvent)scheduling);
		}
	}
}
