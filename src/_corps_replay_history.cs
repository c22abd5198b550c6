using UnityEngine;

/// <summary>
/// A corps battle history row: a click asks to watch the battle's replay, which costs fuel.
/// </summary>
public class _corps_replay_history : MonoBehaviour
{
	public string corpsid;
	public string anotherCorpsid;
	public string historyid;

	void OnClick()
	{
		Helper.View.Modal.ShowWatchCorpsReplay(corpsid, historyid);
	}
}
