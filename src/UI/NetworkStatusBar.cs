namespace UI {
using UnityEngine;

/// <summary>
/// No members; nothing depends on this type.
/// </summary>
public class NetworkStatusBar
{
}

}  // namespace UI
