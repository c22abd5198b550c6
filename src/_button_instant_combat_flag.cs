/*
 * Flag button for instant combat with the same sprite logic as _button_combat_group_flag. It turns
 * gray and hidden when disabled, picks the allies or germany flag by nationality and clear state,
 * and shows a clamped grade sprite and optional new, wave and force markers. Unlike that class it
 * has no init guard, so its starting state is set only in Start.
 */
using UnityEngine;

public class _button_instant_combat_flag : MonoBehaviour {

    public UISprite wave;
    public UISprite Sprite_ClearGrade;
    public UISprite Sprite_ForceIcon;

    public GameObject imgNew;
    public GameObject button;
    public UISprite sprButton;

	// Use this for initialization
	void Start () {
        // Calls made before Start are overwritten here: the new marker and force icon are hidden
        // again.
        ShowNew(false);
        UIHelper.SetActive(Sprite_ForceIcon.gameObject, false);
	}

    public void SetEnable(bool enable)
    {
        if (enable)
        {
            sprButton.color = Color.white;
            button.SetActive(true);
        }
        else
        {
            Destroy(sprButton.GetComponent<TweenColor>());
            sprButton.color = Color.gray;
            button.SetActive(false);
        }
    }

    public void SetGroupClear(bool isClear)
    {
        string spriteName;
        if( (Mode.nationality == "us" && isClear) ||
            (Mode.nationality != "us" && !isClear) )
        {
            spriteName = "img_oper_flag_allies";
        }
        else
        {
            spriteName = "img_oper_flag_germany";
        }

        sprButton.spriteName = spriteName;
    }

    public void ShowNew(bool show)
    {
        NGUITools.SetActive(imgNew, show);
    }

    public void ShowWave(bool show)
    {
        NGUITools.SetActive(wave.gameObject, show);
    }

    public void ShowClearGrade(int grade)
    {
        if (grade > 0)
        {
            UIHelper.SetActive(Sprite_ClearGrade.gameObject, true);
            string spriteName = "img_oper_grade_" + Mathf.Clamp(grade, 1, 5);
            Sprite_ClearGrade.spriteName = spriteName;
            Sprite_ClearGrade.MakePixelPerfect();
        }
        else
        {
            UIHelper.SetActive(Sprite_ClearGrade.gameObject, false);
        }
    }

    public void ShowForceIcon()
    {
        // Only shows the icon; its sprite and scale stay as set in the prefab.
        UIHelper.SetActive(Sprite_ForceIcon.gameObject, true);
    }

	// Update is called once per frame
	void Update () {
	
	}
}
