/*
 * Empty component whose OnExecute only logs in debug builds.
 */
using UnityEngine;

public class ServerTest : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }

    void OnExecute()
    {
        if (DebugHelper.enableLog) {
            Debug.Log("OnExecute");
        }
    }
}
