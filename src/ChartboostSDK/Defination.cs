using GoogleMobileAds.Api;
using System;
using System.Collections.Generic;
using System.Linq;
using StringSplitOptions = System.StringSplitOptions;

//==============================================
/// <summary>
/// UI Property index.
/// </summary>
public enum UIProperty
{
    SelectBuilding,
    SelectUnit,
    DeselectBuilding,
    DeselectUnit,
    MoveBuilding,
    MoveUnit,
    ClickCommonTooltip,
    ClickPopupTooltip,
    DragMap,
    /// <summary>
    /// Equals 9, the count of properties above; it is not itself a property.
    /// </summary>
    Max_Property
}

public enum ObjectType
{
    None = 0,
    Building,
    Unit,
    Button,
    Dialog,
    DEV,
    Environment,
    ListItem,
    Icon,
    PVP,
    Ranking,
    Facebook,
    /// <summary>
    /// Max is 12 and counts None, so the real object types number 11.
    /// </summary>
    Max
}

public enum BattleProperty
{
    DeployUnit,
    SelectUnit,
    /// <summary>
    /// Equals 2, the number of battle properties.
    /// </summary>
    Max_Property
}
//==============================================
public enum SFXControlType {
  LimitPerOwner,
  LimitTotal,
  MAX
}

// 於以下，需要注意位置的前後關係
public enum SFX {
  /// <summary>
  /// Members take implicit values 0, 1, 2… in order. Inserting, removing or moving one shifts every
  /// later value, and any stored number or table indexed by these values then points at a different
  /// sound.
  /// </summary>
  ENV_BASECAMP,
  ENV_COMBAT,
  CONGRATULATION_1,
  CONGRATULATION_2,
  TOO_BAD_1,
  TOO_BAD_2,
  CLICK_1,
  CLICK_2,
  WINDOW_OPEN_1,
  WINDOW_OPEN_2,
  WINDOW_CLOSE,
  BUILDING_CONSTRUCT,
  BUILDING_PRODUCE,
  BUILDING_CLICK_1,
  BUILDING_CLICK_2,
  BUILDING_CLICK_3,
  OBJECT_DROP_1,
  OBJECT_DROP_2,
  OBJECT_DROP_3,
  NOTIFICATION,

  UNIT_IDLE_1,
  UNIT_IDLE_2,
  UNIT_IDLE_3,
  UNIT_IDLE_4,
  UNIT_IDLE_5,

  UNIT_WOUNDED_1,
  UNIT_WOUNDED_2,
  UNIT_WOUNDED_3,

  UNIT_DEAD_1,
  UNIT_DEAD_2,
  UNIT_DEAD_3,
  UNIT_COMBAT_1,
  UNIT_COMBAT_2,
  UNIT_COMBAT_3,
  UNIT_COMBAT_4,
  UNIT_COMBAT_5,

  UNIT_ATTACKED_1,
  UNIT_ATTACKED_2,
  UNIT_ATTACKED_3,
  
  UNIT_KILLED_1,
  UNIT_KILLED_2,
  UNIT_KILLED_3,

  UNIT_HAPPY_1,
  UNIT_HAPPY_2,
  UNIT_HAPPY_3,
  UNIT_HAPPY_4,
  UNIT_HAPPY_5,

  UNIT_GREETING_1,
  UNIT_GREETING_2,
  UNIT_GREETING_3,
  UNIT_GREETING_4,
  UNIT_GREETING_5,
  
  UNIT_SORRY_1,
  UNIT_SORRY_2,
  UNIT_SORRY_3,
  UNIT_SORRY_4,
  
  REWARD_POPUP,
  REWARD_GATHER,
  
  ATTACK_AA,
  ATTACK_ARMOR,
  ATTACK_ATILLERY,
  ATTACK_CURE,
  ATTACK_GUN,
  ATTACK_MG,
  
  BGM_BASECAMP,
  BGM_BATTLE,
  BGM_OPERATION,
  
  DAMAGE_ARMOR,
  DAMAGE_ATILLERY,
  DAMAGE_CURE,
  DAMAGE_GUN,
  
  DAMAGE_REPAIR,
  CASH_UP,
  COIN_UP,
  
  ENERGY_UP,
  EXP_UP,
  EXPLOSION1,
  EXPLOSION2,
  FAME_UP,
  FUEL_UP,
  HOWIZER_FALL,
  MISS_GUN,

  SLOT_RUN,
  SLOT_STOP,
  SPARK,
  STAMP,
  SUPPLY_UP,
  TYPING_ALL,
  TYPING1,
  TYPING2,
  TYPING3,
  TYPING4,
  LOADING_WAIT,
  BGM_LOGIN,
  
  ATTACK_ATILLERY_LOOP,

  /// <summary>
  /// This block repeats the shape of the UNIT_ block above, so each _F member is 75 above its
  /// counterpart (UNIT_IDLE_1 is 20, UNIT_IDLE_1_F is 95). That holds only while both blocks keep
  /// the same entries in the same order.
  /// </summary>
  UNIT_IDLE_1_F,
  UNIT_IDLE_2_F,
  UNIT_IDLE_3_F,
  UNIT_IDLE_4_F,
  UNIT_IDLE_5_F,

  UNIT_WOUNDED_1_F,
  UNIT_WOUNDED_2_F,
  UNIT_WOUNDED_3_F,

  UNIT_DEAD_1_F,
  UNIT_DEAD_2_F,
  UNIT_DEAD_3_F,
  UNIT_COMBAT_1_F,
  UNIT_COMBAT_2_F,
  UNIT_COMBAT_3_F,
  UNIT_COMBAT_4_F,
  UNIT_COMBAT_5_F,

  UNIT_ATTACKED_1_F,
  UNIT_ATTACKED_2_F,
  UNIT_ATTACKED_3_F,
  
  UNIT_KILLED_1_F,
  UNIT_KILLED_2_F,
  UNIT_KILLED_3_F,

  UNIT_HAPPY_1_F,
  UNIT_HAPPY_2_F,
  UNIT_HAPPY_3_F,
  UNIT_HAPPY_4_F,
  UNIT_HAPPY_5_F,

  UNIT_GREETING_1_F,
  UNIT_GREETING_2_F,
  UNIT_GREETING_3_F,
  UNIT_GREETING_4_F,
  UNIT_GREETING_5_F,
  
  UNIT_SORRY_1_F,
  UNIT_SORRY_2_F,
  UNIT_SORRY_3_F,
  UNIT_SORRY_4_F,
  CONFUSION_ATTACK,
  CONFUSION_DAMAGE,
  ATTACK_FIRE,
  DAMAGE_FIRE,
  FIRE_DOT_DAMAGE,
  /// <summary>
  /// MAX is 136, the number of members before it. NONE is pinned at 999999 so it stays clear of
  /// every real value and of MAX, and it is not counted.
  /// </summary>
  MAX,
  NONE = 999999,

  // Other names that SFXInfo and the ladder dialog use for sounds above; they leave MAX as it is.
  AMB_DEFAULT = ENV_BASECAMP,
  BGM_DEFAULT = BGM_BASECAMP,
  BGM_INTRO = BGM_LOGIN,
  BGM_W_LOBBY = BGM_BASECAMP,
  BGM_W_SARENA = BGM_OPERATION,
  SPARKLE1 = CONGRATULATION_1,
  EVENT_LOSS = TOO_BAD_1,
};
//==============================================
// 特殊獎勵量
public enum RewardValue
{
  Exp,
  Coin,
  Cash,
  Energy,
  Supply,
  Fuel,
  Fame,
  /// <summary>
  /// MAX is 7, the count of reward kinds; NONE follows it as 8, so a loop up to MAX skips NONE.
  /// </summary>
  MAX,
  NONE,
}

/// <summary>
/// The numbers differ from RewardValue despite shared names: Supply is 4 there and 3 here, and Exp
/// is 0 there and 10 here. Converting one enum to the other through int therefore picks the wrong
/// member; only Coin and Cash match, at 1 and 2.
/// </summary>
public enum CostValue
{
  Level,
  Coin,
  Cash,
  Supply,
  Fuel,
  Leadership,
  Item,
  Heal,
  Repair,
  Energy,
  Exp,
  Fame,
  FameLevel,
  SupplyMax,
  FuelMax,
  EnergyMax,
  LeadershipMax,
  Defense,
  /// <summary>
  /// MAX is 18, counting the members above; NONE is 19.
  /// </summary>
  MAX,
  NONE,
  Supplies = Supply
}

/// <summary>
/// All members are negative, and MinValue, -4, is one below the smallest. A value v is one of the
/// others exactly when MinValue &lt; v &lt; 0.
/// </summary>
public enum IncomingUnitType
{
  // 序列
  AtWin = -1,
  AtLose = -2,
  AtAnytime = -3,
  MinValue = -4,
}
//==============================================
public enum ADCVideoZoneType
{
  None = 0,
  Interstitial = 1,
  V4VC = 2,
}

public enum TagAction
{
  Twinkle,
}

public enum TagActionStyle
{
  OneTime,
  Loop,
}
//==============================================
namespace ChartboostSDK
{
  // Defines the behavior of Chartboost CBImpressions when displayed on an Android device.
  public enum CBStatusBarBehavior
  {
    Ignore, // Default- The CBImpression will always take the full screen.
    RespectButtons, // The CBImpression will never overlap the device's navigation buttons.
    Respect  // The CBImpression will not overlap the device's navigation buttons OR status bar when applicable (4.4 and greater only)
  }

  // Defines the nature of upgrades passed to the reward handler.
  public enum CBLevelType
  {
    /// <summary>
    /// Numbering starts at 1, so default(CBLevelType), which is 0, is not a named member.
    /// </summary>
    HIGHEST_LEVEL_REACHED = 1,
    CURRENT_AREA = 2,
    CHARACTER_LEVEL = 3,
    OTHER_SEQUENTIAL = 4,
    OTHER_NONSEQUENTIAL = 5
  }

  // Defines the types of errors raised by Uri click handling.
  // These correspond to the actions taken in various fail conditions
  // outlined in Chartboost's cross-platform click handling API.
  public enum CBClickError
  {
    UriInvalid,
    UriUnrecognized,
    AgeGateFailure,
    Internal
  }
}
//==============================================

namespace GoogleMobileAds.Api
{
  public interface IInAppPurchaseHandler
  {
    void OnInAppPurchaseFinished(IInAppPurchaseResult result);
    bool IsValidPurchase(string sku);
    string AndroidPublicKey { get; }
  }

  public interface IInAppPurchaseResult
  {
    void FinishPurchase();
    string ProductId { get; }
  }

  public enum AdPosition
  {
    Top,
    Bottom,
    TopLeft,
    TopRight,
    BottomLeft,
    BottomRight,
  }

  public enum Gender
  {
    /// <summary>
    /// Unknown is 0, so an unset Gender reads as Unknown.
    /// </summary>
    Unknown,
    Male,
    Female
  }
}

namespace GoogleMobileAds.Common
{
  using GoogleMobileAds.Api;
  using System;

  internal interface IGoogleMobileAdsBannerClient
  {
    void CreateBannerView(string adUnitId, AdSize adSize, AdPosition position);
    void LoadAd(AdRequest request);
    void ShowBannerView();
    void HideBannerView();
    void DestroyBannerView();
  }

  internal interface IInAppPurchaseListener
  {
    void FireOnInAppPurchaseFinished(IInAppPurchaseResult result);
    bool FireIsValidPurchase(string sku);
  }
}
//==============================================
namespace GooglePlayGames
{
  internal delegate void ReportProgress(string id, double progress, Action<bool> callback);
}
//==============================================
namespace GooglePlayGames.BasicApi.Events
{
  /// <summary>
  /// Event visibility.  This is used to determine whether events should be
  /// displayed to the user when they are returned by <see cref="IEventsClient"/>
  /// </summary>
  public enum EventVisibility
  {
    /// <summary>
    /// Indicates that the event should not be displayed to the user.
    /// </summary>
    Hidden = 1,

    /// <summary>
    ///  Indicates that the event should be displayed to the user.
    /// </summary>
    Revealed = 2
  }

  /// <summary>
  /// Interface for accessing game Events.
  /// </summary>
  public interface IEventsClient
  {
    /// <summary>
    /// Fetches all events for this user and application.
    ///
    /// <para>When this
    /// operation completes the callback will indicate whether the operation
    /// succeeded or failure, and may contain a list of events for the user.
    /// </para>
    /// </summary>
    void FetchAllEvents(DataSource source, Action<ResponseStatus, List<IEvent>> callback);

    /// <summary>
    /// Fetches a single event for this user and application by the specified
    /// identifier.
    ///
    /// <para> The eventId must
    /// not be null.  When this completes the callback will indicate whether
    /// or not the query succeeded, and if so may contain an event/>.
    ///
    /// If the eventId is unknown, success will be returned with an event
    /// with a count of 0.
    /// </para>
    /// </summary>
    /// <param name="eventId">Event identifier.  Must not be null.</param>
    void FetchEvent(DataSource source, string eventId, Action<ResponseStatus, IEvent> callback);

    /// <summary>
    /// Increments an event.  The specified number of steps will be added to
    /// the event's current value.  If the event is unlocked, this will be
    /// a no-op.  Does not require a network connection.
    ///
    /// Increment calls are stored, and an internal task periodically checks
    /// for events that need to be updated on the server.
    /// </summary>
    /// <param name="eventId">Event identifier.  Must not be null.</param>
    /// <param name="stepsToIncrement">Steps to increment this event by.
    /// If this is 0, this call will do nothing.</param>
    void IncrementEvent(string eventId, uint stepsToIncrement);
  }
}
//==============================================
namespace GooglePlayGames.BasicApi
{
  /// <summary>
  /// Options for data access.
  ///
  /// <para>Options for
  /// how to read or write data can have important impact on performance. The
  /// DataSource indicates where the data API should read the data from.
  /// </para>
  /// </summary>
  public enum DataSource
  {
    /// <summary>
    /// Read either from the cache, or from the network if the local data
    /// has expired. This is the recommended source in most cases as it
    /// provides a good balance between performance and accuracy.
    /// </summary>
    ReadCacheOrNetwork,

    /// <summary>
    /// Read only from the network. This will bypass the cache and directly
    /// read from the server. Use only where data is needed to be current.
    /// </summary>
    ReadNetworkOnly
  }
}
//==============================================
namespace GooglePlayGames.BasicApi
{
  /// <summary>
  /// A delegate describing the method called when an invitation is either
  /// received (i.e. sent by another player) or removed. The IInvitation
  /// represents the invitation sent by another player.
  /// </summary>
  public delegate void InvitationReceivedDelegate(GooglePlayGames.BasicApi.Multiplayer.Invitation invitation, bool shouldAutoAccept);
}
//==============================================
namespace AnimationOrTween
{
  public enum EnableCondition
  {
    DoNothing,
    EnableThenPlay,
  }
  /// <summary>
  /// Each non-zero member shares its number with the Direction of the same sense (-1 reverse, 1
  /// forward), so the two line up after casting to int. 0 is the default for both.
  /// </summary>
  public enum DisableCondition
  {
    DisableAfterReverse = -1,
    DoNotDisable = 0,
    DisableAfterForward = 1,
  }
  public enum Direction
  {
    Reverse = -1,
    Toggle = 0,
    Forward = 1,
  }
}
//==============================================
