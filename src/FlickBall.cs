/*
 * Governs one ball's life. Awake subscribes to tracking changes, finds the goal, point and reset
 * colliders by object name, and gives the ball a random material and no motion. Entering one of
 * those triggers, or moving farther than maxDistanceUntilReset from center, raises the matching
 * InteractiveVideoEvent and finishes the ball. Finishing queues a wait, an elastic shrink, a sound
 * and destruction on a CommandQueue that Update advances every frame. Hard impacts play a bounce
 * sound whose volume grows with speed.
 */
using UnityEngine;

public class FlickBall : MonoBehaviour {

	/// <summary>
	/// Despite the Tag suffix, these strings are passed to GameObject.Find as object names.
	/// </summary>
	public string goalColliderTag;
	public string pointColliderLeftTag;
	public string pointColliderRightTag;
	public string resetColliderTag;
	
	public Vector3 center;
	public float maxDistanceUntilReset = 50f;
	
	public Material[] possibleMaterials;
	
	public AudioClip bounceSFX;
	public AudioClip destroySFX;
	public float destroySFXVolume;
	
	public float timeUntilDestroyAnim = 2f;
	public float destroyAnimTime = 2f;
	
	private Vector3 downPos;
	/// <summary>
	/// Set once by finishBall so that each ball reports a single outcome; the edge check and the
	/// triggers test it first.
	/// </summary>
	private bool finished = false;
	private CommandLibrary.CommandQueue _queue;
	
	private Collider goalCollider;
	private Collider pointColliderLeft;
	private Collider pointColliderRight;
	private Collider resetCollider;
	private bool _collidersSetup = false;

	void Awake()
	{
		// The listener is added in Awake and removed in OnDestroy, so a ball deactivated on
		// tracking loss still receives the event that reactivates it.
		Events.instance.AddListener<TrackingStateChangedEvent>( HandleTrackingStateChangedEvent );
		_queue = new CommandLibrary.CommandQueue();
		setupColliders();
		setupBall();
	}
	void OnDestroy()
	{
		Events.instance.RemoveListener<TrackingStateChangedEvent>( HandleTrackingStateChangedEvent );
	}
	void Update()
	{
		if(!finished) {
			if(Vector3.Distance(transform.position, center) > maxDistanceUntilReset) {
				
				Debug.Log("Ball fall off edge!");
				
				Events.instance.Raise(new InteractiveVideoEvent( VideoEvents.Miss ));
				
				finishBall(true);
			}
		}
		
		// The queue keeps advancing after finishing; that is what drives the delayed shrink and
		// destroy.
		_queue.Update( Time.deltaTime );
		
	}
	void OnTriggerEnter(Collider collider) {
		
		// Triggers are ignored until setupColliders has found the colliders.
		if(!finished && _collidersSetup) {
			if(collider == goalCollider) {
			
				Debug.Log("Goal!!!");
				
				Events.instance.Raise(new InteractiveVideoEvent( VideoEvents.Goal ));
				
				finishBall();
				
			}
		
			else if(collider == pointColliderLeft) {
			
				Debug.Log("Point Left!!");
				
				Events.instance.Raise(new InteractiveVideoEvent( VideoEvents.PointLeft ));
				
				finishBall();
			
			}
		
			else if(collider == pointColliderRight) {
				
				Debug.Log("Point Right!!");
				
				Events.instance.Raise(new InteractiveVideoEvent( VideoEvents.PointRight ));
				
				finishBall();
			
			}
			
			else if(collider == resetCollider) {
			
				Debug.Log("Miss!");
				
				Events.instance.Raise(new InteractiveVideoEvent( VideoEvents.Miss ));
				
				finishBall();
					
			}
		}
		
	}
	void OnCollisionEnter(Collision collision) {
		float relativeVelocity = collision.relativeVelocity.magnitude;
		
		if(relativeVelocity > 10) {
			// Example: a relative speed of 20 gives volume 0.5, and 60 clamps to 1.0. Impacts at
			// 10 or slower play no sound.
			float volume = relativeVelocity / 40;
			audio.volume = Mathf.Clamp(volume, 0.1f, 1.0f);
			audio.PlayOneShot(bounceSFX);
		}
	}
	void setupColliders()
	{
		if( !_collidersSetup )
		{
			GameObject goal = GameObject.Find( goalColliderTag );
			// Only the goal's presence is checked before the other three objects are looked up.
			if( goal )
			{
				goalCollider = GameObject.Find( goalColliderTag ).collider;
				pointColliderLeft = GameObject.Find( pointColliderLeftTag ).collider;
				pointColliderRight = GameObject.Find( pointColliderRightTag ).collider;
				resetCollider = GameObject.Find( resetColliderTag ).collider;
				_collidersSetup = true;
			}
			else
			{
				// Without a goal the ball deactivates; HandleTrackingStateChangedEvent retries the
				// setup when tracking returns.
				gameObject.SetActive( false );
			}
		}
	}
	void setupBall()
	{
		if(possibleMaterials != null && possibleMaterials.Length > 0) {
			int matIndex = Random.Range(0, possibleMaterials.Length);
			renderer.material = possibleMaterials[matIndex];
		}
				
		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
	}
	void finishBall( bool destroyNow=false )
	{
		if( destroyNow ) // Destroy NOW for when the ball needs to disappear (if it has gone over the edge
			Destroy( gameObject );
		if( !finished )
		{
			finished = true;
			
			// for regular goals and misses, re-spawn the ball later...
			_queue.Enqueue(new CommandLibrary.CommandDelegate[] { CommandLibrary.Commands.WaitForSeconds(timeUntilDestroyAnim) });
			_queue.Enqueue(new CommandLibrary.CommandDelegate[] { CommandLibrary.Commands.ScaleTo(gameObject, 0, destroyAnimTime, CommandLibrary.Ease.InElastic()) });
			_queue.Enqueue(new CommandLibrary.CommandDelegate[] { CommandLibrary.Commands.Do(()=>audio.PlayOneShot(destroySFX, destroySFXVolume)) });
			_queue.Enqueue(new CommandLibrary.CommandDelegate[] { CommandLibrary.Commands.WaitForSeconds(destroySFX.length) });
			_queue.Enqueue(new CommandLibrary.CommandDelegate[] { CommandLibrary.Commands.Do(()=>Destroy(gameObject)) });
		}
		else
		{
			Debug.LogError( "The ball shouldn't be finished twice but hey if you see this something has gone horribly wrong." );
		}
	}
	private void HandleTrackingStateChangedEvent( TrackingStateChangedEvent e )
	{
		// Deactivating stops Update, which pauses both the edge check and the destroy queue until
		// tracking resumes.
		gameObject.SetActive( e.IsTracking );
		if( e.IsTracking )
		{
			setupColliders();
		}
	}
}
