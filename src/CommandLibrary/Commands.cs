using System;
using UnityEngine;

namespace CommandLibrary
{
	/// <summary>
	/// A value read and written through two delegates, so a command can change a property.
	/// </summary>
	public class Ref<T>
	{
		private readonly Func<T> _getter;
		private readonly Action<T> _setter;

		public Ref(Func<T> getter, Action<T> setter)
		{
			_getter = getter;
			_setter = setter;
		}

		public T Value { get { return _getter(); } set { _setter(value); } }
	}

	/// <summary>
	/// Easing curves over the normalized time 0 to 1.
	/// </summary>
	public static class Ease
	{
		public static CommandEase Smooth()
		{
			return t => t * t * (3.0 - 2.0 * t);
		}

		public static CommandEase OutCubic()
		{
			return t => (t - 1.0) * (t - 1.0) * (t - 1.0) + 1.0;
		}

		public static CommandEase InElastic()
		{
			return t => t <= 0.0 || t >= 1.0 ? t : -Math.Pow(2.0, 10.0 * (t - 1.0)) * Math.Sin((t - 1.075) * 2.0 * Math.PI / 0.3);
		}
	}

	/// <summary>
	/// Builds commands. Each command sets itself back to its start when it finishes, so While can
	/// run it again.
	/// </summary>
	public static class Commands
	{
		public static CommandDelegate Do(CommandDo action)
		{
			return (ref double deltaTime) =>
			{
				action();
				return true;
			};
		}

		// Runs begin at the start of each pass, then command with the normalized time.
		private static CommandDelegate Duration(CommandDo begin, CommandDuration command, double duration)
		{
			double elapsed = 0.0;
			bool running = false;
			return (ref double deltaTime) =>
			{
				if (!running)
				{
					running = true;
					begin();
				}
				elapsed += deltaTime;
				bool finished = elapsed >= duration;
				command(finished || duration <= 0.0 ? 1.0 : elapsed / duration);
				deltaTime = finished ? elapsed - duration : 0.0;
				if (finished)
				{
					elapsed = 0.0;
					running = false;
				}
				return finished;
			};
		}

		public static CommandDelegate WaitForSeconds(double duration)
		{
			return Duration(() => { }, t => { }, duration);
		}

		public static CommandDelegate WaitForFrames(int frames)
		{
			int count = 0;
			return (ref double deltaTime) =>
			{
				if (count >= frames)
				{
					count = 0;
					return true;
				}
				count++;
				deltaTime = 0.0;
				return false;
			};
		}

		/// <summary>
		/// Repeats the command while the condition holds; a pass that takes no time waits for the
		/// next update.
		/// </summary>
		public static CommandDelegate While(CommandCondition condition, CommandDelegate command)
		{
			return (ref double deltaTime) =>
			{
				while (condition())
				{
					double before = deltaTime;
					if (!command(ref deltaTime))
						return false;
					if (deltaTime <= 0.0 || deltaTime >= before)
						return false;
				}
				return true;
			};
		}

		public static CommandDelegate Sequence(params CommandDelegate[] commands)
		{
			int index = 0;
			return (ref double deltaTime) =>
			{
				while (index < commands.Length)
				{
					if (!commands[index](ref deltaTime))
						return false;
					index++;
				}
				index = 0;
				return true;
			};
		}

		public static CommandDelegate ChangeTo(Ref<float> value, float end, double duration, CommandEase ease)
		{
			float start = 0f;
			return Duration(() => start = value.Value,
				t => value.Value = start + (end - start) * (float)ease(t), duration);
		}

		public static CommandDelegate ScaleTo(GameObject gameObject, float scale, double duration, CommandEase ease)
		{
			Vector3 start = Vector3.one;
			return Duration(() => start = gameObject.transform.localScale,
				t => gameObject.transform.localScale = start + (Vector3.one * scale - start) * (float)ease(t), duration);
		}
	}
}
