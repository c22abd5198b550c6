/*
 * Shows one threshold of a game event as a row with a checkbox and a claim button. RefreshInfo
 * stores the event and condition, labels the row with the required count, and enables the button
 * only when the event's current value has reached that count and the reward is unclaimed. Checkbox
 * changes go to event_target by SendMessage as SelectCondition or DeselectCondition. Claiming
 * sends a RewardGameEvent RPC and, on success, applies the returned force and reward and then
 * refreshes the row.
 */
using UnityEngine;

public class column_charge_event_condition : MonoBehaviour
{
    public GameObject event_target;
    public UICheckbox Check_Select;
    public UISprite Sprite_BG;
    public UISprite Sprite_Icon;
    public UILabel Label_Title;
    public UILabel Label_Date;

    public GameObject Button_Recv;
    public UILabel Label_Button;
    public BoxCollider ButtonCollider;
    public UISprite ButtonBG;

    public JsonGameEvent ge;
    public JsonGameEventCondition gc;

    bool mCanRecv = false;

    public bool can_recv { get { return this.mCanRecv; } }

    void Start()
    {
    }

    void Awake()
    {
        Check_Select.isChecked = false;
        UIHelper.SetActive(Label_Date.gameObject, false);
    }

    void Update()
    {
    
    }

    public void RefreshInfo(JsonGameEvent _ge, JsonGameEventCondition _gc)
    {
        this.gc = _gc;
        this.ge = _ge;

        var gn = Mode.meta.gameEventTypes[ge.category];

        string condText = string.Empty;

        condText = gc.count.ToString();

        // check reward
        bool is_received = gc.received;
        // E.g. current 30 against count 50 is not claimable; at 50 or more it is, unless the
        // reward was already received.
        bool can_recv = (ge.current >= gc.count) && is_received == false;

        EnableButton(can_recv, is_received);
        mCanRecv = can_recv;

        if (is_received)
            Label_Button.text = LangConf.GetText("text_event_reward_received");
        else
            Label_Button.text = LangConf.GetText("text_event_reward_accept");

        Label_Title.text = condText;
    }

    void EnableButton(bool enable, bool is_received)
    {
        ButtonCollider.enabled = enable;
        // Received rewards are tinted grey; the sprite follows enable alone, so an unclaimable row
        // shows the disabled sprite.
        ButtonBG.color = (is_received) ? Color.gray : Color.white;
        ButtonBG.spriteName = (enable) ? "btn_barrackinfo_social_Normal" : "btn_sub_Disable";

        // The twinkle effect is attached to the button only for a claimable, unreceived reward.
        if (enable && !is_received)
            Util.AddTwinklePanel(ButtonCollider.gameObject);
    }

    void OnCheck(bool check)
    {
        if (event_target != null)
        {
            if (check)
                event_target.SendMessage("SelectCondition", this, SendMessageOptions.DontRequireReceiver);
            else
                event_target.SendMessage("DeselectCondition", this, SendMessageOptions.DontRequireReceiver);
        }
    }

    // recv
    void OnClickRecv()
    {
        // The cached flag from the last RefreshInfo blocks a claim that was not available when the
        // row was drawn.
        if (!can_recv)
            return;

        Util.ShowLoadingWait(true);
        // recv
        RewardGameEvent rew = new RewardGameEvent(ge.id, gc.id);
        Util.RPC_Send(rew,
                      new RPCHandlers
                          (
                              delegate(object req, RPCClient client)
                              {
                                  var req2 = (RewardGameEvent) req;
                                  // The loading overlay is hidden in both the success and the
                                  // failure handler.
                                  Util.ShowLoadingWait(false);
          
                                  try
                                  {
                                      Helper.Net.update_force(req2.response.force);
                                      Helper.Net.update_reward(req2.response.reward, base.gameObject);

                                      Util.AddNotification(LangConf.GetText("text_notification"), LangConf.GetText("text_notification_game_event_reward"));
                                      // Redraws the row from the same event and condition objects
                                      // that were stored before the request.
                                      RefreshInfo(this.ge, this.gc);

                                  }catch(System.Exception e)
                                  {
                                      if (DebugHelper.enableLog)
                                          Debug.LogWarning(e);
                                  }
                              },
                              delegate(object req, RPCClient client)
                              {
                                  Util.ShowLoadingWait(false);
                              }
                          )
        );
    }
}
