using UnityEngine;

/// <summary>
/// Balloon over the mark of a neighbor's bombing: who bombed and how many bombs fell there.
/// </summary>
public class tooltip_attack_sign : UI.GameObjectTooltipBase {
	public WWWTexture FaceTexture;
	public UILabel Label_Name;
	public UILabel Label_Count;

	public void SetAttack(NeighborAttack j) {
		Label_Name.text = UIHelper.GetNeighborName(j.friendID);
		Label_Count.text = j.posList.Count.ToString();
	}
}
