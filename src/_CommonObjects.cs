using UnityEngine;

/// <summary>
/// Prefabs shared by every scene, set on the scene object; and the login dialog and loading
/// indicator, which _Main makes from them once and keeps here.
/// </summary>
public class _CommonObjects : MonoBehaviour
{
	[HideInInspector] public GameObject LoginDialog;
	[HideInInspector] public GameObject LoadingWait;

	public GameObject FacebookLoginDialogPrefab;
	public GameObject LoadingWaitPrefab;
	public GameObject EulaDialogPrefab;
	public GameObject FlurryEulaPrefab;
	public GameObject WebImageDialogPrefab;

	public GameObject SimpleAskDialogPrefab;
	public GameObject SimpleAskTwoButtonDialogPrefab;
	public GameObject SimpleConfirmDialogPrefab;
	public GameObject SetLootingDialogPrefab;
	public GameObject ShutdownPanelPrefab;
	public GameObject NoticePanelPrefab;
	public GameObject GuestLevelLimitNoticePanelPrefab;
	public GameObject GuestLoginNoticePanelPrefab;

	public GameObject FadeTitlePanelPrefab;
	public GameObject FadeLoadingPanelPrefab;
	public GameObject FadeCreditPanelPrefab;

	public GameObject HelpPanelPrefab;
	public GameObject GuidePanelPrefab;
	public GameObject GuideSayPanelPrefab;

	public GameObject RewardItemPanelPrefab;
	public GameObject UnitHealPanelPrefab;
	public GameObject DefenseClearPanelPrefab;
	public GameObject TwinklePrefab;

	public GameObject MapEditorPanelPrefab;
	public GameObject DebugMessagePrefab;
}
