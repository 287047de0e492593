// Stand-in for EZ GUI's UIRadioBtn: a button with an on/off Value; a press sets it on, then invokes.
public class UIRadioBtn : AutoSpriteControlBase
{
	bool _value;

	public bool Value
	{
		get { return _value; }
		set { _value = value; }
	}

	protected override void OnPress()
	{
		Value = true;
	}
}
