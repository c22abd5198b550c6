/*
 * Stores the current and total wave and rewrites the label as current/total, with the total in
 * colored markup.
 */
using UnityEngine;

public class _B_Combat_Wave_Anchor : MonoBehaviour {
	public UILabel label_wave;

	int totalWave = 0;
	int curWave = 0;

	void Start ()
	{
	}

	void Update () {
		
	}

	public void SetCurWave(int wave)
	{
		curWave = wave;
		RefreshLabel();
	}

	public void SetTotalWave(int wave)
	{
		totalWave = wave;
		RefreshLabel();
	}
	
	void RefreshLabel()
	{
		// Without a label, values are still stored.
		if (label_wave != null)
		{
			label_wave.text = string.Format("{0}/[FFAA00]{1}", curWave, totalWave);
		}
	}
}
