/*
 * Spawns a football from a prefab and turns swipe gestures into a launch velocity for it. Awake
 * spawns a ball at once when a saved player preference marks interaction as active, and
 * StartInteractiveModeEvent does the same later. OnEnable subscribes the handlers to the shared
 * Events bus and to FingerGestures, and OnDisable removes them. Raw gestures are raised again as
 * drag and swipe events only while interaction is enabled. The swipe handler plays a random clip,
 * zeroes the current ball's motion, maps the swipe speed to 40–80 and multiplies that by the
 * direction from getKickDirection.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class BallController : MonoBehaviour {
	public AudioClip[] AudioClips;
	public Vector3 PlaneCenter;
	public Camera ARCamera;
	public Object FootballPrefab;
	public Vector3 BallInitialLocation;
	private const float RAYCAST_RADIUS = 20f;
	private const float PLANE_CULL_THRESHOLD_ANGLE = 20;
	private const int NEAR_CLIP_PLANE_INDEX = 4;
	private const float SCALE_MODIFIER = 7;
	/// <summary>
	/// Gates HandleOnGestureEvent; it is set only by enableBallInteraction and nothing here clears
	/// it.
	/// </summary>
	private bool _enabled = false;
	private GameObject _currentBall;
	private bool _supressStateSaveOnDestroy;
	private bool _clearStateOnDestroy;

	public const int TRUE_INT = 1;
	public const int FALSE_INT = 0;
	void Awake()
	{
		// The flag is stored as an int where TRUE_INT (1) means active; a missing key reads as
		// FALSE_INT, so no ball is spawned on wake.
		if( PlayerPrefs.GetInt( PlayerPrefKeys.BALL_CONTROLLER_ACTIVE, FALSE_INT ) == TRUE_INT )
		{
			enableBallInteraction();
		}
	}
	void OnEnable ()
	{
		Events.instance.AddListener<SwipeEventArgs> (HandleSwipeEvent);
		Events.instance.AddListener<StartInteractiveModeEvent> (HandleStartInteractiveModeEvent);
		Events.instance.AddListener<InteractiveVideoEvent> (HandleInteractiveVideoEvent);
		Events.instance.AddListener<SupressGameSequenceStateSaveEvent> (HandleSupressAnimControllerStateSaveEvent);

		FingerGestures.OnGestureEvent += HandleOnGestureEvent;
	}
	void OnDisable ()
	{
		Events.instance.RemoveListener<SwipeEventArgs> (HandleSwipeEvent);
		Events.instance.RemoveListener<StartInteractiveModeEvent> (HandleStartInteractiveModeEvent);
		Events.instance.RemoveListener<InteractiveVideoEvent> (HandleInteractiveVideoEvent);
		Events.instance.RemoveListener<SupressGameSequenceStateSaveEvent> (HandleSupressAnimControllerStateSaveEvent);

		FingerGestures.OnGestureEvent -= HandleOnGestureEvent;
	}
	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawSphere(PlaneCenter, 1);
	}
	void OnDestroy()
	{
	}
	private void spawnNewBall()
	{
		// Each call overwrites _currentBall; this method drops the earlier reference without
		// destroying that ball. HandleSwipeEvent reads _currentBall, so a ball must be spawned
		// before any swipe arrives.
		_currentBall = (GameObject)Instantiate(FootballPrefab, BallInitialLocation, Quaternion.identity);
	}
	// returns angle in RAD
	private float getVertAngleToHitPoint(float x, float y, float v, float g)
	{
		// Solves tanθ = (v² − √(v⁴ − g(gx² + 2yv²)))/(gx) for a target at range x and height y.
		// The minus root picks the flatter of the two arcs. Example: x=10, y=0, v=10, g=10 gives
		// left=10000, right=10000, sqrtPart=0, leftPart=1, so atan(1) = 45°.
		Debug.Log(string.Format("getVertAngleToHitPoint: x:{0} y:{1} v:{2} g{3}", x, y, v, g));

		float v2 = v*v;							// vel*vel
		float g2 = g*g;							// grav*grav
		float x2 = x*x;							// x*x

		float left = v2*(v2-2*g*y);
		float right = g2*x2;

		// An out-of-range target makes the value under the root negative, and Sqrt then yields
		// NaN. x = 0 divides by zero.
		float sqrtPart = Mathf.Sqrt(left/right - 1);
		float leftPart = v2/(g*x);

		float result = leftPart  - sqrtPart;
		float angle = Mathf.Atan(result);

		Debug.Log(string.Format("result: " + angle ));

		return angle;
	}
	private Vector3 getHitPoint(Ray r, Plane p)
	{
		float distance;
		// Raycast returns false with distance 0 for a parallel ray and with a negative distance
		// when the plane is behind the origin.
		bool result = p.Raycast(r, out distance);

		if(!result)
		{
			// Negating the distance returns the point that far ahead along the ray, not the true
			// crossing.
			distance = -distance;
		}
		Vector3 hitPos = r.GetPoint(distance);
		return hitPos;
	}
	// velocitySpeed in meters/second, gravity in meters/second/second
	private Vector3 getKickDirection(Vector3 ballPosition, Vector3 startTouchPos, Vector3 endTouchPos, float v, float g)
	{

		// One plane faces +Z and one faces +Y, and both pass through PlaneCenter.
		Plane planeZ = new Plane(Vector3.forward, PlaneCenter);
		Plane planeY = new Plane(Vector3.up, PlaneCenter);

		Ray startRay = Camera.main.ScreenPointToRay(startTouchPos);
		Ray endRay = Camera.main.ScreenPointToRay(endTouchPos);

		// offset from the ball's original position
		Vector3 startHitFromZero = Vector3.Scale(getHitPoint(startRay, planeZ) - ballPosition, new Vector3(1,1,PlaneCenter.z));
		Vector3 startHitFromZero2 = Vector3.Scale(getHitPoint(startRay, planeY) - ballPosition, new Vector3(1,PlaneCenter.y,1));

		Vector3 endHitFromZero = Vector3.Scale(getHitPoint(endRay, planeZ) - ballPosition, new Vector3(1,1,PlaneCenter.z));
		Vector3 endHitFromZero2 = Vector3.Scale(getHitPoint(endRay, planeY) - ballPosition, new Vector3(1,PlaneCenter.y,1));

		float yDist = Mathf.Abs(PlaneCenter.y - ballPosition.y);
		// The vertical gap between the ball and the plane is passed as the range argument. The
		// forward (z) travel of the swipe across the horizontal plane, clamped to at least 0, is
		// passed as the height.
		float vertAngle = getVertAngleToHitPoint(yDist, Mathf.Clamp(endHitFromZero2.z - startHitFromZero2.z, 0, float.MaxValue), v, g);
		Debug.Log("vertAngle: " + vertAngle*Mathf.Rad2Deg);

		float x = endHitFromZero2.x - startHitFromZero2.x;
		float y = -yDist;
		// The downward component is fixed at -yDist, so the launch angle sets the forward share,
		// and the sideways swipe travel sets x. Only the direction survives normalization; the
		// caller applies the speed.
		float z =  Mathf.Tan(vertAngle)*yDist;

		Vector3 newDir = new Vector3(x, y, z);
		Debug.Log("newDir: " + newDir);
		return newDir.normalized;
	}
	private void enableBallInteraction()
	{
		_enabled = true;
		spawnNewBall();
	}
	private void HandleStartInteractiveModeEvent( StartInteractiveModeEvent e )
	{
		enableBallInteraction();
	}
	private void HandleSwipeEvent( SwipeEventArgs e )
	{
		Debug.Log("Swipe v: " + e.Velocity);

		if( AudioClips != null && AudioClips.Length > 0 )
		{
			// The int overload excludes its upper bound, so every index is valid.
			int soundIndex = Random.Range( 0, AudioClips.Length );
			audio.PlayOneShot( AudioClips[ soundIndex ] );
		}

		// STORE THE CURRENT POSITION
		Vector3 ballPosition = _currentBall.transform.position;

		// RESET THE BALL STATE
		_currentBall.rigidbody.angularVelocity = Vector3.zero;
		// Clearing spin and velocity keeps the new kick from stacking on motion left over from the
		// previous swipe.
		_currentBall.rigidbody.velocity = Vector3.zero;

		// Screen compensated velocity
		Vector2 screenMod = new Vector2( 1.0f / Screen.width, 1.0f / Screen.height );
		// Scaling by the inverse screen size measures the swipe in screen fractions per second,
		// independent of resolution. A zero e.Time gives infinity, which the clamp turns into
		// maxV.
		float screenCompensatedV = ((Vector2.Scale( e.EndPoint, screenMod ) - Vector2.Scale( e.StartPoint, screenMod )).magnitude) / e.Time;

		Debug.Log ("screenCompensatedV: " + screenCompensatedV);

		float minV = 1;
		float maxV = 10;

		// Example: a compensated speed of 5.5 gives screenV = 4.5/9 = 0.5 and v = 40 + 0.5×40 =
		// 60.
		float clampedV = Mathf.Clamp(screenCompensatedV, minV, maxV);
		// get the 0-1 of the velocity
		float screenV = (clampedV-minV)/(maxV-minV);
		// get the range of the velocity / gravity
		float v = 40+screenV*40;
		Debug.Log ( "v: " + v );

		Vector3 dir = getKickDirection(ballPosition, e.StartPoint, e.EndPoint, v, 20);

		// Rotates the direction so that world down maps onto the camera's forward flattened into
		// the XY plane (z zeroed).
		Vector3 dir2 = Quaternion.FromToRotation(Vector3.down, Vector3.Scale(ARCamera.transform.forward, new Vector3(1,1,0))) * dir;

		// x and y come from the rotated vector, but z comes from the unrotated one, before
		// everything is scaled by v.
		_currentBall.rigidbody.velocity = new Vector3(dir2.x, dir2.y, dir.z)*v;
	}
	private void HandleOnGestureEvent( Gesture gesture )
	{
		if ( _enabled )
		{
			DragGesture dragGesture = gesture as DragGesture;
			// A drag is reported only when it ends, whereas any swipe callback is forwarded with
			// its velocity and elapsed time.
			if ( dragGesture != null && dragGesture.Phase == ContinuousGesturePhase.Ended )
			{
				Events.instance.Raise( new DragEventArgs( dragGesture.StartPosition, dragGesture.Position ) );
			}
			SwipeGesture swipeGesture = gesture as SwipeGesture;
			if ( swipeGesture != null )
			{
				Events.instance.Raise( new SwipeEventArgs( swipeGesture.StartPosition, swipeGesture.Position, swipeGesture.Velocity, swipeGesture.ElapsedTime ) );
			}
		}
	}
	private void HandleInteractiveVideoEvent( InteractiveVideoEvent e )
	{
		// Every video event except Instruct, such as a goal or a miss, spawns a fresh ball.
		if( e.VideoEvent != VideoEvents.Instruct )
		{
			spawnNewBall();
		}
	}
	private void HandleSupressAnimControllerStateSaveEvent( SupressGameSequenceStateSaveEvent e )
	{
		_supressStateSaveOnDestroy = true;
		_clearStateOnDestroy = e.ClearCurrentState;
	}
}
