// Stands in for the publisher's tracking module, which rides on the Kochava object: its checks are accepted and record nothing.
using UnityEngine;

public class EnmasseModule : MonoBehaviour
{
	public static void CheckLoginAfter7Days()
	{
	}

	public static void CheckAchievement(string achvID)
	{
	}
}
