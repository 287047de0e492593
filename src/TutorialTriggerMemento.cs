/*
 * Extends BasicMemento with a trigger's box collider size, kept as an x, y, z float array, and its
 * tip keys. It is always typed as TutorialTrigger.
 */
using UnityEngine;

[System.Serializable]
public class TutorialTriggerMemento : BasicMemento
{
	public TutorialTriggerMemento(string name, Vector3 position, Vector3 rotation, Vector3 colliderSize, StringsKeys[] text)
		:base(name, position, rotation, ReusableObjectType.TutorialTrigger)
	{        
		ColliderSize = new float[] { colliderSize.x, colliderSize.y, colliderSize.z };
		Text = text;
	}
	
	public float[] ColliderSize { get; private set; }
	public StringsKeys[] Text { get; private set; }
}
