/*
 * Declares GameItem and GameItems, two classes with no members.
 */
using UnityEngine;

public class GameItem
{
}

public class GameItems
{
}
