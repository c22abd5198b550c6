/*
 * Handles sound, push and vibrate options. OnEnable copies PConf values into the checkboxes and
 * sliders and keeps a copy of each. Each handler acts only when the new value differs from its
 * copy; it then writes PConf.Ins.Value, updates the copy and sets changed. OnDestroy saves PConf
 * once if changed is set, and reports the push choice to the server when it differs from the
 * account. Music and environment changes apply to playback at once; the sound-effects volume and
 * vibrate are only stored.
 */
using UnityEngine;
using static WarcloudApp;

public class option_tab_option : MonoBehaviour {
	public GameObject ParentObject;
	public UICheckbox Check_Music;
	public UICheckbox Check_Sound;
	public UICheckbox Check_Env;
	public UISlider Slider_Music;
	public UISlider Slider_Sound;
	public UISlider Slider_Env;
	public GameObject DebugDialogPrefab;
	public GameObject DebugMenu;
    public UICheckbox Check_GamePush;
    public UICheckbox Check_GameVibrate;

	bool changed = false;
	bool onPopupMusic = true;
	bool onPopupSound = true;
	bool onPopupEnv = true;
    bool onPopupGamePush = true;
    bool onPopupVibrate = true;
	float onPopupVolumeMusic = 1f;
	float onPopupVolumeSound = 1f;
	float onPopupVolumeEnv = 1f;

	void Start () {
		if (!DebugConfig.enableDebug) {
			Destroy(DebugMenu);
			DebugMenu=null;
		}

        // The vibrate checkbox is destroyed on non-phone devices, which is why OnEnable checks
        // CallIsPhone again before using it.
        if (!BaseExternalAPICaller.CallIsPhone())
        {
            NGUITools.Destroy(Check_GameVibrate.gameObject);
        }
	}
	
	void Update () {
		
	}

	void OnEnable() {
		onPopupMusic = PConf.Ins.Value.music;
		onPopupSound = PConf.Ins.Value.sound;
		onPopupEnv = PConf.Ins.Value.env;
		onPopupVolumeMusic = PConf.Ins.Value.volume_music;
		onPopupVolumeSound = PConf.Ins.Value.volume_sound;
		onPopupVolumeEnv = PConf.Ins.Value.volume_env;
        onPopupGamePush = PConf.Ins.Value.game_push;
        onPopupVibrate = PConf.Ins.Value.game_vibrate;
		Check_Music.isChecked = onPopupMusic;
		Check_Sound.isChecked = onPopupSound;
		Check_Env.isChecked = onPopupEnv;
		Slider_Music.sliderValue = onPopupVolumeMusic;
		Slider_Sound.sliderValue = onPopupVolumeSound;
		Slider_Env.sliderValue = onPopupVolumeEnv;
        // The account's allow_push overrides the stored push value, in PConf and in the copy. This
        // does not set changed, so on its own it causes no save.
        if (Mode.abs_me != null && Mode.abs_me.account != null)
        {
            PConf.Ins.Value.game_push = Mode.abs_me.account.allow_push;
            onPopupGamePush = Mode.abs_me.account.allow_push;
        }
        Check_GamePush.isChecked = onPopupGamePush;
        if (BaseExternalAPICaller.CallIsPhone()) { Check_GameVibrate.isChecked = onPopupVibrate; }
	}

	void OnDestroy() {
        // Compares with the account value rather than the copy, so the server is told only when
        // the final checkbox state differs from what the account already holds, however often it
        // was toggled.
        if (Check_GamePush.isChecked != Mode.abs_me.account.allow_push)
            Util.SendAllowPushOption(Check_GamePush.isChecked);
        if (changed) {
			PConf.Ins.SaveOptions();
		}
	}

	void OnCheckMusic(bool check) {
		// Comparing with the copy means a callback repeating the current value neither sets
		// changed nor touches playback.
		if (check != onPopupMusic) {
			changed = true;

            if (DebugHelper.enableLog)
                Debug.Log("OnCheckMusic : " + check);

			PConf.Ins.Value.music = check;
			onPopupMusic = check;
			if (check) {
				SFXTable.ResumeBGM();
			} else {
				SFXTable.PauseBGM();
			}
		}
	}

	void OnCheckEnv(bool check) {
		if (check != onPopupEnv) {
			changed = true;

            if (DebugHelper.enableLog)
                Debug.Log("OnCheckEnv : " + check);

			PConf.Ins.Value.env = check;
			onPopupEnv = check;
			if (check) {
				SFXTable.ResumeENV();
			} else {
				SFXTable.PauseENV();
			}
		}
	}

	void OnCheckSound(bool check) {
		if (check != onPopupSound) {
			changed = true;

            if (DebugHelper.enableLog)
                Debug.Log("OnCheckMusic : " + check);

			PConf.Ins.Value.sound = check;
			onPopupSound = check;
		}
	}

	void OnSliderVolumeMusic(float val) {
		// Music volume reaches the BGM at once, as does the environment volume below; the sound
		// volume handler only stores its value.
		if (val != onPopupVolumeMusic) {
			changed = true;

			if (DebugHelper.enableLog) Debug.Log("OnSliderVolumeMusic : " + val);

			PConf.Ins.Value.volume_music = val;
			onPopupVolumeMusic = val;
			SFXTable.SetVolumeBGM( val );
		}
	}

	void OnSliderVolumeSound(float val) {
		if (val != onPopupVolumeSound) {
			changed = true;

            if (DebugHelper.enableLog)
                Debug.Log("OnSliderVolumeSound : " + val);

			PConf.Ins.Value.volume_sound = val;
			onPopupVolumeSound = val;
		}
	}

	void OnSliderVolumeEnv(float val) {
		if (val != onPopupVolumeEnv) {
			changed = true;

            if (DebugHelper.enableLog)
                Debug.Log("OnSliderVolumeEnv : " + val);

			PConf.Ins.Value.volume_env = val;
			onPopupVolumeEnv = val;
			SFXTable.SetVolumeENV( val);
		}
	}

    void OnCheckGamePush(bool check)
    {
        if (check != onPopupGamePush)
        {
            changed = true;

            if (DebugHelper.enableLog)
                Debug.Log("OnCheckGamePush : " + check);

            PConf.Ins.Value.game_push = check;
            onPopupGamePush = check;

            // Also registers or unregisters device push notifications at once, separately from the
            // server update sent in OnDestroy.
            if (check == true)
                AndroidManager.Instance.RegisterPushNotification();
            else
                AndroidManager.Instance.UnregisterPushNotification();
        }
    }

    void OnCheckVibrate(bool check)
    {
        if (check != onPopupVibrate)
        {
            changed = true;

            if (DebugHelper.enableLog)
                Debug.Log("OnCheckVibrate : " + check);

            PConf.Ins.Value.game_vibrate = check;
            onPopupVibrate = check;
        }
    }

	void OnDebugMenu() {
		Destroy( ParentObject );

		// Opens the debug dialog only when no dialog tagged "debug" exists, and resets the new
		// dialog's scale to one.
		if (ObjectTag.Find( ObjectType.Dialog , "debug" )==null) {
			GameObject objDlg = Main.Script.AddPrefab( UICam.mainObject , DebugDialogPrefab , "DebugDialog" );
			objDlg.transform.localScale = Vector3.one;
		}
	}
}
