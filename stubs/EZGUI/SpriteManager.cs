// Stand-in for EZ GUI's SpriteManager (batches sprites into one mesh): keeps the sprites added to it.
using System.Collections.Generic;
using UnityEngine;

public class SpriteManager : MonoBehaviour
{
	public List<SpriteRoot> sprites = new List<SpriteRoot>();

	public void AddSprite(SpriteRoot sprite)
	{
		sprites.Add(sprite);
	}
}
