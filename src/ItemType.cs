/*
 * Consumable items. The names are part of the PlayerPrefs keys (Constants.VirtualItemId) and of the
 * analytics labels, so they must not be renamed.
 */
public enum ItemType
{
	Nut,
	GoldenNut,
	Shield,
	Checkpoint,
	Skip
}
