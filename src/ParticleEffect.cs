/*
 * Self-destructing effect that plays its audio clip once on Awake. It also queues its own
 * destruction for after the particle system's duration, and Update advances that queue each frame.
 */
using UnityEngine;

public class ParticleEffect : MonoBehaviour
{
	private CommandLibrary.CommandQueue _queue;
	
    // Use this for initialization
    void Awake ()
	{
		_queue = new CommandLibrary.CommandQueue();
		
      	_queue.Enqueue(
			CommandLibrary.Commands.WaitForSeconds(particleSystem.duration),
			
			CommandLibrary.Commands.Do(delegate() {
			    Destroy(gameObject);
				
			}));
		
		if(audio.clip != null && audio.clip) {
			audio.PlayOneShot(audio.clip);
		}
	}
	
	void Update ()
	{
		_queue.Update(Time.deltaTime);
	}
}
