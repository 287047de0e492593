/*
 * Builds the skill table once at construction and looks skills up by type. Only MagnetArea is
 * registered, with seven prices, so any other type throws KeyNotFoundException.
 */
using System.Collections.Generic;

public class SkillsManager
{
	public SkillsManager()
	{
        this.RegisterSkills();
	}

    private IDictionary<SkillType, Skill> Skills { get; set; }

    private void RegisterSkills()
    {
		this.Skills = new Dictionary<SkillType, Skill>();
        this.Skills[SkillType.MagnetArea] = new Skill(Constants.VirtualSkillId(SkillType.MagnetArea), SkillType.MagnetArea, Strings.Get(StringsKeys.MagnetDisplayName), new int[] { 60, 100, 180, 320, 580, 1040, 1880 });
    }

    public Skill this[SkillType skillType]
    {
        get
        {
            return this.Skills[skillType];
        }
    }
}
