using System;
using System.Collections.Generic;

/// <summary>
/// The game's event hub: listeners register for one GameEvent type and Raise calls every listener
/// of the raised event's type.
/// </summary>
public class Events
{
	public delegate void EventDelegate<T>(T e) where T : GameEvent;

	private static readonly Events _instance = new Events();
	public static Events instance { get { return _instance; } }

	private readonly Dictionary<Type, List<Delegate>> _listeners = new Dictionary<Type, List<Delegate>>();

	public void AddListener<T>(EventDelegate<T> handler) where T : GameEvent
	{
		List<Delegate> handlers;
		if (!_listeners.TryGetValue(typeof(T), out handlers))
			_listeners[typeof(T)] = handlers = new List<Delegate>();
		if (!handlers.Contains(handler))
			handlers.Add(handler);
	}

	// Removing a handler that is not there is harmless.
	public void RemoveListener<T>(EventDelegate<T> handler) where T : GameEvent
	{
		List<Delegate> handlers;
		if (_listeners.TryGetValue(typeof(T), out handlers))
			handlers.Remove(handler);
	}

	public void Raise(GameEvent e)
	{
		List<Delegate> handlers;
		if (!_listeners.TryGetValue(e.GetType(), out handlers))
			return;
		// A copy, so handlers may add or remove listeners while the event is raised.
		foreach (Delegate handler in handlers.ToArray())
			handler.DynamicInvoke(e);
	}

	public static void ResetEvents()
	{
		_instance._listeners.Clear();
	}
}
