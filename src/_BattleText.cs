using UnityEngine;
using System.Collections;

/// <summary>
/// A line of battle text over a unit (damage, heal, action). It rises and fades, then goes back to
/// a shared pool; FieldUnit.ShowCommand takes one from AllocBattleText.
/// </summary>
public class _BattleText : MonoBehaviour
{
	public enum Style
	{
		Normal,
		Orange,
		Critical,
		OrangeCritical,
	}

	public UILabel label;
	public Vector3 orgLabelPos;

	static ObjectPool sBattleTextPool = new ObjectPool();

	const float showTime = 1.2f;
	const float riseHeight = 60f;

	void Awake()
	{
		if (label == null)
		{
			label = GetComponentInChildren<UILabel>();
		}
		if (label == null)
		{
			label = gameObject.AddComponent<UILabel>();
		}
		orgLabelPos = label.transform.localPosition;
	}

	static public GameObject AllocBattleText()
	{
		GameObject battleText = (GameObject)sBattleTextPool.Alloc();
		if (battleText == null)
		{
			GameObject prefab = WarcloudApp.BF.CoreScript.prefabText_;
			battleText = NGUITools.AddChild(WarcloudApp.UICam.mainObject, prefab);
			battleText.name = "battle_text";
			if (battleText.GetComponent<_BattleText>() == null)
			{
				battleText.AddComponent<_BattleText>();
			}
			sBattleTextPool.Add(battleText);
		}
		else
		{
			NGUITools.SetActive(battleText, true);
		}
		return battleText;
	}

	static public void FreeBattleText(GameObject battleText)
	{
		NGUITools.SetActive(battleText, false);
		sBattleTextPool.Free(battleText);
	}

	static public void ReleaseBattleTextPool()
	{
		while (true)
		{
			GameObject battleText = (GameObject)sBattleTextPool.Alloc();
			if (battleText == null)
				break;

			Destroy(battleText);
		}

		sBattleTextPool.ReleaseAll();
	}

	public void ShowCommand(string _txt, Color _color, Style style)
	{
		StopAllCoroutines();
		label.text = _txt;
		label.color = (style == Style.Orange || style == Style.OrangeCritical) ? Util.Orange : _color;
		// Critical text is shown half again as large.
		float scale = (style == Style.Critical || style == Style.OrangeCritical) ? 1.5f : 1.0f;
		label.transform.localScale = Vector3.one * scale;
		label.transform.localPosition = orgLabelPos;
		StartCoroutine(CO_Show());
	}

	/// <summary>
	/// Lifts the text by height, so a newer line below it does not overlap.
	/// </summary>
	public void PushUp(float height)
	{
		Vector3 pos = label.transform.localPosition;
		pos.y += height;
		label.transform.localPosition = pos;
	}

	IEnumerator CO_Show()
	{
		float elapsed = 0f;
		float total = showTime * ContentsValue.battleSpeed;
		Color color = label.color;
		while (elapsed < total)
		{
			float t = elapsed / total;
			Vector3 pos = label.transform.localPosition;
			pos.y += riseHeight * Time.deltaTime / total;
			label.transform.localPosition = pos;
			// The text stays solid for the first half and fades out over the second.
			color.a = t < 0.5f ? 1f : 2f * (1f - t);
			label.color = color;
			yield return null;
			elapsed += Time.deltaTime;
		}
		FreeBattleText(gameObject);
	}
}
