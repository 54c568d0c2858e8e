using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// A command queue holds a list of command containing information about any events that need to be executed.
    /// A simple example is logging in function,
    /// 1: ConnectToEndPoint command - Command to establish connection to a server (via ip address and port).
    /// 2: LoginPOST command - Command to connect using approvably authentication (via username and password)
    /// The flow of executing is to add these commands and execute the command queue. The command queue then executes
    /// each command as it is completed. If any of the command fails, it is terminated and returns an event informing
    /// the class that the command queue has failed.
    /// </summary>
    public class CommandQueue : IDisposable
    {
        public event Action<bool> OnCommandQueueCompleted;

        private List<Command> m_CommandList;
        private Command m_CurrentCommand = null;

        #region Public Access
        public bool IsEmpty { get { return m_CommandList == null || m_CommandList.Count == 0; } }
        #endregion


        public CommandQueue()
        {
            m_CommandList = new List<Command>();
        }

        /// <summary>
        /// Dispose this object. Clean up run when object is no longer needed. Do NOT call this is manually.
        /// </summary>
        public void Dispose()
        {
            if (m_CommandList != null)
            {
                ClearCommand();
                m_CommandList = null;
            }

            if (m_CurrentCommand != null)
            {
                m_CurrentCommand.Dispose();
                m_CurrentCommand = null;
            }
        }

        /// <summary>
        /// This is called when a command is completed. Once it is complete, we clean up the existing command and
        /// execute the next one.
        /// </summary>
        /// <param name="command"></param>
        /// <param name="success"> Value to check if the command was successfully completed.</param>
        private void Command_OnCommandCompleted(Command command, bool success)
        {
            // A late or duplicate completion from a command that is no longer current is ignored,
            // so it cannot advance the queue twice.
            if (m_CurrentCommand != command)
            {
                Debug.LogWarning("The command that was just completed was not the m_CurrentCommand");
                return;
            }

            // The command is disposed before the next one starts, so its delegates are gone before
            // any later step runs.
            m_CurrentCommand.Dispose();
            m_CurrentCommand = null;

            // One failure drops every remaining command and reports failure once; later steps
            // never run.
            if (!success)
            {
                ClearCommand();
                DispatchQueueCompleted(false);
                return;
            }

            ExecuteNextCommand();
        }

        private void ExecuteNextCommand()
        {
            // An empty queue, at Start or after the last step, reports success straight away.
            int count = m_CommandList.Count;
            if (count == 0)
            {
                DispatchQueueCompleted(true);
                return;
            }

            List<Command> commandRemovalList = new List<Command>();

            // Scans from the front. Commands whose condition is false are disposed and collected;
            // the first one whose condition holds becomes current and stops the scan. With
            // conditions false, false, true, the first two are dropped and the third runs.
            for (int i = 0; i < count; i++)
            {
                Command command = m_CommandList[i];
                if (command.CommandCondition())
                {
                    // Removing only this entry inside the loop is fine because the loop breaks
                    // right away, so the index is never used again.
                    m_CommandList.Remove(command);
                    m_CurrentCommand = command;
                    break;
                }
                else
                {
                    command.Dispose();
                    commandRemovalList.Add(command);
                }
            }

            // Skipped commands are removed after the loop because removing them during the indexed
            // scan would shift the later entries.
            for (int i = 0; i < commandRemovalList.Count; i++)
                m_CommandList.Remove(commandRemovalList[i]);

            commandRemovalList.Clear();

            count = m_CommandList.Count;
            // Every remaining command was skipped, so the run counts as successful.
            if (m_CurrentCommand == null && count == 0)
                DispatchQueueCompleted(true);

            if (m_CurrentCommand != null)
            {
                // The handler is attached only now, so only the running command can move the queue
                // forward.
                m_CurrentCommand.OnCommandCompleted += Command_OnCommandCompleted;
                // The action may call CommandCompleted before returning, in which case the next
                // step starts inside this call.
                m_CurrentCommand.CommandAction(m_CurrentCommand);
                return;
            }
        }

        private void DispatchQueueCompleted(bool success)
        {
            if (OnCommandQueueCompleted != null)
                OnCommandQueueCompleted(success);
        }

        public void AddCommand(Action<Command> commandAction)
        {
            SimpleCommand command = new SimpleCommand(() => true, commandAction);

            AddCommand(command);
        }

        public void AddCommand(Func<bool> commandCondition, Action<Command> commandAction)
        {
            SimpleCommand command = new SimpleCommand(commandCondition, commandAction);

            AddCommand(command);
        }

        public void AddCommand(Command command)
        {
            m_CommandList.Add(command);
        }

        /// <summary>
        /// This is the call to a command queue to start running the pre-queued commands.
        /// </summary>
        public void Start()
        {
            ExecuteNextCommand();
        }

        /// <summary>
        /// Call this method to notify the CommandQueue that the command has been completed with it's success.
        /// This should be used instead of using the CommandQueue.CommandCompleted(command, success)
        /// to avoid throwing exception or some minor uplifting because we are passing the current command and not by
        /// finding the command via its name.
        /// </summary>
        /// <param name="success"></param>
        public void CommandCompleted(bool success)
        {
            // Completion can only be reported while a step is running; calling this before Start
            // or after the run ends throws.
            if (m_CurrentCommand == null)
                throw new InvalidOperationException("No command are currently being executed.");

            Command_OnCommandCompleted(m_CurrentCommand, success);
        }

        /// <summary>
        /// Clears the List of commands.
        /// </summary>
        public void ClearCommand()
        {
            foreach (Command command in m_CommandList)
            {
                // Pending commands are unsubscribed and disposed, so none of them can be run or
                // report completion afterwards.
                command.OnCommandCompleted -= Command_OnCommandCompleted;
                command.Dispose();
            }

            m_CommandList.Clear();
        }
    }
}
