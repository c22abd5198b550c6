/*
 * Loads the player's state from the server, either whole or as a chosen set of named fields, and
 * passes the reply to Me.Load together with the first-load flag. A static table gives each Field
 * its wire name and a reload period in seconds, which IsNeedReload checks against a last-load
 * time. FieldOption gathers a distinct list of fields and turns it into the names the fields
 * constructor joins.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LoadForce : RPCRequest {
  public enum Field {
    Account = 0,
    Force,
    Buildings,
    Campaign,
    DefenseFields,
    Units,
    Items,
    Missions,
    Neighbors,
    Supports,
    Apprequests,
    Invasions,
    Shield,
    Rating,
    Vip,
    GameEvent,
    
    /// <summary>
    /// MAX marks the end of the real fields and bounds the loop in AddExcept; Count is an alias
    /// with the same value.
    /// </summary>
    MAX,
    Count = MAX,
  }
  
  /// <summary>
  /// ONE_TIME_RELOAD is matched against the last-load time to force one reload. ALWAYS_RELOAD and
  /// DONT_RELOAD are reload periods, and the remaining constants are seconds.
  /// </summary>
  public const int ONE_TIME_RELOAD = -2;
  const int ALWAYS_RELOAD = -1;
  const int DONT_RELOAD = 0;
  const int _1_MIN = 60;
  const int _3_MIN = _1_MIN * 3;
  const int _5_MIN = _1_MIN * 5;
  const int _10_MIN = _1_MIN * 10;
  const int _30_MIN = _1_MIN * 30;

  /// <summary>
  /// Overrides the periods of five fields with server config values, falling back to the built-in
  /// defaults. It changes the shared static entries, so every later IsNeedReload check sees the new
  /// values.
  /// </summary>
  public static void RefreshFieldInfos() {
    GetFieldInfo (Field.Buildings).reloadSeconds	= GetReloadPeriod("load_force_period_buildings", _30_MIN);
    GetFieldInfo (Field.Units).reloadSeconds		= GetReloadPeriod("load_force_period_units", ALWAYS_RELOAD);
    GetFieldInfo (Field.Supports).reloadSeconds		= GetReloadPeriod("load_force_period_supports", _5_MIN);
    GetFieldInfo (Field.Apprequests).reloadSeconds	= GetReloadPeriod("load_force_period_apprequests", _5_MIN);
    GetFieldInfo (Field.Invasions).reloadSeconds	= GetReloadPeriod("load_force_period_invasions", _5_MIN);
  }

	private static int GetReloadPeriod (string configName, int _default) {
		return Util_ServerValue.GetConfigInt (configName, _default);
	}
  
  public class FieldInfo {
    public Field field;
    public string fieldName;
    public int reloadSeconds;
    
    public FieldInfo(Field _field, string _fieldName, int _reloadSeconds) {
      field = _field;
      fieldName = _fieldName;
      reloadSeconds = _reloadSeconds;
    }
    
    /// <summary>
    /// The checks run in order. The one-time marker reloads, a zero period does not, then
    /// ALWAYS_RELOAD, zero elapsed time or elapsed time at or above the period reloads. With a
    /// period of 300, 120 s elapsed gives false and 300 s gives true.
    /// </summary>
    public bool IsNeedReload(float lastTime) {
      if (lastTime == ONE_TIME_RELOAD)
        return true;
      if (reloadSeconds == DONT_RELOAD)
        return false;
      float distanceTime = Time.realtimeSinceStartup - lastTime;
      if (reloadSeconds == ALWAYS_RELOAD || distanceTime == 0 || distanceTime >= reloadSeconds)
        return true;
      return false;
    }
  }
  
  /// <summary>
  /// Lookup scans linearly on the field value, so entry order here does not matter. A Field with no
  /// entry gets null from GetFieldInfo, which ToArray skips.
  /// </summary>
  private static FieldInfo[] FieldInfos = new FieldInfo[] {
    new FieldInfo(Field.Account,	"account",		ALWAYS_RELOAD),
    new FieldInfo(Field.Force,		"force",		ALWAYS_RELOAD),
    new FieldInfo(Field.Campaign,	"campaign",		ALWAYS_RELOAD),
    new FieldInfo(Field.Items,		"items",		ALWAYS_RELOAD),
    new FieldInfo(Field.Missions,	"missions",		ALWAYS_RELOAD),
    new FieldInfo(Field.Shield,		"shield",		ALWAYS_RELOAD),
    new FieldInfo(Field.Rating,		"rating",		ALWAYS_RELOAD),
    new FieldInfo(Field.Vip,		"vip",		ALWAYS_RELOAD),
    new FieldInfo(Field.DefenseFields,"defense_fields",DONT_RELOAD),
    new FieldInfo(Field.Neighbors,	"neighbors",	DONT_RELOAD),
    new FieldInfo(Field.Buildings,	"buildings",	_30_MIN),
    new FieldInfo(Field.Units,		"units",		ALWAYS_RELOAD),
    new FieldInfo(Field.Supports,	"supports",		_5_MIN),
    new FieldInfo(Field.Apprequests,"apprequests",	_5_MIN),
    new FieldInfo(Field.Invasions,	"invasions",	_5_MIN),
    new FieldInfo(Field.GameEvent, 	  "game_event",	ALWAYS_RELOAD),
  };
  
  public static FieldInfo GetFieldInfo(Field f) {
    foreach (FieldInfo info in FieldInfos) {
      if (info.field == f)
        return info;
    }
    return null;
  }
  
  public class FieldOption {
    public List<Field> fields = new List<Field>();
    
    public bool is_valid {
      get {
        return fields.Count > 0;
      }
    }
    
    public void Add(Field field) {
      if (!fields.Contains(field))
        fields.Add(field);
    }

    public void Remove(Field field) {
      if (fields.Contains(field))
        fields.Remove(field);
    }
    
    /// <summary>
    /// Replaces the list with every field from 0 up to MAX except one, relying on the enum values
    /// running contiguously from zero.
    /// </summary>
    public void AddExcept(Field exceptField) {
      fields.Clear();
      for (Field f = 0; f < Field.MAX; ++f) {
        if (f != exceptField)
          Add(f);
      }
    }
    
    public string[] ToArray() {
      List<string> fieldList = new List<string>();
      foreach (Field f in fields) {
        FieldInfo fieldInfo = GetFieldInfo(f);
        if (fieldInfo != null)
          fieldList.Add(fieldInfo.fieldName);
        else if (DebugConfig.enableDebug)
          UnityEngine.Debug.LogError("Unknown LoadForce Field: " + f);
      }
      return fieldList.ToArray();
    }
  }
  
  public JsonMe response;
  /// <summary>
  /// Passed to Me.Load with the reply; each constructor overwrites it with its argument.
  /// </summary>
  public bool firstLoad = true;

	/// <summary>
	/// Sends no fields parameter, and firstLoad goes out as "True" or "False".
	/// </summary>
	public LoadForce (bool _firstLoad) {
		method = "GET";
		uri = "/api/load-force";
    firstLoad = _firstLoad;
		param["firstLoad"] = _firstLoad.ToString();
	}
  
  /// <summary>
  /// This form also sets the firstLoad member, so HandleResponse sees the value passed in.
  /// </summary>
  public LoadForce (string[] fields, bool _firstLoad = false) {
    method = "GET";
    uri = "/api/load-force";
    param["fields"] = string.Join(",", fields);
    firstLoad = _firstLoad;
    param["firstLoad"] = _firstLoad.ToString();
  }
  
  public override void Parse(Hashtable h) {
    UT.JSON.Loader.Parse(h, out response);
  }
  
  public override IEnumerator HandleResponse(RPCClient client) {
    if (response == null) {
      if(DebugHelper.enableLog) {
        Debug.LogError("LoadForce: null json");
      }
      yield break;
    }
    client.me.Load (response, firstLoad);
    
    if (response != null && response.events != null) {
      yield return client.StartCoroutine (client.OnEvents (response.events));
    }
  }
}
