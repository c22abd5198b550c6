/*
 * Shows one invasion record in a speech bubble above a building: the attacker's nickname, a
 * comment, a nationality icon and a tinted background. Clicking it opens a defense popup at home,
 * or spends energy to help a neighbor of the same nationality. SetAttacker fills the view and then
 * starts an up/down scroll loop for a non-empty comment. It calls Init first, so the cached color,
 * scale and clip range exist even before Start has run. Each LateUpdate rescales the bubble for
 * the camera and scales the clipping panel's clip range by the same local scale.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class tooltip_invade : UI.GameObjectTooltipBase {
	
	public UISprite Icon_Sprite;
	public UILabel Label_Attacker;
	public UILabel Label_Comment;
	public JsonInvasion ji;
	public UISprite Sprite_BG;
	public UISprite Sprite_BGTip;
	public GameObject Panel_NeighborHelp;
	public UILabel Label_HelpEnergy;
	
	public GameObject Panel_ScrollGroup;
	public GameObject clippingPanel; // scroll 영역을 자르는 판넬

	/// <summary>
	/// Background color read once in Init, before any tint is applied, so a home defense that was
	/// won or is in progress can restore it.
	/// </summary>
	Color orgBGColor;

	UIPanel clippingUIPanel;
	Vector3 orgScale;
	/// <summary>
	/// Unscaled clip range read once in Init; UpdateClippingDimension always scales from this copy,
	/// so the scale factors never compound from frame to frame.
	/// </summary>
	Vector4 orgClipRange;
	
	bool mInit = false;
	
	private bool scrolling = false;
	/// <summary>
	/// Local y distance the comment group travels; scrollDelayTime below is the pause in seconds
	/// before each upward and each downward move.
	/// </summary>
	public float scrollRange = 38f;
	public float scrollDelayTime = 3f;
	
	public bool canClick = true;
	/// <summary>
	/// When false, Init destroys the first BoxCollider found among the children, inactive ones
	/// included.
	/// </summary>
	private bool tween_effect = true;
	
	void Start()
	{
		Init();
	}
	
	/// <summary>
	/// Eases the scroll group from y=0 up to scrollRange over about one second with y =
	/// sin(t·π/2)·scrollRange; at t=0.5 with range 38 that gives about 26.9. It then chains
	/// CO_ScrollDown.
	/// </summary>
	private IEnumerator CO_ScrollUp()
	{
		// The flag is cleared only as CO_ScrollDown hands back, so repeated SetAttacker calls start no
		// second loop.
		if (scrolling == true) {
			yield break;
		}
		
		scrolling = true;
		
		yield return new WaitForSeconds(scrollDelayTime);
		
		// With no comment text after the delay, the flag is cleared so a later SetAttacker can
		// start the loop again.
		if (Label_Comment.text == null || Label_Comment.text.Length == 0) {
			scrolling = false;
			yield break;
		}
		
		float elapsedTime = 0f;
		Vector3 pos = Panel_ScrollGroup.transform.localPosition;
		
		while (elapsedTime < 1f) {
			float scroll_v = Mathf.Sin( (elapsedTime * Mathf.PI * 0.5f) );
			pos.y =  scroll_v * scrollRange;
			Panel_ScrollGroup.transform.localPosition = pos;
			elapsedTime += Time.deltaTime;
			yield return null;
		}
		
		// The loop's last sample is taken with elapsed time still below 1, so the end position is
		// set exactly here.
		pos.y = scrollRange;
		Panel_ScrollGroup.transform.localPosition = pos;
		
		StartCoroutine( CO_ScrollDown() );
	}
	
	/// <summary>
	/// Mirrors CO_ScrollUp with cos, moving from scrollRange back to 0. It clears the flag before
	/// restarting CO_ScrollUp; otherwise the guard there would end the new coroutine at once and
	/// the loop would stop.
	/// </summary>
	private IEnumerator CO_ScrollDown()
	{
		yield return new WaitForSeconds(scrollDelayTime);
		
		float elapsedTime = 0f;
		Vector3 pos = Panel_ScrollGroup.transform.localPosition;
		
		while (elapsedTime < 1f) {
			float scroll_v = Mathf.Cos( (elapsedTime * Mathf.PI * 0.5f) );
			pos.y = scroll_v * scrollRange;
			Panel_ScrollGroup.transform.localPosition = pos;
			elapsedTime += Time.deltaTime;
			yield return null;
		}
		
		scrolling = false;
		pos.y = 0;
		Panel_ScrollGroup.transform.localPosition = pos;
		
		StartCoroutine( CO_ScrollUp() );
	}
	
	void Init()
	{
		// The mInit guard lets both Start and SetAttacker call this, since SetAttacker may run
		// before Start.
		if (!mInit)
		{
			mInit = true;
			
			orgBGColor = Sprite_BG.color;
			orgScale = transform.localScale;
			
			Label_HelpEnergy.text = ContentsValue.pvpHelpEnegry.ToString();
			clippingUIPanel = clippingPanel.GetComponent< UIPanel >();
			orgClipRange = clippingUIPanel.clipRange;
			
			if( !tween_effect ) {
				BoxCollider[] tweenPopup = gameObject.GetComponentsInChildren< BoxCollider>( true );
				if( tweenPopup[ 0 ] != null ) {
					GameObject.Destroy( tweenPopup[ 0 ] );
				}
			}			
		}
	}
	
	bool isSameNationality {
		get { return Mode.nationality == Mode.JNeighbor.nationality; }
	}
	
	void Update() {
	}
	void LateUpdate() {
		// The clip range below is computed after this call, so it uses the scale just applied this
		// frame.
		Util.ApplyCameraOrthographicScale(myTransform, orgScale);
		UpdateClippingDimension();
	}
	
	/// <summary>
	/// Scales position and size by the local scale; for example, a range of (0,0,200,60) at scale
	/// (0.5,0.5) becomes (0,0,100,30).
	/// </summary>
	private void UpdateClippingDimension() {
		Vector3 scale = gameObject.transform.localScale;
		Vector4 adjlClipRange = orgClipRange;
		
		adjlClipRange.x = adjlClipRange.x * scale.x;
		adjlClipRange.y = adjlClipRange.y * scale.y;
		
		adjlClipRange.z = adjlClipRange.z * scale.x;
		adjlClipRange.w = adjlClipRange.w * scale.y;
		
		clippingUIPanel.clipRange = adjlClipRange;
	}
	
	/// <summary>
	/// Comment choice: the record's own message if it has one; otherwise, for an NPC, a localized
	/// win or lose line picked by nationality; otherwise empty. A status of "win" or "progress"
	/// counts as a win.
	/// </summary>
	public void SetAttacker(JsonInvasion _ji) {
		Init();
		
		ji = _ji;
		Label_Attacker.text = ji.local_nickname;
		if( string.IsNullOrEmpty( ji.message ) ) {
			if( ji.isNPC ) {	// spy message
				string tempStr = string.Empty;
				
				// Germany gets its own lines; every other nationality uses the US set.
				if( TypeUtil.isGermany( ji.nationality ) ) {
					if( ji.status == "win" || ji.status == "progress" ) {
						tempStr = Localization.instance.Get( TextTable.germanyPVPWinComments.getText() );
					}
					else {
						tempStr = Localization.instance.Get( TextTable.germanyPVPLoseComments.getText() );
					}
				}
				else {
					if( ji.status == "win" || ji.status == "progress" ) {
						tempStr = Localization.instance.Get( TextTable.usPVPWinComments.getText() );
					}
					else {
						tempStr = Localization.instance.Get( TextTable.usPVPLoseComments.getText() );
					}
				}
				
				Label_Comment.text = tempStr;
			}
			else {
				Label_Comment.text = string.Empty;	// enemy message
			}
		}
		else {
			Label_Comment.text = ji.message;		// message
		}
		
		// At home the tint reflects the defense result and the help panel is hidden. Anywhere else
		// the bubble is yellow.
		if (Mode.AtHome) {
			if (ji.status == "win" || ji.status == "progress") {			// 방어 성공
				Sprite_BG.color = orgBGColor;
				Sprite_BGTip.color = orgBGColor;
			}
			else {														// 방어 실패 : 흰색
				Sprite_BG.color = Color.white;
				Sprite_BGTip.color = Color.white;				
			}
			
			UIHelper.SetActive( Panel_NeighborHelp, false );
		}
		else {
			// The help panel shows only when visiting a neighbor of your own nationality whose
			// invasion is not yet cleared.
			bool isNeedSupport = Mode.AtNeighbor && isSameNationality && ji != null && Helper.Net.IsClearedInvasion( ji ) == false;
			UIHelper.SetActive( Panel_NeighborHelp, isNeedSupport );
			
			Sprite_BG.color = Color.yellow;
			Sprite_BGTip.color = Color.yellow;
		}
		
		// Every nationality other than "us" gets the second icon.
		Icon_Sprite.spriteName = ji.nationality == "us" ? "img_operstart_allies" : "img_operstart_Genemy";
		
		// The scrolling flag in CO_ScrollUp keeps repeated calls from stacking loops.
		StartCoroutine( CO_ScrollUp() );
	}
	
	/// <summary>
	/// Re-running SetAttacker fetches the NPC comment again in the new language; before any record
	/// is set there is nothing to redo.
	/// </summary>
	void OnLocalize(Localization loc) {
		if (ji != null) {
			SetAttacker(ji);
		}
	}
	
	void OnTooltipClick() {
		if (Parent == null) {		// 말풍선을 가진 GameObjet가 없으면..
			return;
		}
		
		if (Mode.AtHome) {
			BuildingControl bc = Util.GetBuildingControl(Parent);
			// The popup opens only while the building is not showing its destroyed visual; clicks
			// are then turned off on this bubble.
			if (bc.showDestroyVisual == false) {
				Util.PopupPVPDefensePanel(ji, this.Parent, this);		// 이 메소드 내에서 popup의 targetObject가 결정됨.
				canClick = false;
			}
		}
		else if(Mode.AtNeighbor && isSameNationality && Util.IsNeedNeighborHelp(ji) && Helper.Net.IsClearedInvasion( ji ) == false) {
			// If Mode.IsEnableSupport rejects this cost, the player hears a sound and sees the
			// required amount instead of a request being sent.
			int needHelpEnegry = ContentsValue.pvpHelpEnegry;

			if(Mode.IsEnableSupport( needHelpEnegry ) == false) {
				SFXTable.Play( SFX.TOO_BAD_2 );	// 부러워 효과음
				
				string msg = string.Format( LangConf.GetText( "text_neighbor_help_need_pvp_energy" ), needHelpEnegry);
				Helper.View.Modal.ShowSimpleConfirm( msg, null );
			}
			else {
				Request_PVPHelp();				// 도와주기
			}
		}
	}

	/// <summary>
	/// Returns false with no side effects when the building is missing, already destroyed or
	/// already requesting, when Mode.IsMine() holds, or when the neighbor's energy is below the
	/// help cost. Otherwise it records the support, starts a 5-second fire effect and both click
	/// blocks, sends the RPC, and returns true before any reply arrives.
	/// </summary>
	public bool Request_PVPHelp() {
		if(DebugHelper.enableLog) Debug.Log( "---- Request_PVPHelp" );
		
		BuildingControl bc = Util.GetBuildingControl(Parent);
		
		if(bc == null) 											return false;
		if(bc.showDestroyVisual) 								return false;
		if(bc.isRequested) 										return false;
		if(Mode.IsMine())										return false;
		if(Mode.JNeighbor.energy < ContentsValue.pvpHelpEnegry) return false;
		
		// The invasion is recorded as supported before the server answers.
		Helper.Support.AddSupported( ji );

		float time = 5f;
		
		bc.AttachFireFX(time);			// Attach FX
		Mode.StartNeighborRequest();	// Global Prevention Click
		bc.StartRequest("RequestHelp");	// Local Prevention Click

		// The request carries the neighbor id, the action name and the invasion id as a string.
		SendSupport req = new SendSupport(Mode.JNeighbor.id, "help-invasion", ji.id.ToString());
		Util.RPC_Send(req, 
			new RPCHandlers( 
					new Delegate.MyOKHandler((object request, RPCClient client) => {
						SendSupport supportReq = (SendSupport)request;
						
						// Released before the guarded steps, so an exception in any of them cannot
						// leave clicks blocked globally.
						Mode.EndNeighborRequest();	// Global Prevention Click
						
						// Update
						try {
							// Each group has its own try, so a failed data update does not skip
							// the notification or the building's visual change.
							Helper.Net.update_force(supportReq.response.force);
							Helper.Net.update_reward(supportReq.response.reward, gameObject);
							Helper.Net.update_neighbor(supportReq.response.neighbor);
						}
						catch (Exception e) {
							if(DebugHelper.enableLog) Debug.LogWarning(e);
						}
						
						// Add Notification
						try {
							string notiTitle = LangConf.GetText("text_notification_pvp");
							string message = string.Format(LangConf.GetText("text_notification_pvp_help_invasion"), ji.local_nickname);
							Util.AddNotification(notiTitle, message);
						}
						catch (Exception e) {
							if(DebugHelper.enableLog) Debug.LogWarning(e);
						}

						// Visual
						try {
							bc.EndRequest();				// Local Prevention Click
							bc.DestroyByPVP( ji );
						}
						catch (Exception e) {
							if(DebugHelper.enableLog) Debug.LogWarning(e);
						}
					}),
					new Delegate.MyErrorHandler((object request, RPCClient client) => {
						// The error path only lifts both click blocks; no data or visual is
						// changed.
						Mode.EndNeighborRequest();	// Global Prevention Click
						
						try {
							bc.EndRequest();		// Local Prevention Click
						}
						catch (Exception e) {
							if(DebugHelper.enableLog) Debug.LogWarning(e);
						}
					})
			)
		);
		
		return true;
	}
}
