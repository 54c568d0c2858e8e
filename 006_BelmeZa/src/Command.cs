using System;

namespace BelmeZa
{
    /// <summary>
    /// Base for one step of a CommandQueue. A command is inert until the queue runs its action; it
    /// tells the queue it is done only through CommandCompleted.
    /// </summary>
    public abstract class Command : IDisposable
    {
        /// <summary>
        /// This fires when a command is Completed. You must wire up when initializing a command by calling
        /// OnCommandCompleted += Command_OnCommandCompleted;
        /// Command_OnCommandCompleted is a method to handle when the command completes. Uses this method to init next
        /// command or clean up.
        /// </summary>
        internal event Action<Command, bool> OnCommandCompleted;

        /// <summary>
        /// Checked by the queue just before the step would run; when it returns false the command
        /// is disposed and skipped.
        /// </summary>
        private Func<bool> m_CommandCondition;
        public Func<bool> CommandCondition { get { return m_CommandCondition; } }

        /// <summary>
        /// Receives the command itself so the action can later call CommandCompleted on it.
        /// </summary>
        private Action<Command> m_CommandAction;
        public Action<Command> CommandAction { get { return m_CommandAction; } }

        protected void Init(Func<bool> commandCondition, Action<Command> tokenAction)
        {
            m_CommandCondition = commandCondition;
            m_CommandAction = tokenAction;
        }

        /// <summary>
        /// Dispose this object. Clean up run when object is no longer needed. Do NOT call this is manually.
        /// </summary>
        public virtual void Dispose()
        {
            // After Dispose both delegates are null, so a disposed command must not be run or have
            // its condition checked again.
            m_CommandCondition = null;
            m_CommandAction = null;
        }

        /// <summary>
        /// This method is responsible to dispatching the complete event which is used to signify that this command
        /// is finish. I would NOT recommend overriding this method when you are implementing. This method is called
        /// via Coroutine. If you need to make any Asynch calls USE Await or Coroutine and ONLY CALL this when the
        /// operation has fully finished. Doing this will mean your command queue will not start the next command
        /// until this command is completed.
        /// </summary>
        public void CommandCompleted(bool success)
        {
            // With no listener the call does nothing, so a command that is not yet running can
            // report completion without effect.
            if (OnCommandCompleted != null)
                OnCommandCompleted(this, success);
        }
    }
}
