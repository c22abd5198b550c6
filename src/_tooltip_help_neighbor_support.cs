using UnityEngine;
using System.Collections;

/// <summary>
/// Balloon telling which neighbor helped here: the neighbor's face and name. It hides itself after
/// showTime seconds.
/// </summary>
public class _tooltip_help_neighbor_support : UI.GameObjectTooltipBase
{
	public WWWTexture FaceTexture;
	public UILabel Label_Name;

	public float showTime = 5.0f;

	private Vector3 orgScale;
	private bool mInit;

	void Start()
	{
		Init();
	}

	public void Init()
	{
		if (!mInit)
		{
			mInit = true;
			orgScale = transform.localScale;
		}
	}

	public void SetNeighbor(string neighborID)
	{
		Init();

		if (!string.IsNullOrEmpty(neighborID))
		{
			Label_Name.text = UIHelper.GetNeighborName(neighborID);
			if (FaceTexture != null)
			{
				UIHelper.SetFace(neighborID, FaceTexture);
			}
		}

		StopAllCoroutines();
		StartCoroutine(CO_Hide());
	}

	IEnumerator CO_Hide()
	{
		yield return new WaitForSeconds(showTime);
		gameObject.SetActive(false);
	}

	void LateUpdate()
	{
		Util.ApplyCameraOrthographicScale(transform, orgScale);
	}
}
