// Stand-in for EZ GUI's UIButton: a plain AutoSpriteControlBase (Press invokes its method).
public class UIButton : AutoSpriteControlBase
{
}
