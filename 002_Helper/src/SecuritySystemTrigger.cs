/*
 * An alarm zone made of a main trigger and optional child triggers. It activates when the player
 * enters while the linked quest is active, or when LinkedQuestID is -1. It then starts a countdown
 * of ActivationTime seconds, plays its audio and becomes the static ActiveSecuritySystem; leaving
 * the main trigger with no child occupied stops it. Children forward player enter and exit events
 * to their parent, which counts them. A playerDeathTime of 0 means inactive.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

public class SecuritySystemChildTrigger : CachedMonoBehaviour
{
	public SecuritySystemTrigger Parent { get; set; }

	private void OnTriggerEnter(Collider col)
	{
		if (col.gameObject.layer != Layers.PlayerLayerIndex)
		{
			return;
		}
		Parent.OnPlayerEnteredChild();
	}
	
	private void OnTriggerExit(Collider col)
	{
		if (col.gameObject.layer != Layers.PlayerLayerIndex)
		{
			return;
		}
		Parent.OnPlayerLeftChild();
	}
}

public class SecuritySystemTrigger : CachedMonoBehaviour
{
    // Properties
    [HideInInspector]
	[SerializeField]
	public float ActivationTime = 300f;

	[HideInInspector]
	[SerializeField]
	public int LinkedQuestID = -1;

    // Fields
    private AudioSource audioSource;

	/// <summary>
	/// Seconds left until playerDeathTime; meaningful only while the alarm is active.
	/// </summary>
	public float TTL
	{
		get
		{
			return this.playerDeathTime - Time.time;
		}
	}

    // Methods
    private void Awake()
	{
		// Falls back to an AudioSource on a child when this object has none.
		this.audioSource = base.audio;
		if (this.audioSource == null)
		{
			this.audioSource = base.GetComponentInChildren<AudioSource>();
		}
		for (int i = 0; i < this.Children.Length; i++)
		{
			this.Children[i].Parent = this;
		}
	}

	public void OnDestroy()
	{
		if (SecuritySystemTrigger.ActiveSecuritySystem == this)
		{
			SecuritySystemTrigger.ActiveSecuritySystem = null;
		}
	}

	private void Update()
	{
		// An active alarm is turned off once its linked quest is no longer active.
		if (this.playerDeathTime != 0f && this.LinkedQuestID != -1 && !GameClient.player.PlayerData.IsQuestActive(this.LinkedQuestID))
		{
			this.deactivate();
		}
	}
	
	/// <summary>
	/// Moves the deadline earlier: 120 s left and a 50 s skip leave 70 s.
	/// </summary>
	public void OnTimeSkipped(float seconds)
	{
		this.playerDeathTime -= seconds;
	}

	public void OnPlayerEnteredChild()
	{
		// Each child entry calls activate while the player is not in the main trigger, which
		// restarts the countdown.
		this.activeChilrenCount++;
		if (!this.bEntered && this.activeChilrenCount > 0)
		{
			this.activate();
		}
	}

	public void OnPlayerLeftChild()
	{
		this.activeChilrenCount--;
		if (!this.bEntered && this.activeChilrenCount <= 0)
		{
			this.deactivate();
		}
	}

	private void OnTriggerEnter(Collider col)
	{
		if (this.bEntered)
		{
			return;
		}
		if (col.gameObject.layer != Layers.PlayerLayerIndex)
		{
			return;
		}
		if (this.LinkedQuestID != -1 && !GameClient.player.PlayerData.IsQuestActive(this.LinkedQuestID))
		{
			return;
		}
		this.bEntered = true;
		// An alarm already counting down from a child entry is not restarted.
		if (this.playerDeathTime == 0f)
		{
			this.activate();
		}
	}

	private void OnTriggerStay(Collider col)
	{
		// Mirrors OnTriggerEnter, so a player already inside when the linked quest becomes active
		// is still caught.
		if (this.bEntered)
		{
			return;
		}
		if (col.gameObject.layer != Layers.PlayerLayerIndex)
		{
			return;
		}
		if (this.LinkedQuestID != -1 && !GameClient.player.PlayerData.IsQuestActive(this.LinkedQuestID))
		{
			return;
		}
		this.bEntered = true;
		if (this.playerDeathTime == 0f)
		{
			this.activate();
		}
	}

	private void OnTriggerExit(Collider col)
	{
		if (!this.bEntered)
		{
			return;
		}
		if (col.gameObject.layer != Layers.PlayerLayerIndex)
		{
			return;
		}
		this.bEntered = false;
		// Child triggers that are still occupied keep the alarm running.
		if (this.activeChilrenCount <= 0)
		{
			this.deactivate();
		}
	}

	private void activate()
	{
		this.playerDeathTime = Time.time + this.ActivationTime;
		SecuritySystemTrigger.ActiveSecuritySystem = this;
		if (this.audioSource != null)
		{
			this.audioSource.Play();
		}
	}

	private void deactivate()
	{
		this.playerDeathTime = 0f;
		SecuritySystemTrigger.ActiveSecuritySystem = null;
		if (this.audioSource != null)
		{
			this.audioSource.Stop();
		}
	}
	
   /// <summary>
   /// Holds one alarm at a time; activate and deactivate overwrite it.
   /// </summary>
   public static SecuritySystemTrigger ActiveSecuritySystem = null;

   private float playerDeathTime;

   public SecuritySystemChildTrigger[] Children = new SecuritySystemChildTrigger[0];
   private int activeChilrenCount;

   private bool bEntered;
}
