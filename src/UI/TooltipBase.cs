using UnityEngine;

namespace UI
{
	/// <summary>
	/// Base of the information tooltips that a list dialog opens over one of its columns; the
	/// dialog's handler places, shows and closes them (see DialogHandlerBase).
	/// </summary>
	public class TooltipBase : MonoBehaviour
	{
	}
}
