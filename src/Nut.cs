/*
 * A collectible nut that homes in on the player once the player enters its trigger sphere,
 * speeding up as it goes. On arrival it adds itself to the score and then returns to the
 * reusable-object factory or is destroyed. Activate resets its state for reuse. Type derives the
 * kind from the tag or from the last character of the object's name, and that kind picks the idle
 * or "inv" animation for golden nuts. SetMemento and CreateMemento save and restore position,
 * rotation and name.
 */
using UnityEngine;
using FrozenFramework.ReusableObject;
using System;
using FrozenFramework.Patterns;

public class Nut : MonoBehaviour, IReusableObject<ReusableObjectType>, IOriginator
{
    PackedSprite _sprite;
	SphereCollider _sphereCollider;
	Transform _toFollow;
	float _speed;
	Transform _mainCamera;
	bool _isHidden;

    void Start()
    {
        if (Application.loadedLevelName != "gameplay")
            this.Activate();
    }

    void FixedUpdate()
    {
		if (IsActive && _toFollow != null)
		{
			var thisPosition = transform.position;
			var followPosition = _toFollow.position;

			float deltaTime = Time.deltaTime;
			var direction = (followPosition - thisPosition).normalized;
			// Speed grows by 30 units per second, so after 1 s of chasing it is about 30 units/s.
			_speed += 30f * deltaTime;

			var moveStep = _speed * deltaTime;

			// Snaps onto the target when the next step would overshoot it, then collects, so the
			// nut never oscillates around the player.
			if (Vector3.Distance(thisPosition, followPosition) < moveStep)
			{
				transform.position = followPosition;
				Collect();
			}
			else
			{
				transform.position += direction * moveStep;
			}
		}
    }

    public void Activate()
    {
        _toFollow = null;
        this.gameObject.active = true;
		IsActive = true;


        if (_sprite == null)
			_sprite = GetComponent<PackedSprite>();
		if (_sphereCollider == null)
			_sphereCollider = GetComponent<SphereCollider>();
        if (_mainCamera == null)
			_mainCamera = Camera.mainCamera.transform;



		// Restores the magnet radius, because pickup shrinks it to 0.01.
		_sphereCollider.radius = Constants.MagnetRadius;
		_speed = 0;


		_sprite.Hide(false);
		_isHidden = false;


		_sprite.SetDrawLayer(_sprite.drawLayer);

		PlayAnim();
    }

	private void PlayAnim()
	{
		if (!GameManager.HaveInstance)
		{
			_sprite.PlayAnim("idle");

			return;
		}

		switch (Type)
		{
			case ReusableObjectType.Nut:
				_sprite.PlayAnim("idle");
				break;
			case ReusableObjectType.GoldenNutA:
				_sprite.PlayAnim(GameManager.LevelManager.LevelStatistic.GoldenNutA ? "inv" : "idle");
				break;
			case ReusableObjectType.GoldenNutB:
				_sprite.PlayAnim(GameManager.LevelManager.LevelStatistic.GoldenNutB ? "inv" : "idle");
				break;
			case ReusableObjectType.GoldenNutC:
				_sprite.PlayAnim(GameManager.LevelManager.LevelStatistic.GoldenNutC ? "inv" : "idle");
				break;
		}
	}

	public void Deactivate()
	{
		_sprite.RevertToStatic();

        _sprite.Hide(true);
		// Moves the object to z = -200 before it is pooled or destroyed.
		transform.position = new Vector3(0, 0, -200);
		IsActive = false;
		_isHidden = true;

		if (GameManager.ReusableObjectsFactory != null)
		{
			GameManager.ReusableObjectsFactory.DownReusableObject(this);
            this.gameObject.active = false;
		}
		else Destroy(this.gameObject);
	}

	public ReusableObjectType Type
	{
		get
		{
			if (this.gameObject.tag == "Nut")
				return ReusableObjectType.Nut;

			// For tags other than "Nut", the last character of the name decides the kind; any
			// suffix other than A, B or C throws.
			switch (this.gameObject.name[this.gameObject.name.Length - 1])
			{
				case 'A':
					return ReusableObjectType.GoldenNutA;
				case 'B':
					return ReusableObjectType.GoldenNutB;
				case 'C':
					return ReusableObjectType.GoldenNutC;
				default:
					throw new System.Exception("not implemented");
			}
		}
	}

	public bool IsActive { get; private set; }

	public void SetMemento(IMemento memento)
	{
		// Expects a BasicMemento; any other IMemento type makes the cast throw.
		var basicMemento = (BasicMemento)memento;
		transform.position = new Vector3(basicMemento.X, basicMemento.Y, basicMemento.Z);
		transform.eulerAngles = new Vector3(basicMemento.RotationX, basicMemento.RotationY, basicMemento.RotationZ);

		this.name = basicMemento.Name;
	}

	public IMemento CreateMemento()
	{
		return new BasicMemento(this.name, this.transform.position, this.transform.rotation.eulerAngles, Type);
	}

	public void OnTriggerEnter(Collider collider)
	{
        // Only the first player contact sets the target; shrinking the radius to 0.01 stops the
        // magnet area from catching further contacts.
        if (collider.tag == "Player" && _toFollow == null)
        {
            _toFollow = collider.gameObject.transform;
            _sphereCollider.radius = 0.01f;
        }
	}

	private void Collect()
	{
		if (GameManager.FX_Nuts != null)
			GameManager.FX_Nuts.PlayFX();

		if (this.gameObject.tag == "Nut")
		{
			GameManager.Score.CollectNut();
		}
		else
		{
			// Uses the same suffix rule as Type, but an unknown suffix adds nothing instead of
			// throwing.
			switch (this.gameObject.name[this.gameObject.name.Length - 1])
			{
				case 'A':
					GameManager.Score.CollectGoldenNutA();
					break;
				case 'B':
					GameManager.Score.CollectGoldenNutB();
					break;
				case 'C':
					GameManager.Score.CollectGoldenNutC();
					break;
			}
		}

		Deactivate();
	}
}
