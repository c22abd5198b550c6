/// <summary>
/// Shared static pools of localization keys, each wrapped in a RandomTextPicker so callers can draw
/// a random line for win, lose, greeting, chat and tip messages. The pools are built once with the
/// class and last for the whole run. Because each picker holds its array directly, a shuffle
/// through getAllTextsShuffled reorders that pool for every later caller. Some keys appear in more
/// than one pool.
/// </summary>
public class TextTable {
    /// <summary>
    /// Germany win pool: seven shared win comments plus one GER-specific key, so getText picks each
    /// with probability 1/8.
    /// </summary>
    public static RandomTextPicker germanyPVPWinComments = new RandomTextPicker(new string[] { "NPC_Invasion_WinComment_1",
            "NPC_Invasion_WinComment_2",
            "NPC_Invasion_WinComment_3",
            "NPC_Invasion_WinComment_4",
            "NPC_Invasion_WinComment_5",
            "NPC_Invasion_WinComment_6",
            "NPC_Invasion_WinComment_7",
            "NPC_Invasion_WinComment_GER_1"});

    /// <summary>
    /// US win pool: the same seven shared keys plus one US-specific key.
    /// </summary>
    public static RandomTextPicker usPVPWinComments = new RandomTextPicker(new string[] { "NPC_Invasion_WinComment_1",
            "NPC_Invasion_WinComment_2",
            "NPC_Invasion_WinComment_3",
            "NPC_Invasion_WinComment_4",
            "NPC_Invasion_WinComment_5",
            "NPC_Invasion_WinComment_6",
            "NPC_Invasion_WinComment_7",
            "NPC_Invasion_WinComment_US_1"});

    /// <summary>
    /// The Germany and US lose pools list the same five keys but in separate arrays, so shuffling
    /// one leaves the other's order unchanged.
    /// </summary>
    public static RandomTextPicker germanyPVPLoseComments = new RandomTextPicker(new string[] { "NPC_Invasion_LoseComment_1",
            "NPC_Invasion_LoseComment_2",
            "NPC_Invasion_LoseComment_3",
            "NPC_Invasion_LoseComment_4",
            "NPC_Invasion_LoseComment_5"});

    public static RandomTextPicker usPVPLoseComments = new RandomTextPicker(new string[] { "NPC_Invasion_LoseComment_1",
            "NPC_Invasion_LoseComment_2",
            "NPC_Invasion_LoseComment_3",
            "NPC_Invasion_LoseComment_4",
            "NPC_Invasion_LoseComment_5"});

    /// <summary>
    /// Default winner messages, which also reuse two of the NPC invasion win keys.
    /// </summary>
    public static RandomTextPicker userPVPDefaultComments = new RandomTextPicker(new string[] { 
        "PVPDefaultWinnerMessage_1",
        "PVPDefaultWinnerMessage_2",
        "PVPDefaultWinnerMessage_3",
        "PVPDefaultWinnerMessage_4",
        "PVPDefaultWinnerMessage_5",
        "NPC_Invasion_WinComment_7",
        "NPC_Invasion_WinComment_1"});

    /// <summary>
    /// 27 keys: 26 bother lines plus one game tip that ladderNPCChat shares.
    /// </summary>
    public static RandomTextPicker botherNPCChat = new RandomTextPicker(new string[] { 
        "bother_npc_1",
        "bother_npc_2",
        "bother_npc_3",
        "bother_npc_4",
        "bother_npc_5",
        "bother_npc_6",
        "bother_npc_7",
        "bother_npc_8",
        "bother_npc_9",
        "bother_npc_10",
        "bother_npc_11",
        "bother_npc_12",
        "bother_npc_13",
        "bother_npc_14",
        "bother_npc_15",
        "bother_npc_16",
        "bother_npc_17",
        "bother_npc_18",
        "bother_npc_19",
        "bother_npc_20",
        "bother_npc_21",
        "bother_npc_22",
        "bother_npc_23",
        "bother_npc_24",
        "bother_npc_25",
        "bother_npc_26",
        "game_tip_2"});

    public static RandomTextPicker sayhelloNPCChat = new RandomTextPicker(new string[] { 
        "npc_say_hello_1",
        "npc_say_hello_2",
        "npc_say_hello_3",
        "npc_say_hello_4",
        "npc_say_hello_5",
        "npc_say_hello_6",
        "npc_say_hello_7",
        "npc_say_hello_8",
        "npc_say_hello_9"});

    /// <summary>
    /// Six ladder lines and two game tips, each drawn with probability 1/8.
    /// </summary>
    public static RandomTextPicker ladderNPCChat = new RandomTextPicker(new string[] { 
        "ladder_npc_random_msg_1",
        "ladder_npc_random_msg_2",
        "ladder_npc_random_msg_3",
        "ladder_npc_random_msg_4",
        "ladder_npc_random_msg_5",
        "ladder_npc_random_msg_6",
        "game_tip_1",
        "game_tip_2"});

    /// <summary>
    /// Eight corps chat lines.
    /// </summary>
    public static RandomTextPicker corpsNPCChat = new RandomTextPicker(new string[] { 
        "corps_npc_random_msg_1",
        "corps_npc_random_msg_2",
        "corps_npc_random_msg_3",
        "corps_npc_random_msg_4",
        "corps_npc_random_msg_6",
        "corps_npc_random_msg_7",
        "corps_npc_random_msg_8",
        "corps_npc_random_msg_9"});

    /// <summary>
    /// Five secret weapon combat tips.
    /// </summary>
    public static RandomTextPicker secretWeaponCombatTips = new RandomTextPicker(new string[] { 
        "secret_weapon_npc_random_msg_1",
        "secret_weapon_npc_random_msg_2",
        "secret_weapon_npc_random_msg_3",
        "secret_weapon_npc_random_msg_4",
        "secret_weapon_npc_random_msg_5"});

}
