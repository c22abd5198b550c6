/*
 * Holds the panel, icon and label for one reward or item row.
 */
using UnityEngine;

public class common_item_column : MonoBehaviour
{
	public GameObject panel;
	public UISprite icon;
	public UILabel label;
}
