/*
 * Keeps one on/off flag per UIProperty and switches the whole set at once when the UI enters a
 * State. Other code reads the flags through IsEnable to decide whether building and unit
 * selection, moving, tooltip clicks and map dragging are allowed. SetState rewrites all flags for
 * the chosen state, gating moves on Mode.IsMine(). It notifies the common tooltip dialog only when
 * that dialog's click flag actually changes.
 */
using System.Collections;
using UnityEngine;

public class UIState
{
	/// <summary>
	/// One bit per UIProperty.
	/// </summary>
	private BitArray properties = new BitArray( (int)UIProperty.Max_Property, false );

    /// <summary>
    /// Every value has its own case in SetState; an int cast to State outside these values matches
    /// none and leaves all flags unchanged.
    /// </summary>
    public enum State : int
	{
		Normal = 0,
		Building_Select = 1,
		Building_Move = 2,
		Unit_Select = 3,
		Unit_Move = 4,
		Building_Popup = 5,
		Building_Construct = 6,
		Popup_CommonBuildingMenu = 7,
		Popup_UnitInfo = 8,
		Ground_Remove = 9,
		Popup_SocialAttack = 10,
        BattleField = 11,
    }

    /// <summary>
    /// All flags start false, so entering Normal turns ClickCommonTooltip on and the constructor
    /// already sends EnableButtons with true to the commonTooltip dialog. Mode must be usable at
    /// this point because SetState calls Mode.IsMine.
    /// </summary>
    public UIState()
	{
		SetState( State.Normal );
	}

    public void SetState( State state )
    {
        // Read before the switch so a change to ClickCommonTooltip can be detected afterwards.
        bool lastValue = IsEnable(UIProperty.ClickCommonTooltip);

		// Move flags are only turned on in Building_Move, Unit_Move and Building_Construct, and
		// there only when this is true.
		bool isMine = Mode.IsMine();
        switch (state)
        {
            case State.Normal:
                {

                    // Normal allows selecting, deselecting, tooltip clicks and dragging, but never
                    // moving.
                    Enable(UIProperty.SelectBuilding);
                    Enable(UIProperty.SelectUnit);
                    Enable(UIProperty.DeselectBuilding);
                    Enable(UIProperty.DeselectUnit);
                    Disable(UIProperty.MoveBuilding);
                    Disable(UIProperty.MoveUnit);
                    Enable(UIProperty.ClickCommonTooltip);
                    Enable(UIProperty.ClickPopupTooltip);
                    Enable(UIProperty.DragMap);
                    break;
                }

            case State.Building_Select:
                {

                    Enable(UIProperty.SelectBuilding);
                    Enable(UIProperty.DeselectBuilding);
                    Enable(UIProperty.SelectUnit);
                    Enable(UIProperty.DeselectUnit);
                    Disable(UIProperty.MoveBuilding);
                    Disable(UIProperty.MoveUnit);
                    Enable(UIProperty.ClickCommonTooltip);
                    Enable(UIProperty.ClickPopupTooltip);
                    Enable(UIProperty.DragMap);
                    break;
                }

            // Both buildings and units may be moved here, unlike Unit_Move, which leaves
            // MoveBuilding off.
            case State.Building_Move:
                {
                    Enable(UIProperty.SelectBuilding);
                    Enable(UIProperty.DeselectBuilding);
                    Enable(UIProperty.SelectUnit);
                    Enable(UIProperty.DeselectUnit);
                    SetEnable(UIProperty.MoveBuilding, isMine);
					SetEnable(UIProperty.MoveUnit, isMine);
                    Enable(UIProperty.ClickCommonTooltip);
                    Enable(UIProperty.ClickPopupTooltip);
                    Enable(UIProperty.DragMap);
                    break;
                }

            case State.Unit_Select:
                {
                    Enable(UIProperty.SelectBuilding);
                    Enable(UIProperty.DeselectBuilding);
                    Enable(UIProperty.SelectUnit);
                    Enable(UIProperty.DeselectUnit);
                    Disable(UIProperty.MoveBuilding);
                    Disable(UIProperty.MoveUnit);
                    Enable(UIProperty.ClickCommonTooltip);
                    Enable(UIProperty.ClickPopupTooltip);
                    Enable(UIProperty.DragMap);
                    break;
                }

            case State.Unit_Move:
                {
                    Enable(UIProperty.SelectBuilding);
                    Enable(UIProperty.DeselectBuilding);
                    Enable(UIProperty.SelectUnit);
                    Enable(UIProperty.DeselectUnit);
                    Disable(UIProperty.MoveBuilding);
					SetEnable(UIProperty.MoveUnit, isMine);
                    Enable(UIProperty.ClickCommonTooltip);
                    Enable(UIProperty.ClickPopupTooltip);
                    Enable(UIProperty.DragMap);
                    break;
                }

            // Selection and popup tooltip clicks are blocked while constructing, but common
            // tooltip clicks and map dragging stay on.
            case State.Building_Construct:
                {
                    Disable(UIProperty.SelectBuilding);
                    Disable(UIProperty.DeselectBuilding);
                    Disable(UIProperty.SelectUnit);
                    Disable(UIProperty.DeselectUnit);
					SetEnable(UIProperty.MoveBuilding, isMine);
					SetEnable(UIProperty.MoveUnit, isMine);
                    Enable(UIProperty.ClickCommonTooltip);
                    Disable(UIProperty.ClickPopupTooltip);
                    Enable(UIProperty.DragMap);
                    break;
                }

            // Ground removal allows only building selection, deselection and dragging; units and
            // both tooltip kinds are blocked.
            case State.Ground_Remove:
                {
                    Enable(UIProperty.SelectBuilding);
                    Enable(UIProperty.DeselectBuilding);
                    Disable(UIProperty.SelectUnit);
                    Disable(UIProperty.DeselectUnit);
                    Disable(UIProperty.MoveBuilding);
                    Disable(UIProperty.MoveUnit);
                    Disable(UIProperty.ClickCommonTooltip);
                    Disable(UIProperty.ClickPopupTooltip);
                    Enable(UIProperty.DragMap);
                    break;
                }

            // Building_Popup and Popup_CommonBuildingMenu block everything, including dragging the
            // map.
            case State.Building_Popup:
                {
                    Disable(UIProperty.SelectBuilding);
                    Disable(UIProperty.DeselectBuilding);
                    Disable(UIProperty.SelectUnit);
                    Disable(UIProperty.DeselectUnit);
                    Disable(UIProperty.MoveBuilding);
                    Disable(UIProperty.MoveUnit);
                    Disable(UIProperty.ClickCommonTooltip);
                    Disable(UIProperty.ClickPopupTooltip);
                    Disable(UIProperty.DragMap);
                    break;
                }

            case State.Popup_CommonBuildingMenu:
                {
                    Disable(UIProperty.SelectBuilding);
                    Disable(UIProperty.DeselectBuilding);
                    Disable(UIProperty.SelectUnit);
                    Disable(UIProperty.DeselectUnit);
                    Disable(UIProperty.MoveBuilding);
                    Disable(UIProperty.MoveUnit);
                    Disable(UIProperty.ClickCommonTooltip);
                    Disable(UIProperty.ClickPopupTooltip);
                    Disable(UIProperty.DragMap);
                    break;
                }

            // Keeps unit selection and deselection on, unlike the other popup states.
            case State.Popup_UnitInfo:
                {
                    Disable(UIProperty.SelectBuilding);
                    Disable(UIProperty.DeselectBuilding);
                    Enable(UIProperty.SelectUnit);
                    Enable(UIProperty.DeselectUnit);
                    Disable(UIProperty.MoveBuilding);
                    Disable(UIProperty.MoveUnit);
                    Disable(UIProperty.ClickCommonTooltip);
                    Disable(UIProperty.ClickPopupTooltip);
                    Enable(UIProperty.DragMap);
                    break;
                }
            case State.Popup_SocialAttack:
                {
                    Disable(UIProperty.SelectBuilding);
                    Disable(UIProperty.DeselectBuilding);
                    Disable(UIProperty.SelectUnit);
                    Disable(UIProperty.DeselectUnit);
                    Disable(UIProperty.MoveBuilding);
                    Disable(UIProperty.MoveUnit);
                    Disable(UIProperty.ClickCommonTooltip);
                    Disable(UIProperty.ClickPopupTooltip);
                    Enable(UIProperty.DragMap);
                    break;
                }
            // Same flags as Popup_SocialAttack: only map dragging stays enabled.
            case State.BattleField:
                {
                    Disable(UIProperty.SelectBuilding);
                    Disable(UIProperty.DeselectBuilding);
                    Disable(UIProperty.SelectUnit);
                    Disable(UIProperty.DeselectUnit);
                    Disable(UIProperty.MoveBuilding);
                    Disable(UIProperty.MoveUnit);
                    Disable(UIProperty.ClickCommonTooltip);
                    Disable(UIProperty.ClickPopupTooltip);
                    Enable(UIProperty.DragMap);
                    break;
                }
        }

        bool newValue = IsEnable(UIProperty.ClickCommonTooltip);
        // Example: going from Normal to Building_Popup changes the flag from true to false and
        // sends false; going from Normal to Unit_Select keeps it true and sends nothing.
        if (lastValue != newValue)
        {
            ObjectTag.SendMessage(ObjectType.Dialog, "commonTooltip", "EnableButtons", newValue);
        }
        return;
    }

    /// <summary>
    /// Get the state of UI properties
    /// </summary>
    public bool IsEnable( UIProperty property )
	{
        // properties has Max_Property bits, so BitArray throws ArgumentOutOfRangeException for a
        // property at or beyond that value; every Get and Set here shares this limit.
        bool isEnable = properties.Get((int)property);
        return isEnable;
	}

	/// <summary>
    /// Enable the UI properties
    /// </summary>
    private void Enable (UIProperty property)
	{
		properties.Set( (int)property, true );
	}

    /// <summary>
    /// Used for flags that depend on a runtime condition rather than a fixed on or off.
    /// </summary>
    private void SetEnable( UIProperty property, bool enable )
    {
        properties.Set( (int)property, enable );
    }

    /// <summary>
    /// Disable the UI properties
    /// </summary>
    private void Disable( UIProperty property )
	{
		properties.Set( (int)property, false );
	}

	private void ShowBottomMenus (bool show)
	{
		// The menu is only toggled when the cast to bool on WarcloudApp.BC.UI.Menu yields true.
		if ((bool)WarcloudApp.BC.UI.Menu) 
        {
			UIHelper.SetActive (WarcloudApp.BC.UI.Menu, show);
		}
	}

	private void HideBottomMenus ()
	{
		ShowBottomMenus (false);
	}
}
