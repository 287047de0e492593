// Stand-in for EZ GUI's UIPanelManager: its panels are the direct children of its object. At load every
// panel stays active for one full frame, then all but the initial one (`initialPanel`, default the first
// child) are deactivated, as EZ GUI's deactivateAllButInitialAtStart does. BringIn activates the named
// panel (case-insensitive), deactivates the others and prints "panel: <name>"; no transitions are played.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPanelManager : MonoBehaviour
{
	public enum MENU_DIRECTION { Forwards, Backwards, Auto }

	public string initialPanel;
	string _current;
	int _updates;

	List<GameObject> Panels()
	{
		var panels = new List<GameObject>();
		for (int i = 0; i < transform.childCount; i++)
			panels.Add(transform.GetChild(i).gameObject);
		return panels;
	}

	void Update()
	{
		// The first Update is in the load frame; the second one, a frame later, hides the others.
		if (_updates >= 2 || ++_updates < 2)
			return;
		List<GameObject> panels = Panels();
		string shown = _current ?? initialPanel ?? (panels.Count > 0 ? panels[0].name : null);
		foreach (GameObject panel in panels)
			if (!string.Equals(panel.name, shown, StringComparison.OrdinalIgnoreCase))
				panel.SetActiveRecursively(false);
	}

	public void BringIn(string panelName, MENU_DIRECTION dir)
	{
		List<GameObject> panels = Panels();
		GameObject target = panels.Find(p => string.Equals(p.name, panelName, StringComparison.OrdinalIgnoreCase));
		if (target == null)
			return;
		_current = target.name;
		Engine.Print("panel: " + target.name);
		foreach (GameObject panel in panels)
			if (panel != target)
				panel.SetActiveRecursively(false);
		target.SetActiveRecursively(true);
	}
}
