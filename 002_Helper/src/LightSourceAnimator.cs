/*
 * Shows a light and its particle systems only while the player's horizontal distance lies between
 * MinDistance and MaxDistance, and flickers the light's intensity among IntensityValues while it
 * is shown. Awake fills any unassigned references from this object or its children and caches the
 * squared limits, and Start caches the player transform. Update then compares squared distances
 * every frame and toggles the effects only when visibility changes. Stepping too close can play a
 * warning clip, and a one-shot instance stays hidden while that clip plays and destroys its
 * GameObject once it has finished.
 */
using UnityEngine;

public class LightSourceAnimator : CachedMonoBehaviour
{
    public Light LightSource;
    public ParticleSystem[] ParticleSystems;
    public AudioSource Source;
    public AudioClip PlayerGotTooCloseSound;
    public bool IsOneShot = true;
    public float MinDistance = 10f;
    public float MaxDistance = 100f;
    public float Period = .5f;
    public float[] IntensityValues = new float[] { 1.2f, .8f, 0f, 0f };
    private Transform playerTransform;
    private float sqrMinDistance;
    private float sqrMaxDistance;
    private float nextIntensityChangeTime;
    private bool bPlayingSound;
    private bool bVisible = true;

    private void Awake()
    {
        if (LightSource == null)
        {
            LightSource = light;
            if (LightSource == null)
            {
                LightSource = GetComponentInChildren<Light>();
            }
        }
        if (ParticleSystems.Length == 0)
        {
            ParticleSystems = GetComponents<ParticleSystem>();
            if (ParticleSystems.Length == 0)
            {
                ParticleSystems = GetComponentsInChildren<ParticleSystem>();
            }
        }
        if (Source == null)
        {
            Source = GetComponent<AudioSource>();
        }
        // The squared limits are computed once here, so later edits to MinDistance or MaxDistance
        // have no effect; the defaults of 10 and 100 become 100 and 10000.
        sqrMinDistance = MinDistance * MinDistance;
        sqrMaxDistance = MaxDistance * MaxDistance;
    }

    private void Start()
    {
        playerTransform = FPSPlayer.Instance.CachedTransform;
    }

    private void Update()
    {
        if (IsOneShot && bPlayingSound && !Source.isPlaying)
        {
            Destroy(CachedGameObject);
            return;
        }

        Vector3 position = CachedTransform.position;
        // Moving the light's point to the player's height makes the test horizontal only: a player
        // 8 units away sideways gives 64, which is below 100, so the effects hide.
        position.y = playerTransform.position.y;
        float sqrMagnitude = (position - playerTransform.position).sqrMagnitude;
        bool bVisibleLastState = bVisible;
        bVisible = sqrMagnitude >= sqrMinDistance && sqrMagnitude <= sqrMaxDistance;

        if (IsOneShot && bVisible && bPlayingSound && Source.isPlaying)
        {
            bVisible = false;
        }

        if (bVisible != bVisibleLastState)
        {
            LightSource.enabled = bVisible;
            for (int i = 0; i < ParticleSystems.Length; i++)
            {
                if (bVisible)
                {
                    ParticleSystems[i].Play(true);
                }
                else
                {
                    ParticleSystems[i].Stop(true);
                }
            }

            if (sqrMagnitude < sqrMinDistance && PlayerGotTooCloseSound != null && Source != null && !Source.isPlaying)
            {
                Source.clip = PlayerGotTooCloseSound;
                Source.Play();
                bPlayingSound = true;
            }
        }

        if (bVisible && Time.time >= nextIntensityChangeTime && IntensityValues.Length > 0)
        {
            int index = Random.Range(0, IntensityValues.Length);
            LightSource.intensity = IntensityValues[index];
            nextIntensityChangeTime = Time.time + Period;
        }
    }
}
