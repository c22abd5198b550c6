using UnityEngine;

/// <summary>
/// One row in the raid-clearing list; user_id holds the raid id.
/// </summary>
public class pvp_npc_help_item : MonoBehaviour
{
    public UILabel name;
    public UILabel desc;
    public UILabel level;
    
    public string user_id;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
