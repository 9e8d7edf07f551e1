using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Windows.Threading;

namespace VelviBex.ServerManagement.Classes.ServerCommands
{
  /// <summary>
  ///  This class represents a command runner that invokes and executes a sequence of commands
  /// </summary>
  class CommandRunner
  {
    /// <summary>
    /// This delegate represents a command invocation step to be executed
    /// </summary>
    /// <param name="command">The command to be executed</param>
    public delegate void CommandStep(CommandInfo command);

    /// <summary>
    /// This delegate is used to indicate the start of a command's execution
    /// </summary>
    public delegate void StepExecutionStartHandler();
    public event StepExecutionStartHandler StepExecutionStart;

    /// <summary>
    /// This delegate is used to indicate the exit of a command's execution due to an error 
    /// or due to execution completion
    /// </summary>
    public delegate void StepExecutionFinishedHandler();
    public event StepExecutionFinishedHandler StepExecutionFinished;

    /// <summary>
    /// This delegate is used to indicate the exit of a command's execution due to an exception
    /// </summary>
    /// <param name="command">The command that was executed, when this exception was thrown</param>
    public delegate void StepExecutionExceptionHandler(CommandInfo command, Exception x);
    public event StepExecutionExceptionHandler StepExecutionException;

    /// <summary>
    /// This data member indicates whether the command execution was successful 
    /// at the end of the commands list or not
    /// </summary>
    private bool _success;
    public bool Success
    {
      get { return _success;  }
      protected set { _success = value;  }
    }

    /// <summary>
    /// This data member indicates the error description in the case
    /// </summary>
    private string _errorMessage;
    public string ErrorMessage
    {
      get { return _errorMessage; }
      protected set { _errorMessage = value; }
    }

    /// <summary>
    /// This data member represent the commands to be executed
    /// </summary>
    private List<CommandInfo> _commandQueue;
    public List<CommandInfo> CommandQueue
    {
      get { return _commandQueue; }
      protected set { _commandQueue = value; }
    }
    private DispatcherOperation[] pendingCommands = null;

    /// <summary>
    /// This data member represent the dispatcher assigned with the command runner
    /// </summary>
    private Dispatcher _dispatcher;
    public Dispatcher Dispatcher
    {
      get { return _dispatcher; }
      protected set { _dispatcher = value; }
    }

    /// <summary>
    /// This contructor initializes the dispatcher and commands queue
    /// </summary>
    /// <param name="dispatcher">The dispatcher of the command runner</param>
    /// <param name="commandQueue">The commands queue to be executed</param>
    public CommandRunner(Dispatcher dispatcher, List<CommandInfo> commandQueue)
    {
      Success = false;
      ErrorMessage = null;
      CommandQueue = commandQueue;
      Dispatcher = dispatcher;
      // With a null queue no operations are created, and ExecuteSteps, cancel and scheduling all
      // do nothing.
      if (CommandQueue != null)
        pendingCommands = new DispatcherOperation[CommandQueue.Count];
    }

    protected void OnStepExecutionStart()
    {
      // Exceptions thrown by subscribers are swallowed so a faulty handler cannot abort or cancel
      // the running step.
      try
      {
        if (StepExecutionStart != null)
          StepExecutionStart();
      }
      catch { }
    }

    protected void OnStepExecutionFinished()
    {
      try
      {
        if (StepExecutionFinished != null)
          StepExecutionFinished();
      }
      catch { }
    }

    protected void OnStepExecutionException(CommandInfo command, Exception x)
    {
      try
      {
        if (StepExecutionException != null)
          StepExecutionException(command, x);
      }
      catch { }
    }

    /// <summary>
    /// This method executes every command in the commans queue 
    /// </summary>
    public void ExecuteSteps()
    {
      for (int i = 0; CommandQueue != null && i < CommandQueue.Count; i++)
        pendingCommands[i] = Dispatcher.BeginInvoke(new CommandStep(this.ExecuteStep), DispatcherPriority.Inactive, CommandQueue[i]);
      // Promotes only the first step; each successful step then promotes the next, so steps run
      // strictly one after another on the dispatcher thread.
      ScheduleNextOperation();
    }

    private void ExecuteStep(CommandInfo command)
    {
      // A null entry ends the run without raising any event and without promoting the steps after
      // it.
      if (command == null)
        // end of steps
        return;
      OnStepExecutionStart();     // triggers start event on EXECUTION START event handler
      try
      {
        command.Run();            // RUN THE COMMAND
        // Each completed step marks the run successful; a later failure sets it back to false.
        Success = true;
        // Raising the next step's priority here only schedules it; it cannot run before this step
        // returns, so the finished event below fires first.
        ScheduleNextOperation();
      }
      catch (Exception x)
      {
        Success = false;
        ErrorMessage = x.Message;
        // Aborts every queued operation so no later step runs after a failure; aborting an
        // operation that has already completed has no effect.
        CancelPendingOperations();
        OnStepExecutionException(command, x);
      }
      // Fires after both success and failure, and after the exception event on failure.
      OnStepExecutionFinished();  // triggers end event on EXECUTION FINISH event handler
    }

    private void CancelPendingOperations()
    {
      if (pendingCommands != null)
        foreach (DispatcherOperation dispatchOp in pendingCommands)
          dispatchOp.Abort();
      return;
    }

    private void ScheduleNextOperation()
    {
      if (pendingCommands != null)
        foreach (DispatcherOperation dispatchOp in pendingCommands)
          if (dispatchOp.Priority == DispatcherPriority.Inactive)
          {
            // ContextIdle lets the dispatcher run the step once higher-priority UI work is done.
            // Steps already promoted or finished no longer report Inactive and are skipped.
            dispatchOp.Priority = DispatcherPriority.ContextIdle;   // execute the next command in queue
            break;
          }
      return;
    }
  }
}
