// Stand-in for EZ GUI's UIStateToggleBtn: a button cycling through named states (host sets `states`,
// e.g. {"on", "off"}); a press moves to the next state, then invokes the method. A state named
// "disabled" (EZ GUI's disabled look) is skipped by the presses.
using System;

public class UIStateToggleBtn : AutoSpriteControlBase
{
	public string[] states = new string[0];
	int _state;

	public string StateName
	{
		get { return _state < states.Length ? states[_state] : null; }
	}

	public void SetToggleState(string stateName)
	{
		for (int i = 0; i < states.Length; i++)
			if (string.Equals(states[i], stateName, StringComparison.OrdinalIgnoreCase))
				_state = i;
	}

	protected override void OnPress()
	{
		for (int i = 1; i <= states.Length; i++)
		{
			int next = (_state + i) % states.Length;
			if (!string.Equals(states[next], "disabled", StringComparison.OrdinalIgnoreCase))
			{
				_state = next;
				return;
			}
		}
	}
}
