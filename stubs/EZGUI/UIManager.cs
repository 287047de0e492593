// Stand-in for EZ GUI's UIManager (and its EZCameraSettings): keeps the list of UI cameras that take
// input; AddCamera inserts at an index, RemoveCamera takes one out. No rays are cast.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIManager : MonoBehaviour
{
	public EZCameraSettings[] uiCameras = new EZCameraSettings[0];

	public void AddCamera(Camera cam, LayerMask mask, float depth, int index)
	{
		var cameras = new List<EZCameraSettings>(uiCameras);
		cameras.Insert(Math.Clamp(index, 0, cameras.Count), new EZCameraSettings { camera = cam, mask = mask, rayDepth = depth });
		uiCameras = cameras.ToArray();
	}

	public void RemoveCamera(int index)
	{
		var cameras = new List<EZCameraSettings>(uiCameras);
		cameras.RemoveAt(index);
		uiCameras = cameras.ToArray();
	}
}

public class EZCameraSettings
{
	public Camera camera;
	public LayerMask mask;
	public float rayDepth;
}
