using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SylaTo.Scripting
{
	/// <summary>
	/// Runs scripts side by side, each at most once at a time. A script runs its statements in
	/// order until an awaited command holds it; the hold is checked every update. An awaitable
	/// command that is not awaited keeps updating in the background until it is done.
	/// </summary>
	public sealed class ScriptMachine
	{
		private readonly List<Execution> executions = new List<Execution>();
		private readonly List<AwaitableCommand> backgroundCommands = new List<AwaitableCommand>();

		/// <summary>
		/// Stops every script and drops the background commands.
		/// </summary>
		public void Clear()
		{
			foreach (var execution in executions)
			{
				execution.Script.IsCompleted = true;
			}

			executions.Clear();
			backgroundCommands.Clear();
		}

		/// <summary>
		/// Runs the script now from its start, replacing a run in progress. It returns when the
		/// script ends or an awaited command holds it; a held script goes on in Update.
		/// </summary>
		public void DoScript(Script script)
		{
			Remove(script);
			StartScript(script, true);
		}

		public bool IsExecuting(Script script)
		{
			return Find(script) != null;
		}

		/// <summary>
		/// A paused script keeps its place and counts as executing until it is resumed or stopped.
		/// </summary>
		public void PauseScript(Script script)
		{
			var execution = Find(script);
			if (execution != null)
			{
				execution.IsPaused = true;
			}
		}

		public void ResumeScript(Script script)
		{
			var execution = Find(script);
			if (execution != null)
			{
				execution.IsPaused = false;
			}
		}

		public void StartScript(Script script)
		{
			StartScript(script, false);
		}

		/// <summary>
		/// Starts the script unless it is executing already. An immediate start runs its first
		/// statements at once; otherwise it begins at the next update.
		/// </summary>
		public void StartScript(Script script, bool immediate)
		{
			if (script == null || IsExecuting(script))
			{
				return;
			}

			var execution = new Execution(script);
			script.IsCompleted = false;
			executions.Add(execution);
			if (immediate)
			{
				Run(execution);
			}
		}

		public void StopScript(Script script)
		{
			Remove(script);
		}

		public void Update(GameTime gameTime)
		{
			foreach (var command in backgroundCommands.ToArray())
			{
				command.Update(gameTime);
				if (!command.IsAwaiting && backgroundCommands.Remove(command))
				{
					command.CompleteExecution();
				}
			}

			// Scripts started during this update begin at the next one.
			foreach (var execution in executions.ToArray())
			{
				if (!executions.Contains(execution) || execution.IsPaused)
				{
					continue;
				}

				var command = execution.AwaitedCommand;
				if (command != null)
				{
					command.Update(gameTime);
					if (command.IsAwaiting)
					{
						continue;
					}

					execution.AwaitedCommand = null;
					command.CompleteExecution();
				}

				Run(execution);
			}
		}

		private Execution Find(Script script)
		{
			return executions.Find(e => e.Script == script);
		}

		private void Remove(Script script)
		{
			var execution = Find(script);
			if (execution != null)
			{
				executions.Remove(execution);
				script.IsCompleted = true;
				// The script no longer waits for its command, so the command may clean up.
				execution.AwaitedCommand?.CompleteExecution();
			}
		}

		/// <summary>
		/// Runs statements until the script ends, is held by an awaited command, is paused or
		/// stopped (also by one of its own statements), or restarts: a restart goes on at the next
		/// update, so a script without a wait cannot loop within one frame.
		/// </summary>
		private void Run(Execution execution)
		{
			var statements = execution.Script.Statements;
			while (execution.Index < statements.Count)
			{
				if (!executions.Contains(execution) || execution.IsPaused)
				{
					return;
				}

				var statement = statements[execution.Index];
				switch (statement.StatementType)
				{
					case StatementType.If:
						execution.Index++;
						if (!((SelectionStatement)statement).Evaluate())
						{
							execution.Index = SkipBranch(statements, execution.Index, true);
						}

						break;

					case StatementType.Else:
						// Reached at the end of the taken branch.
						execution.Index = SkipBranch(statements, execution.Index + 1, false);
						break;

					case StatementType.Endif:
						execution.Index++;
						break;

					case StatementType.Restart:
						execution.Index = 0;
						return;

					case StatementType.Return:
						execution.Index = statements.Count;
						break;

					default:
						var command = (Command)statement;
						if (!command.CanBeginExecution())
						{
							return;
						}

						execution.Index++;
						var awaitable = command as AwaitableCommand;
						if (awaitable != null && backgroundCommands.Remove(awaitable))
						{
							awaitable.CompleteExecution();
						}

						command.Execute();
						if (awaitable != null)
						{
							if (awaitable.MustAwait)
							{
								if (awaitable.IsAwaiting)
								{
									execution.AwaitedCommand = awaitable;
									return;
								}

								awaitable.CompleteExecution();
							}
							else if (awaitable.IsAwaiting)
							{
								backgroundCommands.Add(awaitable);
							}
							else
							{
								awaitable.CompleteExecution();
							}
						}

						break;
				}
			}

			if (executions.Remove(execution))
			{
				execution.Script.IsCompleted = true;
			}
		}

		/// <summary>
		/// Returns the index after the end of the branch starting at index: after the matching
		/// endif, or after the matching else when stopAtElse is set. Nested ifs are skipped whole.
		/// </summary>
		private static int SkipBranch(IReadOnlyList<Statement> statements, int index, bool stopAtElse)
		{
			var depth = 0;
			for (; index < statements.Count; index++)
			{
				switch (statements[index].StatementType)
				{
					case StatementType.If:
						depth++;
						break;

					case StatementType.Else:
						if (depth == 0 && stopAtElse)
						{
							return index + 1;
						}

						break;

					case StatementType.Endif:
						if (depth == 0)
						{
							return index + 1;
						}

						depth--;
						break;
				}
			}

			return index;
		}

		/// <summary>
		/// One run of a script: the next statement and the command holding it, if any.
		/// </summary>
		private sealed class Execution
		{
			internal Execution(Script script)
			{
				Script = script;
			}

			internal AwaitableCommand AwaitedCommand { get; set; }

			internal int Index { get; set; }

			internal bool IsPaused { get; set; }

			internal Script Script { get; }
		}
	}
}
