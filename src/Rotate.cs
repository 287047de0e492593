/*
 * Spins the object by -0.5 degrees about z every physics step.
 */
using UnityEngine;

public class Rotate : MonoBehaviour
{
	void Start()
	{
	}
	
	void FixedUpdate()
	{
		transform.Rotate(new Vector3(0, 0, -0.5f));
	}
}
