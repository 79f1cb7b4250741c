using System;
using TinyEngine;

namespace SylaTo.Scripting
{
	/// <summary>
	/// Base of every script line. The constructor checks the clause count and the flags, so a
	/// subclass constructor sees exactly the clauses it declared.
	/// </summary>
	public abstract class Statement
	{
		#region Flags

		// Every flag is written in scripts as '#' plus the kebab-case form of the constant name,
		// e.g. SpeedFactorFlag = "#speed-factor"; a value follows a colon ("#speed-factor:0.5").
		public const string AbsoluteFlag = "#absolute";
		public const string AllFlag = "#all";
		public const string AmountFlag = "#amount";
		public const string AnimationFlag = "#animation";
		public const string AnyEndFlag = "#any-end";
		public const string AnywhereFlag = "#anywhere";
		public const string AreaFlag = "#area";
		public const string AtlasFolderFlag = "#atlas-folder";
		public const string BackgroundFlag = "#background";
		public const string BottomFlag = "#bottom";
		public const string BounceDelayFlag = "#bounce-delay";
		public const string BouncesFlag = "#bounces";
		public const string CategoryFlag = "#category";
		public const string CodeFlag = "#code";
		public const string DecimalsFlag = "#decimals";
		public const string DeferredFlag = "#deferred";
		public const string DisabledFlag = "#disabled";
		public const string DurationFlag = "#duration";
		public const string EntryPointFlag = "#entry-point";
		public const string FaceFlag = "#face";
		public const string FadeFlag = "#fade";
		public const string FadeModeFlag = "#fade-mode";
		public const string FastFlag = "#fast";
		public const string FileFlag = "#file";
		public const string FlipFlag = "#flip";
		public const string FocusFlag = "#focus";
		public const string GripFlag = "#grip";
		public const string HiddenFlag = "#hidden";
		public const string ImageFlag = "#image";
		public const string ImmediateFlag = "#immediate";
		public const string IndexFlag = "#index";
		public const string InventoryFlag = "#inventory";
		public const string KeepSoundsFlag = "#keep-sounds";
		public const string LeftFlag = "#left";
		public const string LevelFlag = "#level";
		public const string LimitFlag = "#limit";
		public const string LiteralFlag = "#literal";
		public const string LocalizationIdFlag = "#localization-id";
		public const string LoopedFlag = "#looped";
		public const string MaximumWidthFlag = "#maximum-width";
		public const string MinimumDistanceFlag = "#minimum-distance";
		public const string MusicFlag = "#music";
		public const string NoAwaitFlag = "#no-await";
		public const string OffsetFlag = "#offset";
		public const string OnceFlag = "#once";
		public const string OrientationFlag = "#orientation";
		public const string PanFlag = "#pan";
		public const string ParentFlag = "#parent";
		public const string PitchFlag = "#pitch";
		public const string PivotFlag = "#pivot";
		public const string PopModeFlag = "#pop-mode";
		public const string PositionFlag = "#position";
		public const string PrecisionFlag = "#precision";
		public const string RandomFlag = "#random";
		public const string RelativeFlag = "#relative";
		public const string ReplaceFlag = "#replace";
		public const string RequiresFlag = "#requires";
		public const string ReverseFlag = "#reverse";
		public const string RightFlag = "#right";
		public const string RoomAtlasFlag = "#room-atlas";
		public const string RoomSoundCueFlag = "#room-sound-cue";
		public const string ScaleFlag = "#scale";
		public const string SilentFlag = "#silent";
		public const string SizeFlag = "#size";
		public const string SoundsFlag = "#sounds";
		public const string SpeedFactorFlag = "#speed-factor";
		public const string StateFlag = "#state";
		public const string StepsFlag = "#steps";
		public const string TagsFlag = "#tags";
		public const string ThingFlag = "#thing";
		public const string TransientFlag = "#transient";
		public const string TweenFlag = "#tween";
		public const string UnparentFlag = "#unparent";
		public const string VelocityFlag = "#velocity";
		public const string VolumeFlag = "#volume";

		#endregion

		protected Statement(Script script, StatementType statementType, string source, StatementArgs args, int clauseCount)
			: this(script, statementType, source, args, clauseCount, null)
		{
		}

		private protected Statement(Script script, StatementType statementType, string source, StatementArgs args, int clauseCount, string[] supportedFlags)
		{
			Script = script ?? throw new ArgumentNullException(nameof(script));
			Args = args ?? throw new ArgumentNullException(nameof(args));
			StatementType = statementType;
			Source = source;
			ClauseCount = clauseCount;

			// The count must match exactly: optional values are written as flags.
			if (args.Clauses.Count != clauseCount)
			{
				ScriptExceptionBuilder.ThrowClauseError(this);
			}

			foreach (var flag in args.Flags)
			{
				if (supportedFlags == null || Array.IndexOf(supportedFlags, flag.Name) < 0)
				{
					ScriptExceptionBuilder.ThrowUnrecognizedFlagError(this, flag.Name);
				}
			}
		}

		/// <summary>
		/// Gets the parsed clauses, flags and await keyword of the line.
		/// </summary>
		public StatementArgs Args { get; }

		/// <summary>
		/// Gets the number of clauses the statement takes.
		/// </summary>
		public int ClauseCount { get; }

		/// <summary>
		/// Gets the statement keyword, the first token of the line.
		/// </summary>
		public string Name => Args.Owner;

		/// <summary>
		/// Gets the script that owns the statement.
		/// </summary>
		public Script Script { get; }

		/// <summary>
		/// Gets the raw source line, quoted in error messages.
		/// </summary>
		public string Source { get; }

		/// <summary>
		/// Gets the kind of statement (a condition, a jump or a command), which drives the flow.
		/// </summary>
		public StatementType StatementType { get; }

		protected T[] CheckEntities<T>(int clauseIndex) where T : Entity
		{
			return CheckEntities<T>(Args.Clauses[clauseIndex]);
		}

		/// <summary>
		/// A comma list of entity names; "null" items give null elements.
		/// </summary>
		protected T[] CheckEntities<T>(string value) where T : Entity
		{
			return Parser.ParseEntities<T>(this, value);
		}

		protected T CheckEntity<T>(int clauseIndex) where T : Entity
		{
			return Parser.ParseEntity<T>(this, clauseIndex);
		}

		/// <summary>
		/// Resolves "null", "this", an entity macro or an entity name; an unknown name is an error.
		/// </summary>
		protected T CheckEntity<T>(string name) where T : Entity
		{
			return Parser.ParseEntity<T>(this, name);
		}

		/// <summary>
		/// The clause must be one of the keywords, matched case-sensitively.
		/// </summary>
		protected void CheckKeyword(int clauseIndex, params string[] keywords)
		{
			var value = Args.Clauses[clauseIndex];
			if (Array.IndexOf(keywords, value) < 0)
			{
				ScriptExceptionBuilder.ThrowUnrecognizedKeywordError(this, value);
			}
		}

		protected string CheckName(int clauseIndex)
		{
			return Parser.ParseName(this, clauseIndex);
		}

		protected string CheckName(string name)
		{
			return Parser.ParseName(this, name);
		}

		/// <summary>
		/// Returns the routine named by the clause, or null for "null".
		/// </summary>
		protected Script CheckRoutine(int clauseIndex)
		{
			return Parser.ParseRoutine(this, clauseIndex);
		}

		/// <summary>
		/// A null name (no song) passes; any other name must be registered with the sound engine.
		/// </summary>
		protected void CheckSongName(string name)
		{
			if (name != null && !SoundEngine.IsSongNameRegistered(name))
			{
				ScriptExceptionBuilder.ThrowSongNotRegisteredError(this, name);
			}
		}

		/// <summary>
		/// The tag must be declared (with the tag statement) and be a valid name.
		/// </summary>
		protected void CheckTag(string name)
		{
			if (!GameSession.Current.TinyScript.IsTagDefined(name))
			{
				ScriptExceptionBuilder.ThrowUndeclaredTagError(this, name);
			}

			Parser.ParseName(this, name);
		}

		/// <summary>
		/// The room's content library is searched first, then the session's unless the statement
		/// carries the room-sound-cue flag. Returns null when no cue has the name.
		/// </summary>
		protected SoundCue GetSoundCue(string name)
		{
			var cue = GameSession.Current.Room?.ContentLibrary?.GetSoundCue(name);
			if (cue == null && !HasFlag(RoomSoundCueFlag))
			{
				cue = GameSession.Current.ContentLibrary.GetSoundCue(name);
			}

			return cue;
		}

		/// <summary>
		/// Cues declared in a session script live as long as the session; elsewhere they belong to
		/// the current room (null when no room is loaded).
		/// </summary>
		private protected static ContentLibrary GetTargetContentLibrary(SoundCueCommand command)
		{
			return command.Script.ScriptType == ScriptType.Session
				? GameSession.Current.ContentLibrary
				: GameSession.Current.Room?.ContentLibrary;
		}

		protected bool HasFlag(string name)
		{
			return Args.Flags.Contains(name);
		}
	}
}
