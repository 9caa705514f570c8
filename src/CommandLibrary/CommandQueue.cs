using System.Collections.Generic;

namespace CommandLibrary
{
	/// <summary>
	/// Runs commands one after another; the time a finished command leaves over is passed on to the
	/// next one in the same update.
	/// </summary>
	public class CommandQueue
	{
		private readonly Queue<CommandDelegate> _commands = new Queue<CommandDelegate>();

		public void Enqueue(params CommandDelegate[] commands)
		{
			foreach (CommandDelegate command in commands)
				_commands.Enqueue(command);
		}

		/// <returns><c>true</c> once every command has finished.</returns>
		public bool Update(double deltaTime)
		{
			while (_commands.Count > 0)
			{
				if (!_commands.Peek()(ref deltaTime))
					return false;
				_commands.Dequeue();
			}
			return true;
		}
	}
}
