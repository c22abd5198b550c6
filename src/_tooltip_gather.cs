using UnityEngine;
using System.Collections;

/// <summary>
/// A one-off "+amount" balloon over what was gathered: it holds still for StartWaitingTime, floats
/// its panel up and then removes itself.
/// </summary>
public class _tooltip_gather : UI.GameObjectTooltipBase
{
	/// <summary>
	/// Seconds a balloon holds before it floats; callers showing several in a row wait this long
	/// between them.
	/// </summary>
	public static float StartWaitingTime = 1.0f;

	public GameObject Panel_Gather;
	public UI.MixedSprite Sprite_GatherIcon;
	public UILabel Label_Gather;

	public float floatTime = 1.0f;
	public float floatHeight = 100f;

	public void ShowGather(string text)
	{
		UIHelper.SetActive(Sprite_GatherIcon.nsprite.gameObject, false);
		UIHelper.SetActive(Sprite_GatherIcon.tsprite.gameObject, false);
		Show(text);
	}

	public void ShowGather(string iconName, string text)
	{
		Sprite_GatherIcon.SetSprite(iconName);
		Show(text);
	}

	/// <summary>
	/// Shows the same picture as the given sprite, NGUI or tk2d.
	/// </summary>
	public void ShowGather(UI.MixedSprite sprite, string text)
	{
		if (sprite.tsprite.gameObject.activeInHierarchy)
		{
			Sprite_GatherIcon.SetTSprite(sprite.tsprite);
		}
		else
		{
			Sprite_GatherIcon.SetSprite(sprite.nsprite.spriteName);
		}
		Show(text);
	}

	void Show(string text)
	{
		Label_Gather.text = text;
		StartCoroutine(CO_GatherVisual());
	}

	IEnumerator CO_GatherVisual()
	{
		Panel_Gather.transform.localPosition = Vector3.zero;
		yield return new WaitForSeconds(StartWaitingTime);

		TweenPosition.Begin(Panel_Gather, floatTime, new Vector3(0f, floatHeight, 0f));
		yield return new WaitForSeconds(floatTime);

		Destroy(gameObject);
	}
}
