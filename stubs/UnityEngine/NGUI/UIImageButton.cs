// Stands in for the NGUI toolkit: a button that swaps its sprite for hover, press and disabled states.
using UnityEngine;

public class UIImageButton : MonoBehaviour
{
	public UISprite target;
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;

	/// <summary>
	/// Kept in the collider, which takes the clicks; without a collider it reads false.
	/// </summary>
	public bool isEnabled
	{
		get
		{
			Collider col = collider;
			return col && col.enabled;
		}
		set
		{
			Collider col = collider;
			if (!col) return;
			if (col.enabled != value)
			{
				col.enabled = value;
				UpdateImage();
			}
		}
	}

	void Awake()
	{
		if (target == null) target = GetComponentInChildren<UISprite>();
	}

	void OnEnable()
	{
		UpdateImage();
	}

	void UpdateImage()
	{
		if (target == null) return;
		if (isEnabled) target.spriteName = UICamera.IsHighlighted(gameObject) ? hoverSprite : normalSprite;
		else target.spriteName = disabledSprite;
		target.MakePixelPerfect();
	}

	void OnHover(bool isOver)
	{
		if (isEnabled && target != null)
		{
			target.spriteName = isOver ? hoverSprite : normalSprite;
			target.MakePixelPerfect();
		}
	}

	void OnPress(bool pressed)
	{
		if (target == null) return;
		if (pressed)
		{
			target.spriteName = pressedSprite;
			target.MakePixelPerfect();
		}
		else
		{
			UpdateImage();
		}
	}
}
