/*
 * Reveals the title one character at a time with a typing sound, instead of setting the label at
 * once. SetTitleLabel only stores the text, and the reveal starts when the phase becomes Show.
 */
using UnityEngine;
using System.Collections;

public class typing_title_panel : fade_title_panel {
	
	public float textShowTime = 2f;

	private string Text;
	
	private bool needRestoreMute = false;

	protected override void SetTitleLabel(string title) {
		Text = title;
	}
	
	public override void SetPhase( Phase _phase ) {
		base.SetPhase( _phase );
	
		if( _phase == fade_title_panel.Phase.Show ) {
			StartCoroutine( CO_ShowText() );
		}
	}
	
	void OnDisable()
	{
		if(needRestoreMute) {
			SFXTable.SetMute(false, "typing_title_panel disable");
		}
	}
	
	IEnumerator CO_ShowText() {
		if( Text.Length == 0 )
			yield break;
		yield return null;
		// Time per character; for example, 2 seconds over 10 characters gives 0.2 seconds each,
		// shortened by the current frame time.
		float oneTime = textShowTime / Text.Length;
		for( int i = 0; i < Text.Length; i++ ) {
			Label_Title.text = Text.Substring( 0, i + 1 );
			
			// If sound is muted, the mute is lifted just for this keystroke and then put back.
			bool isMute = SFXTable.isMute;
			if(isMute) {
				SFXTable.SetMute(false, "typing_title_panel ShowText");
				needRestoreMute = true;
			}
			
			Util.TypingSound.PlaySFX(gameObject);
			
			if(isMute) {
				SFXTable.SetMute(true, "typing_title_panel ShowText");
				needRestoreMute = false;
			}

			float delayTime = oneTime - Time.deltaTime;
			if( delayTime > 0f )
				yield return new WaitForSeconds( delayTime );
			else
				yield return null;
		}
	}

	void OnClickBG() {
	}
}
