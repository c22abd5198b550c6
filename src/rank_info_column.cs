/*
 * Fills one rank row from a JsonRankInfo, hiding the icon when its sprite name is empty and
 * otherwise sizing it pixel-perfect.
 */
using UnityEngine;

public class rank_info_column : MonoBehaviour
{
	public UISlicedSprite	bgSprite;
	public UISprite			sprite;
	public UILabel			label;

	void Start()
	{
	}
	
	void Update()
	{
	}
	
	public void SetData(JsonRankInfo rank)
	{
		sprite.spriteName = rank.sprite;
		if (string.IsNullOrEmpty(sprite.spriteName))
		{
			UIHelper.SetActive(sprite.gameObject, false);
		}
		else
		{
			sprite.MakePixelPerfect();
		}
		label.text = rank.name;
	}
}
