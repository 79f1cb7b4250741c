/*
 * A Goal counts steps from zero up to a fixed total and round-trips through a comma-separated
 * string. Serialize writes the id, total, current step and sub-goal flag using XmlConvert;
 * Deserialize reads them back in that order.
 */
using System;
using System.Xml;

namespace NineWitches
{
	/// <summary>
	/// Defines a journal goal that the player can reach by earning objectives.
	/// </summary>
	public sealed class Goal
	{
		private Goal(GoalId id, Int32 totalSteps, Int32 currentStep, Boolean isSubGoal)
		{
			Id = id;
			TotalSteps = totalSteps;
			CurrentStep = currentStep;
			IsSubGoal = isSubGoal;
		}

		public Goal(GoalId id, Int32 steps)
			: this(id, steps, false)
		{
		}

		public Goal(GoalId id, Int32 steps, Boolean isSubGoal)
			: this(id, steps, 0, isSubGoal)
		{
		}

		public Int32 CurrentStep { get; private set; }

		public static Goal Deserialize(String value)
		{
			if (value == null)
				throw new ArgumentNullException("value");

			var tokens = value.Split(',');
			// Fewer than three fields, or an unknown id at the next check, yields null, but a
			// non-numeric count makes XmlConvert throw.
			if (tokens.Length < 3)
				return null;

			// Six is the length of the prefix, matched case-insensitively, so the bare enum name
			// is what gets parsed.
			if (tokens[0].StartsWith("Goals.", StringComparison.InvariantCultureIgnoreCase))
				tokens[0] = tokens[0].Remove(0, 6);

			GoalId id;
			if (!Enum.TryParse(tokens[0], out id))
				return null;

			var totalSteps = XmlConvert.ToInt32(tokens[1]);
			var currentStep = XmlConvert.ToInt32(tokens[2]);
			// A missing fourth field means not a sub-goal.
			var isSubGoal = tokens.Length > 3 && XmlConvert.ToBoolean(tokens[3]);

			return new Goal(id, totalSteps, currentStep, isSubGoal);
		}

		public GoalId Id { get; private set; }

		/// <summary>
		/// Returns true if the step count has reached its total and the goal is completed.
		/// </summary>
		public Boolean IsCompleted
		{
			get { return CurrentStep == TotalSteps; }
		}

		public Boolean IsSubGoal { get; private set; }

		public static String Serialize(Goal goal)
		{
			if (goal == null)
				throw new ArgumentNullException("goal");

			return String.Format("{0},{1},{2},{3}", goal.Id, XmlConvert.ToString(goal.TotalSteps), XmlConvert.ToString(goal.CurrentStep), XmlConvert.ToString(goal.IsSubGoal));
		}

		public void Step()
		{
			// With a total of 3, calls after the third step leave CurrentStep at 3.
			if (!IsCompleted)
				++CurrentStep;
		}

		public Int32 TotalSteps { get; private set; }

		public override String ToString()
		{
			return Id.ToString();
		}
	}
}
