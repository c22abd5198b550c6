namespace UI {
using UnityEngine;
using UnityConstEnum;

/// <summary>
/// No members; nothing depends on this type.
/// </summary>
public class NetworkStatusBar
{
}

}  // namespace UI
