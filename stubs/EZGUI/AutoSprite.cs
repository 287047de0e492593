// Stand-in for EZ GUI's AutoSprite (a sprite built from separate frame textures): as PackedSprite.
public class AutoSprite : AutoSpriteBase
{
}
