using System;
using System.Collections.Generic;
using UnityEngine;

namespace Debuffs
{
	/// <summary>
	/// The radiation setup of a map with radiation: the virus grade boundaries (ascending) and the
	/// maximum. It follows the player's radiation level and becomes active the first time the
	/// player is irradiated, telling its listeners once.
	/// </summary>
	public class RadiationController : CachedMonoBehaviour
	{
		public static RadiationController Contoroller;

		public List<float> RadiationChangePlaces = new List<float>();
		public float MaxRadiation = 100f;

		[NonSerialized]
		public bool IsActive;

		public event Action OnActivated;

		public float CurrentRadiation
		{
			get { return GameClient.HasPlayer ? GameClient.player.PlayerData.RadiationLevel : 0f; }
		}

		/// <summary>Number of grade boundaries the radiation level has passed.</summary>
		public int GetGrade(float radiation)
		{
			int grade = 0;
			for (int i = 0; i < RadiationChangePlaces.Count; i++)
				if (radiation > RadiationChangePlaces[i])
					grade = i + 1;
			return grade;
		}

		protected virtual void Awake()
		{
			Contoroller = this;
		}

		protected virtual void OnDestroy()
		{
			if (Contoroller == this)
				Contoroller = null;
		}

		protected virtual void Update()
		{
			if (!IsActive && CurrentRadiation > 0f)
			{
				IsActive = true;
				if (OnActivated != null)
					OnActivated();
			}
		}
	}
}
