using UnityEngine;

/// <summary>
/// One slot of a corps' defense lineup, shown by its list item.
/// </summary>
public class _corps_defensefield : MonoBehaviour
{
	public modal_corps_info_list_item listitem;
}
