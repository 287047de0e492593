// Small helpers the example's scenes use to build objects in code (the part a Unity scene file plays).
using UnityEngine;

static class Build
{
	// The layers that the UI cameras show and take touches on (the level is on the default layer, its
	// scenery on 8 and 9, and the game moves what it hides to 13).
	public const int UiLayer = 10, PopupLayer = 11;

	// A new active object under parent (or at the root) at the given local position.
	public static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
	{
		var go = new GameObject(name);
		if (parent != null)
			go.transform.parent = parent.transform;
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	// An object with an AudioSource holding a blank clip of the given length.
	public static AudioSource Sound(string name, GameObject parent = null, float length = 1f)
	{
		var source = Obj(name, parent).AddComponent<AudioSource>();
		source.clip = new AudioClip(name, length);
		return source;
	}

	// A button that invokes method on script when pressed.
	public static T Button<T>(string name, GameObject parent, MonoBehaviour script, string method, float x = 0, float y = 0) where T : AutoSpriteControlBase
	{
		var button = Obj(name, parent, x, y).AddComponent<T>();
		button.scriptWithMethodToInvoke = script;
		button.methodToInvoke = method;
		return button;
	}

	public static UIButton Button(string name, GameObject parent, MonoBehaviour script, string method, float x = 0, float y = 0)
	{
		return Button<UIButton>(name, parent, script, method, x, y);
	}

	public static SpriteText Text(string name, GameObject parent)
	{
		return Obj(name, parent).AddComponent<SpriteText>();
	}

	// A sprite that can play the named animations (non-looping, 0.5 s each unless added otherwise).
	public static PackedSprite Sprite(string name, GameObject parent, params string[] anims)
	{
		return Anims(Obj(name, parent).AddComponent<PackedSprite>(), anims);
	}

	public static PackedSprite Anims(PackedSprite sprite, params string[] anims)
	{
		foreach (var anim in anims)
			sprite.AddAnim(anim);
		return sprite;
	}

	// A visible text under parent (what the inspector would have typed in).
	public static SpriteText Label(GameObject parent, string text, string name = "Label")
	{
		var label = Text(name, parent);
		label.Text = text;
		return label;
	}

	public static UIButton LabeledButton(string name, GameObject parent, MonoBehaviour script, string method, string text, float x = 0, float y = 0)
	{
		var button = Button(name, parent, script, method, x, y);
		Label(button.gameObject, text);
		return button;
	}

	// Pop-up root: Script, labels, three buttons and the camera that slides in; returns that camera.
	public static Camera Popup(GameObject popup)
	{
		var script = Obj("Script", popup).AddComponent<PopupScript>();
		Text("TitleLabel", popup);
		Text("ContentLabel", popup);
		Sprite("BlackBackground", popup);
		foreach (var side in new[] { "Left", "Center", "Right" })
			Text(side + "Label", Button(side + "Button", popup, script, side + "Click").gameObject);
		var camera = Obj("PopupCamera", popup, 0, -20, -10).AddComponent<Camera>();
		Layer(popup, PopupLayer);
		return camera;
	}

	// Puts go and everything under it on the layer.
	public static void Layer(GameObject go, int layer)
	{
		go.layer = layer;
		for (int i = 0; i < go.transform.childCount; i++)
			Layer(go.transform.GetChild(i).gameObject, layer);
	}

	// The UI manager's entry for a camera that takes UI rays on the layer.
	public static EZCameraSettings CameraSettings(Camera camera, int layer)
	{
		var settings = new EZCameraSettings();
		settings.camera = camera;
		settings.mask.value = 1 << layer;
		settings.rayDepth = 100;
		return settings;
	}
}
