using System;
using System.Collections.Generic;

namespace CommandLibrary
{
    /// <summary>
    /// Keeps track of multiple command queues
    /// </summary>
    public class CommandScheduler
    {
        /// <summary>
        /// Queues run side by side, each one moving through its own commands in order.
        /// </summary>
        private readonly LinkedList<CommandQueue> _queues = 
            new LinkedList<CommandQueue>();

        public bool Paused
        {
            get; 
            set;
        }

        /// <summary>
        /// Adds a new command to the schedule, commands are put inside their own queue and are processed in parallel with
        /// the previously existing queues.
        /// </summary>
        /// <param name="command">The new command</param>
        public void Add(CommandDelegate command)
        {
            if (command == null)
            {
                // Rejected here because a null command would only fail later, inside a queue
                // update.
                throw new ArgumentNullException("command");
            }

            var queue = new CommandQueue();
            queue.Enqueue(command);
            _queues.AddLast(queue);
        }

        /// <summary>
        /// Updates all contained queues. Details see Update(double) method.
        /// </summary>
        /// <param name="deltaTime">Delta time in seconds as float</param>
        public void Update(float deltaTime)
        {
            if (deltaTime < 0)
            {
                // Zero is accepted; only negative deltas are rejected.
                throw new ArgumentOutOfRangeException("deltaTime", "deltaTime is expected to be positive.");
            }

            // While paused no time passes, so nothing advances and no queue is removed.
            if (!Paused)
            {
                var queueNode = _queues.First;
                while (queueNode != null)
                {
                    // Next is read before the update because removing the current node detaches it
                    // from the list.
                    var nextNode = queueNode.Next;

                    var isFinished = queueNode.Value.Update(deltaTime);
                    if (isFinished)
                    {
                        // A queue is dropped once it reports finished and is not updated again.
                        _queues.Remove(queueNode);
                    }

                    queueNode = nextNode;
                }
            }
        }
    }
}
