/*
 * Sets up one operation button on the map from its OperationInfo when it starts. It shows the
 * name, plus new or cleared badges only for open operations. Locked operations get a lock icon and
 * a grey name, and a boss icon is shown when a boss operation exists. The selection highlight is
 * set from showSelect at start, or updated at once by ChangeSelect.
 */
using UnityEngine;

public class _operation_map_button : MonoBehaviour {

	public GameObject newImage;
	public GameObject clearImage;
	public GameObject selectImage;
	public GameObject lockImage;
	
	public UILabel labelName;
	public UILabel labelLevel;
    public UISprite Icon_Boss;
	
	/// <summary>
	/// Must be set before Start, which reads it once.
	/// </summary>
	[HideInInspector] public string operationType;

	bool showSelect = false;

	// Use this for initialization
	void Start () {
		OperationInfo oi = OperationHelper.GetOperationInfo(operationType, true);
		if (oi != null)
		{
			int myLevel = Mode.abs_me.force.level;
			int requiredLevel = oi.jot.min_level;
			
			labelName.text = oi.jot.name;
			labelLevel.text = requiredLevel + LangConf.GetText("text_level");
			
			if (myLevel >= requiredLevel)
			{
				labelLevel.color = Color.yellow;
			}
			else
			{
				labelLevel.color = Color.grey;
			}

			//レベル表示をしない仕様に変更
			UIHelper.SetActive( labelLevel.gameObject, false );

			UIHelper.SetActive(newImage, oi.isOpen && oi.isNew);
			
			UIHelper.SetActive(clearImage, oi.isOpen && oi.isClear);

			UIHelper.SetActive( selectImage, showSelect );

			if (!oi.isOpen)
			{
				labelName.color = Color.grey;
			}
			UIHelper.SetActive(lockImage, !oi.isOpen);

            bool hasBossOperation = BossHelper.HasBossOperation( operationType );
            UIHelper.SetActive( Icon_Boss.gameObject, hasBossOperation );
		}
	}

	/// <summary>
	/// Only stores the flag; it is shown when Start runs, so it has no visible effect after that.
	/// </summary>
	public void SetSelect( bool sel )
    {
		showSelect = sel;
    }

    void ChangeSelect(_operation_map_button btn)
    {
        // Selected only when the given button is this instance; the highlight updates at once.
        showSelect = (btn == this);
		
		UIHelper.SetActive( selectImage, showSelect );
    }
	
	// Update is called once per frame
	void Update () {
	}
}   
