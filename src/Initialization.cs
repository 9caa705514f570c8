using UnityEngine;

public class Initialization : MonoBehaviour
{
	private CommandLibrary.CommandQueue _queue = new CommandLibrary.CommandQueue();
	
    void OnEnable()
    {
	}

    void OnDisable()
    {
	}

    // Use this for initialization
    void Start ()
	{
		// The event is raised later from Update through the queue, not inside Start.
		_queue.Enqueue(
			CommandLibrary.Commands.Do( () => {
      			Events.instance.Raise(new InitializationCompleteEvent());
		}));
	}

    // Update is called once per frame
	void Update ()
	{
		_queue.Update(Time.deltaTime);
	}
}
