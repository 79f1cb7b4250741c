/*
 * Describes an attack by its damage roll, impact type and read-only melee flag.
 */
using TinyEngine;

namespace NineWitches {
	public interface IAttackDescriptor {
		DiceRoll Damage { get; set; }
		ImpactType ImpactType { get; set; }
		bool Melee { get; }
	}
}
