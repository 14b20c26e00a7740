/*
 * Extension helpers for Unity coroutines: ContinueWith yields every item unchanged and then runs a
 * callback, and On starts an enumerator on a given MonoBehaviour.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class CoroutineExtensions
{
	public static IEnumerator ContinueWith(this IEnumerator enumerator, Action action)
	{
		while (enumerator.MoveNext())
		{
			yield return enumerator.Current;
		}
		if (action != null)
		{
			action();
		}
	}

	/// <summary>
	/// The callback receives the last yielded item, or default(T) if the enumerator yielded
	/// nothing.
	/// </summary>
	public static IEnumerator<T> ContinueWith<T>(this IEnumerator<T> enumerator, Action<T> action)
	{
		T c = default(T);
		while (enumerator.MoveNext())
		{
			yield return c = enumerator.Current;
		}
		if (action != null)
		{
			action(c);
		}
	}

	public static void On(this IEnumerator enumerator, MonoBehaviour carrier)
	{
		carrier.StartCoroutine(enumerator);
	}
}
