using System.Collections.Generic;
using System.Threading;
using System;
using System.Windows;
using System.Windows.Threading;
using QuavoVik.Communication;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Modules;

namespace QuavoVik.Sequencer.Business
{
	#region EventArgs

	/// <summary>
	/// EvenType used in <see cref="SequenceWorker.CommandExecuted"/>.
	/// </summary>
	public class CommandExecutedEventArgs : EventArgs
	{
		/// <summary>
		/// DateTime when command was executed.
		/// </summary>
		public DateTime DateTime { get; set; }

		/// <summary>
		/// Command that was sent.
		/// </summary>
		public string Command { get; set; }

		/// <summary>
		/// Reply received.
		/// </summary>
		public string Reply { get; set; }

		/// <summary>
		/// Current cycle number.
		/// </summary>
		public int Cycle { get; set; }

		/// <summary>
		/// True if sent command/reply failed.
		/// </summary>
		public bool IsError { get; set; }

		/// <summary>
		/// Sequence index of executed command.
		/// </summary>
		public int Index { get; set; }
	}

	public class CommandDurationChangedEventArgs : EventArgs
	{
		public int CommandDuration
		{
			get;
			private set;
		}

		public CommandDurationChangedEventArgs(int commandDuration)
		{
			this.CommandDuration = commandDuration;
		}
	}

	public class ValueFormatChangedEventArgs : EventArgs
	{
		public ValueFormat ValueFormat { get; set; }

		public ValueFormatChangedEventArgs(ValueFormat valueFormat)
		{
			this.ValueFormat = valueFormat;
		}
	}

	public class SequenceStateChangedEventArgs : EventArgs
	{
		public SequenceState State { get; set; }

		public SequenceStateChangedEventArgs(SequenceState state)
		{
			State = state;
		}
	}

	#endregion


	/// <summary>
	/// Checked before the built-in value-format commands, so an injected parser can take over any
	/// command text.
	/// </summary>
	public interface ICommandParser
	{
		bool IsCommand(string command);
		string ExecuteCommand(string command);
	}


	/// <summary>
	/// Implements the logics to perform a communication sequence.
	/// </summary>
	public class SequenceWorker
	{
		#region Fields

		private readonly ManualResetEvent _shutdownEvent;
		private readonly ManualResetEvent _pauseEvent;
		private readonly IDevice _device;
		private readonly ICommandParser _commandParser;
		private readonly ValueFormatParser _valueFormatParser;
		private Thread _thread;

		#endregion

		private const string TagComment = "//";
		/// <summary>
		/// Static, so IsRunning reports a run from any worker instance.
		/// </summary>
		private static SequenceWorker _runningSequence;


		/// <summary>
		/// Constructor.
		/// </summary>
		public SequenceWorker(IDevice device, ICommandParser commandParser)
		{
			_device = device;
			_commandParser = commandParser;
			_valueFormatParser = new ValueFormatParser();
			_shutdownEvent = new ManualResetEvent(false);
			// Created signalled, so a new worker does not block on pause.
			_pauseEvent = new ManualResetEvent(true);

			// A DispatcherTimer ticks on the thread that created it, so the worker has to be built
			// on the UI thread for its duration ticks to reach the UI.
			_durationTimer = new DispatcherTimer();
			_durationTimer.Interval = TimeSpan.FromSeconds(1);
			_durationTimer.Tick += DurationTimer_OnTick;
		}

		#region Public Methods

		/// <summary>
		/// Starts the sequence.
		/// </summary>
		/// <param name="sequenceSettings">Configuration what and how often to execute.</param>
		public void Start(SequenceSettings sequenceSettings)
		{
			// start background thread
			if (_thread == null || !_thread.IsAlive)
			{
				// Both events are reset before each start, because a Stop from the previous run
				// leaves shutdown signalled.
				_shutdownEvent.Reset();
				_pauseEvent.Set();
				_thread = new Thread(DoWork);
				_thread.IsBackground = true;
				_thread.Start(sequenceSettings);

                // Updates UI
                FireSequenceStateChanged(new SequenceStateChangedEventArgs(SequenceState.Running));
			}
			else
			{
				// toggle pause state
				if (_pauseEvent.WaitOne(0))
				{
					// Pause takes effect only before the next step starts; a step that is already
					// executing or waiting runs to its end.
					_pauseEvent.Reset();

                    // Updates UI
                    FireSequenceStateChanged(new SequenceStateChangedEventArgs(SequenceState.Paused));
                }
				else
				{
					_pauseEvent.Set();

                    // Updates UI
                    FireSequenceStateChanged(new SequenceStateChangedEventArgs(SequenceState.Running));
                }
			}
		}

		/// <summary>
		/// Stops the sequence.
		/// </summary>
		public void Stop()
		{
			if (_thread != null)
			{
				// Setting pause as well releases a paused thread, so it can see the shutdown and
				// the Join can return.
				_shutdownEvent.Set();
				_pauseEvent.Set();
				// Blocks the caller until the current step finishes, which can include a device
				// command or a restart wait.
				_thread.Join();
				_thread = null;
			}

            // Updates UI
            FireSequenceStateChanged(new SequenceStateChangedEventArgs(SequenceState.Ready));
		}

		/// <summary>
		/// Gets whether the sequence is already running.
		/// </summary>
		/// <returns></returns>
		public static bool IsRunning()
		{
			return _runningSequence != null;
		}

		#endregion


		#region Private Methods

		private void DoWork(object args)
		{
			// Items is the live list, so edits made during a run change which steps execute and
			// where the run stops.
			SequenceSettings sequenceSettings = (SequenceSettings)args;
			IList<SequenceItem> items = sequenceSettings.Sequence.Items;

			int currentIndex = 0;
			int currentTargetCycle = 1;

			// Set only inside the worker thread, so IsRunning stays false briefly after Start
			// returns.
			_runningSequence = this;

			// An empty sequence skips the loop, and the state goes straight back to Ready.
			while (currentIndex < items.Count)
			{
				// stay in pause state
				_pauseEvent.WaitOne(-1);

                // check if the thread was terminated while paused
                if (_shutdownEvent.WaitOne(0))
                {
                    break;
                }

                // try parsing item
                SequenceItem item = items[currentIndex];

				// don't execute anything on comment
				if (!item.Command.StartsWith(TagComment))
				{
					string reply = string.Empty;
					uint startUpResetCounter = 0;

					// get start up counter if restart flag is set
					if (item.IsRestart)
					{
						// The counter is read before the command is sent, so the wait afterward
						// can detect the restart that the command causes.
						startUpResetCounter = _device.GetStartUpCounter();
					}

					// execute non empty commands
					if (!string.IsNullOrEmpty(item.Command))
					{
						if (_commandParser != null && _commandParser.IsCommand(item.Command))
						{
							reply = _commandParser.ExecuteCommand(item.Command);
						}
						else if (_valueFormatParser.IsCommand(item.Command))
						{
							reply = _valueFormatParser.ExecuteCommand(item.Command, ref _valueFormat);
							FireValueFormatChanged(new ValueFormatChangedEventArgs(this.ValueFormat));
						}
						else
						{
							reply = SendCommand(item.Command, this.ValueFormat, sequenceSettings.RetryOnError);
                        }
					}


					// check for error
					bool isError = IsErrorReply(item.Command, reply);

					// raise event
					CommandExecutedEventArgs exArgs = new CommandExecutedEventArgs()
					{
						DateTime = DateTime.Now,
						Command = item.Command,
						Reply = reply,
						Cycle = currentTargetCycle,
						IsError = isError,
						Index = currentIndex
					};
					FireCommandExecuted(exArgs);

					// terminate sequence if StopOnError is set and error occured
					if (isError && StopOnError)
					{
						break;
					}

					// wait for restart
					if (item.IsRestart)
					{
						_device.WaitForRestart(startUpResetCounter);
					}
					else
					{
						// wait for duration
						TimeSpan duration = TimeSpan.FromSeconds(item.DurationSeconds);

						if (duration > TimeSpan.Zero)
						{
							_durationTimerCounter = 0;
							_durationTimer.Start();

							// Waiting on the shutdown event rather than sleeping lets Stop end a
							// long duration early.
							_shutdownEvent.WaitOne(duration);

							_durationTimer.Stop();
						}
					}
				}

				// goto next item
				currentIndex++;

				// reached end?
				if (currentIndex >= items.Count)
				{
					// next cycle
					currentTargetCycle++;

					// continue with first item if more iterations are wanted
					// or the loop should run infinitely (-1) until Stop triggered by GUI
					if (currentTargetCycle <= sequenceSettings.TargetCycles || sequenceSettings.TargetCycles == -1)
					{
						currentIndex = 0;
					}
				}
			}

			_runningSequence = null;

			// This runs after every run that ends, whether by stop, error or finishing, so device
			// string formats are reset for later commands.
			try
			{
				// Note: other tools may have changed decimal_separator and digit_grouping
				_device.InitStringFormatParameters();
			}
			catch (DeviceException)
			{
				// could not init parameters - maybe because of invalid permissions
			}


			// Updates UI
			FireSequenceStateChanged(new SequenceStateChangedEventArgs(SequenceState.Ready));
        }

		/// <summary>
		/// With retry enabled, a failed command waits for a device restart and is sent once more
		/// with retry turned off, so there are at most two attempts.
		/// </summary>
		private string SendCommand(string command, ValueFormat valueFormat, bool retryOnError)
		{
			string reply;

			try
			{
				reply = _device.ExecuteCommand(command, valueFormat);
			}
			catch (DeviceException ex)
			{
				// could not execute command
				// if a device restart happened, re-issue the command once
                // fail after second try
				if (retryOnError)
				{
					_device.WaitForRestart(0);
					reply = SendCommand(command, valueFormat, false);
				}
				else
				{
                    // The ErrorText prefix is what makes IsErrorReply flag this reply as an error.
                    reply = ErrorText + " - " + ex.Message;
                }
			}

			return reply;
		}

        private const string ErrorText = "<Error>";
		
		/// <summary>
		/// Errors are replies starting with "E:", error-prefixed failures, and "p:" replies other
		/// than "p:00", except when the command itself is the "p:" read.
		/// </summary>
		private bool IsErrorReply(string command, string reply)
		{
			bool isError = 	false;

			// check for error
			isError = isError |
				reply.StartsWith("E:") |
				(reply.StartsWith("p:") && !reply.StartsWith("p:00") && command != "p:") | // only "p:" read command is allowed to return port error, so beware to set otherwise
                reply.StartsWith(ErrorText);

			return isError;
		}

		#endregion


		#region Command Duration

		private ValueFormat _valueFormat;

		public ValueFormat ValueFormat
		{
			get { return _valueFormat; }
			set { _valueFormat = value; }
		}

		private DispatcherTimer _durationTimer;

		/// <summary>
		/// Triggered when command duration changes
		/// </summary>
		public event EventHandler<CommandDurationChangedEventArgs> CommandDurationChanged;

		private void FireCommandDurationChanged(CommandDurationChangedEventArgs args)
		{
			if (CommandDurationChanged != null)
			{
				CommandDurationChanged(this, args);
			}
		}

		private int _durationTimerCounter;

		/// <summary>
		/// Counts whole seconds elapsed in the current wait, restarting from zero at each step.
		/// </summary>
		private void DurationTimer_OnTick(object sender, EventArgs args)
		{
			_durationTimerCounter++;

			// raise event
			FireCommandDurationChanged(new CommandDurationChangedEventArgs(_durationTimerCounter));
		}

		#endregion


		#region Events

		/// <summary>
		/// Triggered when a device command was executed.
		/// </summary>
		public event EventHandler<CommandExecutedEventArgs> CommandExecuted;

		private void FireCommandExecuted(CommandExecutedEventArgs args)
		{
            if (CommandExecuted != null)
            {
                CommandExecuted(this, args);
            }
        }

		/// <summary>
		/// Triggered when the sequence state changes.
		/// </summary>
		public event EventHandler<SequenceStateChangedEventArgs> SequenceStateChanged;

		private void FireSequenceStateChanged(SequenceStateChangedEventArgs args)
		{
			if (SequenceStateChanged != null)
			{
				SequenceStateChanged(this, args);
			}
		}

		/// <summary>
		/// ValueFormat change event
		/// </summary>
		public event EventHandler<ValueFormatChangedEventArgs> ValueFormatChanged;

		private void FireValueFormatChanged(ValueFormatChangedEventArgs args)
		{
			if (ValueFormatChanged != null)
			{
				ValueFormatChanged(this, args);
			}
		}

		#endregion


		public bool StopOnError { get; set; }
	}
}
