using UnityEngine;

/// <summary>
/// Marks the battlefield cameras as dimmed; _Main removes it when it returns to the basecamp.
/// </summary>
public class Scene_Dark : MonoBehaviour
{
}
