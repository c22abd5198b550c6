/*
 * Tools for the battle and sound editors. Combat types made here are put into
 * Mode.meta.combatTypes under their id, replacing any entry already there, so later lookups by
 * that id find the new type. A combat type's enemy side is another combat type whose id gains or
 * loses the "ger-" prefix and whose enemy and NPC units are swapped for their counter units.
 * Combat types are saved and loaded as protobuf files in the data path's map folder, and sound
 * volumes as a text file in its sound folder. Log forwards text to the UI console.
 */
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using System.Text;
using UnityEngine;

public class DevUtil
{
    // 実行中のコンバットタイプ
    public static string curCombatType = string.Empty;
    /// <summary>
    /// Id of the combat type that the battle editor registers and plays; GetEnemyCombatType gives
    /// no enemy id for it.
    /// </summary>
    public static string editorCombatType = "edit_battle";

    public static string GetRandomFaceURL()
    {
        return string.Empty;
    }
    
    public static void InitDummyData()
    {
      
    }
    
    /// <summary>
    /// 仮データ(stringの羅列)を辞書にして返す[caption, context]パターン
    /// </summary>
    public static Dictionary<string, string> GetLocalizeText(string assetName)
    {
        // A missing asset leaves txtAsset null and the method returns null, so callers must check
        // the result before using it.
        TextAsset txtAsset = Resources.Load(assetName, typeof(TextAsset)) as TextAsset;
        if (txtAsset != null)
        {
            var br = new ByteReader(txtAsset);
            return br.ReadDictionary();
        }
        return null;
    }    

	/// <summary>
	/// 相手のCombat種別を取得する(明示性を上げるため1つの関数にまとめる)
	/// ゲーム作成後は変更しない事
	/// </summary>
    public static string GetEnemyCombatType(string combatType)
	{
		// エディター戦は相手の戦陣を取得しない
		if (combatType == DevUtil.editorCombatType) {
			return string.Empty;
		} else if (combatType.StartsWith("ger-")) {
            return combatType.Substring(4);
		}
		return "ger-" + combatType;
	}
    
    /// <summary>
    /// Builds a new combat type with the editor id, copying only mode, mode_arg, objective,
    /// difficulty, terrain and group type from the given one; its units, obstacles and reward stay
    /// unset.
    /// </summary>
    public static JsonCombatType CreateEditorCombatType(JsonCombatType _jct)
    {
        JsonCombatType jct = new JsonCombatType();
        jct.id = DevUtil.editorCombatType;
		jct.name = "Editor Battle";
		jct.category = "local";
		jct.mode = _jct.mode;
		jct.mode_arg = _jct.mode_arg;
		
        jct.objective = _jct.objective;
		jct.difficulty = _jct.difficulty;
		jct.terrain = _jct.terrain;
		jct.combat_group_type = _jct.combat_group_type;
		
        string sid = jct.id;
        // Removing first lets the new type replace an earlier one with the same id.
        if (Mode.meta.combatTypes.ContainsKey(sid)) {
            Mode.meta.combatTypes.Remove(sid);
        }
        Mode.meta.combatTypes.Add(sid, jct);
        
        return jct;
    }
    
    /// <summary>
    /// A field-by-field copy under a new id. The unit arrays, obstacles and reward are assigned,
    /// not cloned, so the copy shares them with org.
    /// </summary>
    public static JsonCombatType CreateCopyCombatType(string newCombatType, JsonCombatType org)
    {
        var jct = new JsonCombatType();
        jct.id = newCombatType;
        jct.order = org.order;
        jct.name = org.name;
        jct.category = org.category;
        jct.mode = org.mode;
        jct.mode_arg = org.mode_arg;
        jct.max_turn = org.max_turn;
        jct.objective = org.objective;
        jct.previous = org.previous;
        jct.difficulty = org.difficulty;
        jct.combat_group_type = org.combat_group_type;
        jct.clear_group = org.clear_group;
        jct.max_unit = org.max_unit;
        jct.min_level = org.min_level;
        jct.terrain = org.terrain;
        jct.reward = org.reward;
        jct.enemy_units = org.enemy_units;
        jct.npc_units = org.npc_units;
        jct.obstacles = org.obstacles;
        jct.combat_cost = org.combat_cost;
        jct.unusable_units = org.unusable_units;
        string sid = jct.id;
        if (Mode.meta.combatTypes.ContainsKey(sid)) {
            Mode.meta.combatTypes.Remove(sid);
        }
        Mode.meta.combatTypes.Add(sid, jct);
        return jct;
    }
    
    public static JsonCombatType CreateEnemyCombatType(string enemyCombatType, JsonCombatType jct)
    {
        var newCombat = DevUtil.CreateCopyCombatType(enemyCombatType, jct);
        // The deep clone gives the new type unit entries of its own, so swapping unit types below
        // leaves the original combat type's units unchanged.
        var unitsCopy = ProtoBuf.Serializer.DeepClone(jct);
        newCombat.enemy_units = unitsCopy.enemy_units ?? newCombat.enemy_units;
        newCombat.npc_units = unitsCopy.npc_units ?? newCombat.npc_units;
        // Each unit type is replaced by the counter_unit that the metadata gives for it.
        foreach (JsonCombatUnitType juct in newCombat.enemy_units) {
            juct.unit_type = DevUtil.GetEnemyUnitType(juct.unit_type);
        }
        foreach (JsonCombatUnitType juct in newCombat.npc_units) {
            juct.unit_type = DevUtil.GetEnemyUnitType(juct.unit_type);
        }
        return newCombat;
    }

    public static string GetEnemyUnitType(string unit_type)
    {
        return Mode.meta.unitTypes[unit_type].counter_unit;
    }

    public static string GetBattleEditorPath(string combatType)
    {
        // For example, "edit_battle" gives the data path followed by /map/edit_battle.txt; the
        // file holds protobuf data, not text.
        return Metadata.GetDataPath() + "/map/" + combatType + ".txt";
    }
    
    public static void CreateBattleEditorDirectory()
    {
        string path = Metadata.GetDataPath() + "/map";
        // Directory.CreateDirectory does nothing when the folder already exists, so this can run
        // before every save.
        Directory.CreateDirectory(path);
    }
    
    public static void SaveBattleEditorData(string saveCombatType, JsonCombatType jct)
    {
        CreateBattleEditorDirectory();
        string path = DevUtil.GetBattleEditorPath(saveCombatType);
        // File.Create overwrites an earlier file for the same combat type.
        using (var stream = File.Create(path)) {
            ProtoBuf.Serializer.Serialize(stream, jct);
        }
    }
    
    public static JsonCombatType LoadBattleEditorData(string loadCombatType)
    {
        string path = DevUtil.GetBattleEditorPath(loadCombatType);
        // A combat type with no saved file gives null instead of an exception.
        if (!File.Exists(path)) {
            return null;
        }
        
        JsonCombatType jct = null;
        if (DebugHelper.enableLog) {
            Debug.Log("Loading: "+path);
        }
        using (var stream = File.OpenRead(path)) {
            jct = ProtoBuf.Serializer.Deserialize<JsonCombatType>(stream);
        }
        return jct;
    }

    public static string GetBattleEditorData()
    {
        // Takes the NPC unit, enemy unit and obstacle placements from the live battlefield and
        // returns them as three labelled lines.
        WarcloudBattlefield bf = WarcloudApp.BF.CoreScript;
        string npcUnitsText;
        string enemyUnitsText;
        string obstaclesText;
        bf.GetBattleEditorString(out npcUnitsText, out enemyUnitsText, out obstaclesText);
        if (DebugHelper.enableLog) {
            Debug.Log("NPCUnits = " + npcUnitsText);
        }
        if (DebugHelper.enableLog) {
            Debug.Log("EnemyUnits = " + enemyUnitsText);
        }
        if (DebugHelper.enableLog) {
            Debug.Log("Obstacles = " + obstaclesText);
        }
        return "NPCUnits = " + npcUnitsText + "\n" + 
            "EnemyUnits = " + enemyUnitsText + "\n" + 
            "Obstacles = " + obstaclesText;
    }
    
    // SoundEditorやAutoPlayerでの使用を想定しています
    public static string GetSoundEditorPath(string filename)
    {
        return Metadata.GetDataPath() + "/sound/" + filename + ".txt";
    }
    
    // SoundEditorやAutoPlayerでの使用を想定しています
    public static void CreateSoundEditorDirectory()
    {
        string path = Metadata.GetDataPath() + "/sound";
        Directory.CreateDirectory(path);
    }
    
    // sound.txtに書き出す
    // SoundEditorやAutoPlayerでの使用を想定しています
    public static void SaveSoundInfo()
    {
        string path = DevUtil.GetSoundEditorPath("sound");
        DevUtil.CreateSoundEditorDirectory();
        // FileMode.Create empties any earlier file, which the editor then rewrites in full.
        var fileStream = new FileStream(path, FileMode.Create);
        var sw = new StreamWriter(fileStream, Encoding.UTF8);
        sw.BaseStream.Seek(0, SeekOrigin.Begin);
        // Writes one line per sound effect that has an entry, as index, name and volume separated
        // by spaces; effects without an entry are skipped, so a line's position need not match its
        // index.
        for (int i=0; i<(int)SFX.MAX; ++i) {
            SFX _type = (SFX)i;
            SFXInfo _info = SFXTable.sInstance.sfxs.Get(_type);
            if (_info == null) {
                continue;
            }
            string infoText = string.Format("{0} {1} {2}", i, _info.name, _info.volume);
            sw.WriteLine(infoText);
        }
        sw.Flush();
        sw.Close();
    }
    
    // SoundEditorで検証用に戦争開始するための関数
    public static void StartEditorCombat()
    {
        // Does nothing unless the editor combat type is already registered, for example by
        // CreateEditorCombatType.
        string _combatType = DevUtil.editorCombatType;
        if (Mode.meta.combatTypes.ContainsKey(_combatType)) {
            JsonCombatType jct = Mode.meta.combatTypes[_combatType];
            UT.CombatIssue _issue = new UT.CombatIssue();
            _issue.Reset(jct);
            Util.StartCoroutine(WarcloudApp.Main.Script.CO_LoadBattlefield(_issue));
        }
    }
    
    public static void LoadSoundInfo()
    {
        string path = DevUtil.GetSoundEditorPath("sound");
        // OpenOrCreate makes a missing file an empty one, so the loop then reads nothing and no
        // volume changes.
        var fileStream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Read);
        var sr = new StreamReader(fileStream, Encoding.UTF8);
        sr.BaseStream.Seek(0, SeekOrigin.Begin);
        while (sr.Peek() > -1) {
            string infoText = sr.ReadLine();//この時カーソルが進んでいます
            string[] valueSeparated = infoText.Split(new char[]{' '});//スペースで分けます
            // Lines with fewer than three fields are ignored, and fields after the third are not
            // read.
            if (valueSeparated.Length >= 3) {
                int eIndex = int.Parse(valueSeparated[0]);
                string name = valueSeparated[1];
                float volume = float.Parse(valueSeparated[2]);
                SFX sfxType = (SFX)eIndex;
                SFXInfo _info = SFXTable.sInstance.sfxs.Get(sfxType);
                // An index with no entry in the table is skipped.
                if (_info == null) {
                    continue;
                }
                // 名前が一致する場合のみ音量を反映する
                if (_info.name == name) {
                    _info.volume = volume;
                }
            }
        }
        sr.Close();
    }
    
    public static bool SendGmail(string subject, string content, string[] recipients, string from)
    {
        SmtpClient client;
        MailMessage mail;
        // With no recipients nothing is sent and false is returned; otherwise the first recipient
        // goes into the message constructor and the rest are added below.
        bool ret = (recipients != null && recipients.Length > 0);
        if (ret) {
            client = new SmtpClient();
            client.Host = "smtp.gmail.com";
            client.Port = 587;
            client.EnableSsl = true;
            client.UseDefaultCredentials = false;
            client.Credentials = new System.Net.NetworkCredential("sender@mail.example", "YOUR_SMTP_PASSWORD");
            mail = new MailMessage(from, recipients[0], subject, content);
            try {
                for (int i = 1; i < recipients.Length; i++) {
                    mail.To.Add(recipients[i]);
                }
                try {
                    client.Send(mail);
                    ret = true;
                } catch (System.Exception e) {
                    Log.Print(e.ToString());
                    if (DebugHelper.enableLog) {
                        UnityEngine.Debug.LogWarning(e);
                    }
                    ret = false;
                }
            } finally {
                if (mail != null) ((System.IDisposable)mail).Dispose();
            }
        }
        return ret;
    }
    
    public static void SendEmail(string emailAddr, string bodyText)
	{
		string subject = "WarstoryMapSetting";
        // Only spaces are escaped, as %20, before the mailto link is handed to
        // Application.OpenURL, which opens the device's mail program.
        bodyText = bodyText.Replace(" ", "%20");
		string url = "mailto:" + emailAddr
				   + "?subject=" + subject
				   + "&body=" + bodyText;
		Application.OpenURL(url);
	}
}

/// UIのコンソールへ出力するためのクラス
public class Log {
    
    /// プリントする
    public static void Print(string log)
    {
        // Both Print and Warning send the text the same way, to AddOutput on the "console" object,
        // so a warning looks no different from other output.
        ObjectTag.SendMessage(ObjectType.DEV, "console", "AddOutput", log);
    }
    
    /// 警告ログを出力する
    public static void Warning(string log)
    {
        ObjectTag.SendMessage(ObjectType.DEV, "console", "AddOutput", log);
    }
}
