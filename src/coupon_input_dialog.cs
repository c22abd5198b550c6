/*
 * Takes a promotion coupon number and rejects it locally when it is shorter than the configured
 * length; otherwise it sends a PromotionCode request. Both handlers hide the loading wait and
 * close the dialog. The failure handler maps known GameError messages to localized texts.
 */
using UnityEngine;

public class coupon_input_dialog : MonoBehaviour {
	
	public UILabel title;
	public UIInput input;
	public UIButtonEx okButton;
	
	void Start()
	{
		// The title embeds the server's promotion_coupon_length, defaulting to "10", which matches
		// the minimum enforced when a coupon is submitted.
		title.text = string.Format(LangConf.GetText("text_promotion_coupon_title"), Util_ServerValue.GetConfig("promotion_coupon_length", "10"));
	}
	
	void Update()
	{
		
	}
	
	void CloseDialog()
	{
		Destroy(gameObject);	
	}
	
	void OnRequestCouponReward()
	{
		string couponNumer = input.text;
		
		// With the default length of 10, a 9-character entry is rejected here without contacting
		// the server; longer entries are allowed.
		if(string.IsNullOrEmpty(couponNumer) || couponNumer.Length < Util_ServerValue.GetConfigInt("promotion_coupon_length", 10))
		{
			Helper.View.Modal.ShowSimpleConfirm("text_promotion_coupon_error_wrong_number");
			return;
		}
		
		Util.ShowLoadingWait(true);
		// 서버에 쿠폰번호를 전송한다.
		PromotionCode rpc = new PromotionCode(couponNumer);
		Util.RPC_Send (rpc, new RPCHandlers(
		// 성공
		delegate(object req, RPCClient client) {
			Util.ShowLoadingWait(false);
			PromotionCode castedrpc = req as PromotionCode;
			PromotionCode.Response resp = castedrpc.response;
			// 1. 성공
			if(resp != null && resp.apprequest != null)
			{
				Util.AddNotification(LangConf.GetText("text_notification"), LangConf.GetText("text_notification_coupon_in_inventory"));
				Helper.View.Modal.ShowSimpleConfirm("text_promotion_coupon_success");
			}
			
			// The input is cleared and the dialog closed even when the response lacks an
			// apprequest, and in that case no message appears.
			input.text = string.Empty;
			CloseDialog();
		},
		// 실패
		delegate(object req, RPCClient client) {
			
			Util.ShowLoadingWait(false);
			
			PromotionCode castedrpc = req as PromotionCode;
			
			JsonError error = castedrpc.error;
			// Errors of any other type close the dialog without a message.
			if(error.type == "GameError")
			{
				switch(error.message)
				{
					// 1. 이미 사용함.
					case "already used promotion group": // 이벤트 그룹이 이미 끝남
						Helper.View.Modal.ShowSimpleConfirm("text_promotion_coupon_title_desc_3");
						break;
					case "already used promotion code": // 한 유저가 여러번 보냄
						Helper.View.Modal.ShowSimpleConfirm("text_promotion_coupon_error_already_used");
						break;
					// 1. 잘못된 난수
					case "not valid promotion code":
						Helper.View.Modal.ShowSimpleConfirm("text_promotion_coupon_error_wrong_number");
						break;
					case "expired code": // 발행된지 너무 오래됨
						Helper.View.Modal.ShowSimpleConfirm("text_promotion_coupon_error_expired");
						break;
					default:
						Helper.View.Modal.ShowSimpleConfirm("KAKAO_UNKNOWN_ERROR");
						break;
				}
			}
			CloseDialog();
		}));
	}
	
}
