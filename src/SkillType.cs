/*
 * Skills bought with points in the store. The names are part of the PlayerPrefs keys
 * (Constants.VirtualSkillId) and of the store's analytics page names.
 */
public enum SkillType
{
	MagnetArea
}
