/*
 * Subclass of ConsoleCommandHandler adding no members of its own.
 */
using UnityEngine;

public class WarcloudConsoleHandler : ConsoleCommandHandler
{
}
