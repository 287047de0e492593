/*
 * An upgradable skill whose level is persisted in PlayerPrefs under its Id. The price of the next
 * point is PriceByPoints indexed by the current level, and it is null once every price has been
 * bought.
 */
using System.Collections.Generic;
using UnityEngine;

public class Skill
{
	public Skill(string id, SkillType skillType, string name, IList<int> priceByPoints)
	{
		this.Id = id;
		this.SkillType = skillType;
		this.Name = name;
		this.PriceByPoints = priceByPoints;
        this.Points = PlayerPrefs.GetInt(this.Id, 0);
	}

	public string Id { get; private set; }
	public SkillType SkillType { get; private set; }
	public string Name { get; private set; }
	public IList<int> PriceByPoints { get; private set; }

	public int Points { get; private set; }

	public int? Price
	{
		get
		{
			if (Points >= PriceByPoints.Count)
				return null;

			return PriceByPoints[Points];
		}
	}

	public int MaxPoints
	{
		get
		{
			return PriceByPoints.Count;
		}
	}

	public void AddPoint()
	{
        // Reloads from PlayerPrefs before incrementing and caps the result at MaxPoints, so the
        // stored value wins over this instance's copy.
        this.Points = PlayerPrefs.GetInt(this.Id, 0);
		this.Points++;
		this.Points = Mathf.Min(this.MaxPoints, this.Points);

        PlayerPrefs.SetInt(this.Id, this.Points);
        PlayerPrefs.Save();
	}
}
