/*
 * Empty base component the debug console sends CMD_ messages to.
 */
using UnityEngine;

public class ConsoleCommandHandler : MonoBehaviour
{
}
