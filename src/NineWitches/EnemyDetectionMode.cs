/*
 * Enemy detection modes: the current avatar or a nearby avatar.
 */
namespace NineWitches {
	public enum EnemyDetectionMode {
		CurrentAvatar,
		NearbyAvatar
	}
}
