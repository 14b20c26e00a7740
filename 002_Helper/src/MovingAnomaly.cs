/*
 * Moves an anomaly in one of three ways: an offset from its origin read from three looping
 * animation curves, a wander between random points inside its bounds, or a chase of a target found
 * by a trigger sphere created in Awake. MoveMe picks the mode on each call and starts the
 * MoveToPosition or Follow coroutine when needed. The isMoving and isReallyFollowing flags stop
 * duplicate coroutines. Both coroutines step the position every 0.01 s through CalcNextPosition.
 * CalcNextPosition goes straight when the heading is close enough to the target direction, and
 * otherwise follows the arc set up by GetRotationCenter, with the speed easing between random
 * values.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

#pragma warning disable 219

public class MovingAnomaly : CripplingAnomaly
{
	public bool IsRandomlyMoving;
	public bool IsAgressive;
	public Vector3 Center;
	public Vector3 LowBounds;
	public Vector3 HighBounds;
	public bool ShowTraectory;
	
	public AnimationCurve MovementXCurve = new AnimationCurve();
	public AnimationCurve MovementYCurve = new AnimationCurve();
	public AnimationCurve MovementZCurve = new AnimationCurve();
	public Vector3 MovementTimeMod = Vector3.one;
	
	public float RandomMoveMinSpeed = 0.2f;
	public float RandomMoveMaxSpeed = 1.0f;
	public float minimumTurnRadius = 0.5f;
	
	public float AgressionDistance = 10;
	public float MaxAgressiveRotationRadius = 1f;
	
	protected TargetDetector detector;
	
	
	protected Vector3 MovementMod = Vector3.one;
	
	public override bool IsMovingAnomaly
	{
		get
		{
			return true;
		}
	}
		
	/// <summary>
	/// Following requires aggression, no cooldown, a detector and a current target; losing any of
	/// these ends the Follow coroutine.
	/// </summary>
	protected bool IsFollowing
	{
		get
		{
			return IsAgressive && !onCooldown && detector != null && detector.CurrentTarget != null;
		}
	}
	
	private Vector3 rotationAxis;
	private Vector3 rotationCenter;
	
	private Vector3 DesiredPosition;
	private Vector3 prevDirection = Vector3.zero;
	
	private float curSpeed;
	private float SpeedStep;
	private float desiredSpeed;	
	private float sqrMinRadius;
	private float rotSign;
	private float realRadius;
	
	private bool isMoving;
	private bool isReallyFollowing;
	
	protected bool TargetIsNew
	{
		get
		{
			return detector.TargetIsNew;
		}
		set
		{
			detector.TargetIsNew = value;
		}
	}

	/// <summary>
	/// PingPong post-wrap makes a curve run back and forth once time passes its last key, so the
	/// curve mode keeps oscillating.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		
		MovementXCurve.postWrapMode = WrapMode.PingPong;
		MovementYCurve.postWrapMode = WrapMode.PingPong;
		MovementZCurve.postWrapMode = WrapMode.PingPong;
		
		gameObject.isStatic = false;
		
		if (IsAgressive)
		{
			// An aggressive anomaly gets a child trigger sphere of radius AgressionDistance
			// carrying the TargetDetector. Its local transform is reset so the sphere is centred
			// on the anomaly.
			GameObject detectorGo = new GameObject(name + "_detector");
			SphereCollider sphereCol = detectorGo.AddComponent<SphereCollider>();
			sphereCol.radius = AgressionDistance;
			sphereCol.center = Vector3.zero;
			sphereCol.isTrigger = true;
			
			detector = detectorGo.AddComponent<TargetDetector>();
			detector.CachedTransform.parent = CachedTransform;
			detector.CachedTransform.localPosition = Vector3.zero;
			detector.CachedTransform.localRotation = Quaternion.identity;
			detector.CachedTransform.localScale = Vector3.one;
		}
		
		ReCenter();
	}
	
	protected void Start()
	{
		// Registers a box centred on Center whose size is the span from LowBounds to HighBounds.
		Bounds b = new Bounds(Center, HighBounds-LowBounds);
		Grid.grid.RegisterRandomAnomaly(CachedGameObject, b);
	}
		
	/// <summary>
	/// Coroutines stop when the object is deactivated without clearing their flags. Resetting the
	/// flags here lets MoveMe start new ones.
	/// </summary>
	protected virtual void OnEnable()
	{
		isMoving = false;
		isReallyFollowing = false;
	}
	
	protected override void Update()
	{
		base.Update();
	}
	
	protected override void EnemyDied(GameObject go)
	{
		if (detector != null && go.transform == detector.CurrentTarget)
		{
			detector.TargetKilled();
		}
		base.EnemyDied(go);
	}
	
	/// <summary>
	/// MovementMod holds the half-extents of the bounds. For example, LowBounds (-2,0,-4) and
	/// HighBounds (2,2,4) give (2,1,4).
	/// </summary>
	public virtual void ReCenter()
	{
		myOrigPosition = Center;
		MovementMod = (HighBounds - LowBounds)/2f;
		sqrMinRadius = minimumTurnRadius*minimumTurnRadius;	
	}
	
	/// <summary>
	/// Picks a point inside the bounds box shrunk by minimumTurnRadius on every side.
	/// </summary>
	public virtual void RandomizePosition()
	{
		CachedTransform.position = Center + new Vector3(Random.Range(-MovementMod.x + minimumTurnRadius, MovementMod.x - minimumTurnRadius),
		                                                Random.Range(-MovementMod.y + minimumTurnRadius, MovementMod.y - minimumTurnRadius),
		                                                Random.Range(-MovementMod.z + minimumTurnRadius, MovementMod.z - minimumTurnRadius));
	}
	
	protected override void ApplyGrowth(float growth)
	{
		CachedTransform.localScale = new Vector3(myOrigScale.x*growth, myOrigScale.y*growth, myOrigScale.z*growth);
	}
	
	protected override void MoveMe(float? _realTime)
	{
		// A supplied time replaces Time.time, so the curve position can be evaluated for any
		// moment.
		float time = _realTime ?? Time.time;

		if (!IsRandomlyMoving	&& !IsFollowing)
		{
			CachedTransform.position = myOrigPosition + new Vector3(MovementXCurve.Evaluate(time/MovementTimeMod.x)*MovementMod.x,
			                                              MovementYCurve.Evaluate(time/MovementTimeMod.y)*MovementMod.y,
			                                              MovementZCurve.Evaluate(time/MovementTimeMod.z)*MovementMod.z);
		}
		else if (IsRandomlyMoving && !IsFollowing)
		{
			if (!isMoving)
			{
				DesiredPosition = Center + new Vector3(Random.Range(-MovementMod.x + minimumTurnRadius, MovementMod.x - minimumTurnRadius),
				                                       Random.Range(-MovementMod.y + minimumTurnRadius, MovementMod.y - minimumTurnRadius),
				                                       Random.Range(-MovementMod.z + minimumTurnRadius, MovementMod.z - minimumTurnRadius));
				// A new wander target is used only if it lies more than two turn radii away, since
				// sqrMinRadius*4 = (2r)². With r = 0.5 it must be over 1 unit away; otherwise a
				// new point is drawn on the next call.
				if ((DesiredPosition - CachedTransform.position).sqrMagnitude > sqrMinRadius*4)
				{
					StartCoroutine(MoveToPosition());
				}
			}
		}
		else if (IsFollowing && !isReallyFollowing)
		{
			StartCoroutine(Follow());
		}
	}
	
	/// <summary>
	/// On first use, picks a random horizontal heading and random current and target speeds;
	/// SpeedStep is one tenth of the gap between them.
	/// </summary>
	protected void GetRotationCenter(Vector3 prevPosition, Vector3 newPosition, bool isFollowing = false)
	{
		if (prevDirection == Vector3.zero)
		{
			prevDirection = new Vector3(Random.Range(-1f, 1f), 0, Random.Range(-1f, 1f)).normalized;
			curSpeed = Random.Range(RandomMoveMinSpeed, RandomMoveMaxSpeed);
			desiredSpeed = Random.Range(RandomMoveMinSpeed, RandomMoveMaxSpeed);
			SpeedStep = (desiredSpeed - curSpeed) / 10;
		}
		
		// q1 turns the heading onto the up axis, and its inverse maps a local offset back into
		// world space around the heading.
		Quaternion q1 = Quaternion.FromToRotation(prevDirection, new Vector3(0, 1, 0));
		Quaternion qInverse = Quaternion.Inverse(q1);
		
		float squareMaxRadius;
		if (!isFollowing)
		{
			// A quarter of the squared distance, so the wander radius is at most half the distance
			// to the target.
			squareMaxRadius = (newPosition - prevPosition).sqrMagnitude/4;
		}
		else
		{
			squareMaxRadius = MaxAgressiveRotationRadius*MaxAgressiveRotationRadius;
		}
			
		// The limit is then capped by how far the position is from each face of the bounds and
		// raised to at least sqrMinRadius.
		squareMaxRadius = Mathf.Min(squareMaxRadius, prevPosition.x - LowBounds.x,
		                                          		 prevPosition.y - LowBounds.y,
		                                                 prevPosition.z - LowBounds.z,
		                                                 HighBounds.x - prevPosition.x,
		                                                 HighBounds.y - prevPosition.y,
		                                                 HighBounds.z - prevPosition.z);
		squareMaxRadius = Mathf.Max(sqrMinRadius, squareMaxRadius);
		
		float squareRadius = Random.Range(sqrMinRadius, squareMaxRadius);
		float squareX = Random.Range(0, squareRadius);
		
		// Splitting squareRadius into x² and z² places the centre at distance √squareRadius from
		// the start. For example, squareRadius 4 with squareX 1 gives (1, 0, √3), which has length
		// 2.
		rotationCenter = qInverse * (new Vector3(Mathf.Sqrt(squareX), 0, Mathf.Sqrt(squareRadius - squareX))) + prevPosition;
			
		Vector3 moveAxis = newPosition - prevPosition;
		rotationAxis = Vector3.Cross(moveAxis, prevDirection).normalized;
		
		// A rotSign of 0 makes CalcNextPosition pick the turning direction on its next arc step.
		rotSign = 0;
		realRadius = (prevPosition - rotationCenter).magnitude;
	}

	
	protected IEnumerator MoveToPosition()
	{	
		isMoving = true;
		
		float prevTime = Time.time;
		
		GetRotationCenter(CachedTransform.position, DesiredPosition);
		
		yield return new WaitForSeconds(0.01f);
		

		// Stops within half the anomaly's size of the target, or as soon as following takes over.
		while ((DesiredPosition - CachedTransform.position).magnitude > mySize/2 && !IsFollowing)
		{
			float delta = Time.time - prevTime;
			// While time is paused, no step is applied, but prevTime is still updated so the
			// paused interval is never applied afterwards.
			if (Time.timeScale != 0)
			{
				CachedTransform.position = CalcNextPosition(CachedTransform.position, DesiredPosition, delta);
			}
			prevTime = Time.time;
			yield return new WaitForSeconds(0.01f);
		}
		
		isMoving = false;
		
	}
	
	protected IEnumerator Follow()
	{
		isReallyFollowing = true;
		
		float prevTime = Time.time;
		
		while (IsFollowing)
		{
			// The arc is rebuilt only when the detector reports a new target; the flag is then
			// cleared so the inner loop runs until the target changes again.
			if (TargetIsNew)
			{
				GetRotationCenter(CachedTransform.position, detector.CurrentTarget.position);
			}
			TargetIsNew = false;
			
		
			yield return new WaitForSeconds(0.01f);
			
			while (IsFollowing && !TargetIsNew)
			{
				float delta = Time.time - prevTime;
				CachedTransform.position = CalcNextPosition(CachedTransform.position, detector.CurrentTarget.position, delta, IsFollowing, TargetIsNew);
				prevTime = Time.time;
				yield return new WaitForSeconds(0.01f);
				
			}
		}
		
		
		isReallyFollowing = false;
	}
	
	/// <summary>
	/// Returns the position unchanged when the destination is within half the anomaly's size.
	/// </summary>
	protected Vector3 CalcNextPosition(Vector3 prevPosition, Vector3 destination, float delta, bool isFollowing = false, bool targetIsNew = true)
	{		
		Vector3 desiredDirection = destination - prevPosition;
		
		if (desiredDirection.sqrMagnitude <= (mySize*mySize/4))
		{
			return prevPosition;
		}
		
		// Once the speed is within 0.01 of its goal, a new goal is drawn. For example, going from
		// 0.2 to 0.7 gives SpeedStep 0.05, which is applied per second of delta and takes about 10
		// s.
		if (Mathf.Abs(curSpeed - desiredSpeed) < 0.01f)
		{
			desiredSpeed = Random.Range(RandomMoveMinSpeed, RandomMoveMaxSpeed);
			SpeedStep = (desiredSpeed - curSpeed) / 10;
		}
		
		if (isFollowing)
		{
			curSpeed = RandomMoveMaxSpeed;
		}
		else if (Mathf.Abs(desiredSpeed - curSpeed) > Mathf.Abs(SpeedStep*delta))
		{
			curSpeed += SpeedStep * delta;
		}
		else
		{
			// When the remaining gap is smaller than one step, the speed lands exactly on the
			// goal.
			curSpeed += (desiredSpeed - curSpeed);
		}
		
		// Dot product of unit vectors, the cosine of the angle between the heading and the target
		// direction.
		float angle = Vector3.Dot(prevDirection, desiredDirection.normalized);
		
		// Moves straight at a cosine of 0.95 or more. While following, it also moves straight when
		// the target is not new or the cosine is at least 0.8.
		if (angle >= 0.95f || (isFollowing && (!targetIsNew || angle >= 0.8f)))
		{
			prevDirection = (destination - prevPosition).normalized;
			prevPosition += prevDirection*curSpeed*delta;
		}
		else
		{		
			Vector3 newPosition;
			if (rotSign == 0)
			{
				// On the first arc step, if the rotation would move against the current heading,
				// the direction flips to rotSign -1 and the step is recomputed; later steps reuse
				// that sign.
				newPosition = Quaternion.AngleAxis((curSpeed*delta/realRadius), rotationAxis) * (prevPosition - rotationCenter) + rotationCenter;	
				if (Vector3.Dot(newPosition - prevPosition, prevDirection) < 0)
				{
					rotSign = -1;
					newPosition = Quaternion.AngleAxis((curSpeed*delta*rotSign*Mathf.Rad2Deg/realRadius), rotationAxis) * (prevPosition - rotationCenter) + rotationCenter;
				}
				else
				{
					rotSign = 1;
				}
			}
			else
			{
				// Arc length over radius gives the angle in radians, which Rad2Deg converts for
				// AngleAxis. For example, speed 1, delta 0.01 and radius 2 give 0.005 rad, about
				// 0.29°.
				newPosition = Quaternion.AngleAxis((curSpeed*delta*rotSign*Mathf.Rad2Deg/realRadius), rotationAxis) * (prevPosition - rotationCenter) + rotationCenter;	
			}
			// The heading follows the chord just travelled, so the next straight-or-arc decision
			// uses the new direction.
			prevDirection = (newPosition - prevPosition).normalized;
			prevPosition = newPosition;
		}
		
		return prevPosition;
	}
}
