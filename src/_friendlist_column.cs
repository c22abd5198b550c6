using UnityEngine;

/// <summary>
/// One neighbor in the main screen's friend strip: face, name and level.
/// </summary>
public class _friendlist_column : MonoBehaviour
{
	public WWWTexture FaceTexture;
	public UILabel Label_Name;
	public UILabel Label_Level;

	public void UpdateJson(JsonNeighbor _jn)
	{
		Label_Name.text = UIHelper.GetNeighborName(_jn.id, _jn.nickname);
		Label_Level.text = _jn.level.ToString();
		if (FaceTexture != null)
		{
			UIHelper.SetFace(_jn, FaceTexture);
		}
	}
}
