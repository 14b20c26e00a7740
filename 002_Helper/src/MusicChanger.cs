/*
 * Plays background music chosen by the current game hour. Each frame, Update checks whether the
 * previous track's time is up, takes the first MusicSlot whose hour range contains the hour, and
 * draws one of its clips at random in proportion to the clip weights. The next change is scheduled
 * after that clip's length plus its playDelay. When nothing can be played, the source is stopped
 * and the next try comes after DefaultLength.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ClipWithWeight
{
    public AudioClip Clip;
    public float weight = 1.0f;
    public float playDelay = 0.0f;
}

[Serializable]
public class MusicSlot
{
    public int hourFrom = 0;
    public int hourTo = 23;
    [NonSerialized, HideInInspector]
    public float sumWeight = -1.0f;
    public List<ClipWithWeight> PossibleClips = new List<ClipWithWeight>();
}

public class MusicChanger : MonoBehaviour 
{
    public AudioSource Source;
    public List<MusicSlot> AllSlots = new List<MusicSlot>();

    public float DefaultLength = 30.0f;
    public float StartupDelay = 5.0f;
    private float MusicChangeTime = -1.0f;

    public static MusicChanger Instance = null;

    MusicSlot GetBestSlot(int time)
    {
        for (int i = 0; i < AllSlots.Count; i++)
        {
            MusicSlot slot = AllSlots[i];
            // hourTo is exclusive, so the defaults 0 and 23 match hours 0 to 22; a slot with
            // hourFrom above hourTo wraps past midnight, so 22 to 6 matches 23 and 3 but not 6.
            // The first matching slot in list order wins.
            if (    ( slot.hourFrom <= time && time < slot.hourTo) ||
                    ( slot.hourFrom > slot.hourTo && ( time >= slot.hourFrom || time < slot.hourTo ) )    )
            {
                return slot;
            }
        }

        return null;
    }

    AudioClip SelectMusic(MusicSlot slot, out float length)
    {
        length = DefaultLength;

        if(slot == null || slot.PossibleClips == null || slot.PossibleClips.Count == 0)
        {
            return null;
        }

        if(slot.sumWeight <= 0.0f)
        {
            slot.sumWeight = 0.0f;
            for (int i = 0; i < slot.PossibleClips.Count; i++)
            {
                slot.sumWeight += slot.PossibleClips[i].weight;
            }

            if(slot.sumWeight <= 0.0f)
            {
                Debug.LogError("Only zero weights present in music slot");
                return null;
            }
        }

        int N = slot.PossibleClips.Count;

        float selection = UnityEngine.Random.value;
        for (int i = 0; i < N; i++)
        {
            ClipWithWeight cw = slot.PossibleClips[i];
            // Subtracts each clip's share of the total until the draw is used up: with weights 1
            // and 3 and a draw of 0.5, the first step leaves 0.25 and the second leaves -0.5, so
            // the second clip is picked. The last clip is taken regardless, so float rounding
            // cannot leave no clip chosen.
            selection -= cw.weight / slot.sumWeight;
            if (selection <= 0.0f || i == N-1)
            {
                length = cw.playDelay + cw.Clip.length;
                return cw.Clip;
            }
        }

        return null;
    }

    void Awake()
    {
        Instance = this;

        if (Source != null)
        {
            // Settings keep the volume as a percent, so 80 becomes 0.8.
            Instance.Source.volume = GlobalPlayerData.S.Settings.AmbientVolumePercent / 100f;
        }
    }

	// Use this for initialization
	void Start () 
    {
	    if(Source == null || AllSlots == null || AllSlots.Count == 0)
	    {
            Debug.LogError("Sound mixer used without any music in it or without audio source attached");
	        enabled = false;
            return;
	    }

        // The first track starts StartupDelay seconds after Start.
        MusicChangeTime = Time.time + StartupDelay;
	}
	
    void OnDestroy()
    {
        Instance = null;
    }

	// Update is called once per frame
	void Update () 
    {
	    if(MusicChangeTime < Time.time)
	    {
            float musicLength = 0.0f;
	        int curHour = DayController.S.CurrentHour;
            AudioClip newClip = SelectMusic(GetBestSlot(curHour), out musicLength);
	        if(newClip != null)
	        {
                Source.PlayOneShot(newClip);
	        }
            else
	        {
                Source.Stop();
	        }

            MusicChangeTime = Time.time + musicLength;

	    }
	}
}
