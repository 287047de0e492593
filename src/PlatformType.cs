/*
 * Power of the platform the Player touches. Player parses collider tags into this enum, so the tag of every
 * solid body the Player can touch is one of these names or one that Player filters out first (Untagged,
 * Piston, PistonSafe, X1, BossX3, BossX3Missile).
 */
public enum PlatformType
{
	Normal,
	Jump,
	DoubleJump,
	Speed,
	DirectionSwitch,
	GravitySwitch,
	Trap,
	BridgeTrigger,
	DoorTrigger,
	Brake,
	Teleport,
	Wait,
	WallWalk,
	TNT,
	Boost,
	Spikes,
	SpikedBall,
	SpikedBallSmall,
	Neutral
}
