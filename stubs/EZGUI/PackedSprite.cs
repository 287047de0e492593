// Stand-in for EZ GUI's PackedSprite (a sprite whose frames come from a packed atlas): all it does
// lives in AutoSpriteBase; the art is not drawn.
public class PackedSprite : AutoSpriteBase
{
}
