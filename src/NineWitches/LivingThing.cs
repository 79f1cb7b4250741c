/*
 * Damageable thing set up to move by walking, without an interaction frame.
 */
using SylaTo.Scripting;

namespace NineWitches
{
	[TinyEntity]
	public class LivingThing : DamageableThing
	{
		public LivingThing(string name) : base(name)
		{
			MovementStyle = MovementStyle.Walk;
			HasInteractionFrame = false;
		}
	}
}
