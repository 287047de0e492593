/*
 * Level trophies in ascending order: LevelClearScript compares them with >.
 */
public enum TrophyType
{
	None,
	Bronze,
	Silver,
	Gold,
	Diamond
}
