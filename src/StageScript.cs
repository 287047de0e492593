/*
 * Clones StageButton 30 times under its parent as three side-by-side blocks of five columns and
 * two rows; for example, i = 17 lands at row 1, column 7.
 */
using UnityEngine;

public class StageScript : MonoBehaviour {

	// Use this for initialization
	private void Start () {
		var button = GameObject.Find("StageButton");
		for(var i = 0; i < 30; i++)
		{
			int row = (i%10) / 5;
			int col = (i / 10) * 5 + (i % 5);
			Debug.Log("row = " + row + "__ column = " + col);
			var go = Instantiate(button, button.transform.position + new Vector3(col*3f, row*1f, 0f), Quaternion.identity) as GameObject;
			go.transform.parent = button.transform.parent;
		}
	}
	
	// Update is called once per frame
	private void Update () {
	
	}
}
