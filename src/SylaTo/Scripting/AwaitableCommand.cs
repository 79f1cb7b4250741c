using System.Reflection;
using Microsoft.Xna.Framework;

namespace SylaTo.Scripting
{
	/// <summary>
	/// A command the script can wait for. It is awaited when the line carries the await keyword,
	/// or always when the class has the ForceAwait attribute. While awaited, the script machine
	/// calls Update every frame until IsAwaiting turns false, then CompleteExecution.
	/// </summary>
	public abstract class AwaitableCommand : Command
	{
		protected AwaitableCommand(Script script, string source, StatementArgs args, int clauseCount = 0, params string[] supportedFlags)
			: base(script, StatementType.AwaitableCommand, source, args, clauseCount, supportedFlags)
		{
			AwaitMode = GetType().GetCustomAttribute<ForceAwaitAttribute>(true) != null
				? CommandAwaitMode.AlwaysAwait
				: CommandAwaitMode.AwaitFlag;
		}

		public CommandAwaitMode AwaitMode { get; }

		/// <summary>
		/// True while the work started by OnExecute is still running; false for commands with
		/// nothing to wait on.
		/// </summary>
		public virtual bool IsAwaiting => false;

		/// <summary>
		/// Whether the script waits for this command: the await keyword or a forced await.
		/// </summary>
		public bool MustAwait => AwaitMode == CommandAwaitMode.AlwaysAwait || Args.Await;

		/// <summary>
		/// Called once the script stops waiting for the command.
		/// </summary>
		public void CompleteExecution()
		{
			OnExecutionCompleted();
		}

		public void Update(GameTime gameTime)
		{
			OnUpdate(gameTime);
		}

		protected virtual void OnExecutionCompleted()
		{
		}

		protected virtual void OnUpdate(GameTime gameTime)
		{
		}
	}
}
