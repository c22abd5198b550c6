/*
 * Preview tool that runs DirectionModuleBase on the scene objects named "OffenseObject",
 * "DefenseObject" and "OffenseEffectObject" so direction entries can be tuned and saved. Start
 * waits for metadata and the login dialog, hides the login UI, builds the module, positions both
 * units, loads sprite animations, reads the direction table and selects the entry for
 * offense_unit. mInitialized turns true only after all of that. Simulate then replays the selected
 * entry, and SaveDirectionData writes the whole table back to the CSV file that InitDirectionData
 * reads first.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UT.JSON;
using UnityEngine;

public class DirectionSimulator : MonoBehaviour
{
    public bool mInitialized;
    /// <summary>
    /// Set while Simulate runs so a second call returns at once instead of overlapping.
    /// </summary>
    bool progress = false;
    /// <summary>
    /// Matched against unit_type to pick the entry being edited and used as a unit type key; Start
    /// overwrites both names with "rifleman".
    /// </summary>
    public string offense_unit;
    public string sample_unit;

    private DirectionModuleBase module;

    public SpriteAnimations anims_;
    public List<Texture2D> UnitTextures;

    public JDirection direction_;

    /// <summary>
    /// Forwards to the module's current entry, so reading it before Start creates the module throws
    /// a NullReferenceException.
    /// </summary>
    public JDirectionData jvalue_
    {
        get { return module.JValue; }
    }

    IEnumerator Start()
    {
        yield return new WaitForSeconds(3f);
        if (DebugHelper.enableLog) Debug.Log("1");

        Util.Initialize();
        // RefreshUnitPosition below indexes Mode.meta, so the metadata must exist first; it is
        // polled once a second with no timeout.
        while (Mode.meta == null)
        {
            yield return new WaitForSeconds(1f);
        }

        while (null == WarcloudApp.Common.LoginDialog)
        {
            yield return new WaitForSeconds(1f);
        }

        NGUITools.SetActive(WarcloudApp.Common.LoginDialog, false);
        NGUITools.SetActive(WarcloudApp.UICam.mainObject, false);
        NGUITools.SetActive(WarcloudApp.BF.Cameras.groupObject, true);

        offense_unit = "rifleman";
        sample_unit = "rifleman";

        module = new DirectionModuleBase();

        RefreshUnitPosition();

        module.ResetObjects(GameObject.Find("OffenseObject"), GameObject.Find("DefenseObject"), 
            GameObject.Find("OffenseEffectObject"), true, false);

        if (DebugHelper.enableLog) Debug.Log("4");

        yield return new WaitForSeconds(5f);
        if (DebugHelper.enableLog) Debug.Log("5");

		// Loaded here because ResetEffectAnimation, and later Simulate, take their libraries from
		// anims_.
		anims_ = new SpriteAnimations();
        anims_.LoadAll();
        module.ResetEffectAnimation(anims_.Get(string.Empty,"damage_effect"));

        // Order matters: LoadDirectionData iterates the direction_.data filled here.
        InitDirectionData();
        LoadDirectionData();

        mInitialized = true;
    }

    /// <summary>
    /// First-seen local positions of the two placeholders, used as the base so repeated size
    /// offsets do not pile up; Vector3.zero means not yet captured.
    /// </summary>
    private Vector3 orgOffensePos = Vector3.zero;
    private Vector3 orgDefensePos = Vector3.zero;

    /// <summary>
    /// Moves the attacker left and the defender right by 108 units per tile of width beyond one: an
    /// attacker of width 2 goes to base x minus 108, while a defender of width 1 stays at base x.
    /// </summary>
    public void RefreshUnitPosition()
    {
        GameObject offenseObject = GameObject.Find("OffenseObject");
        GameObject defenseObject = GameObject.Find("DefenseObject");

        if (orgOffensePos == Vector3.zero)
        {
            orgOffensePos = offenseObject.transform.localPosition;
        }
        if (orgDefensePos == Vector3.zero)
        {
            orgDefensePos = defenseObject.transform.localPosition;
        }

        JsonUnitType offenseType = Mode.meta.unitTypes[offense_unit];
        JsonUnitType sampleType = Mode.meta.unitTypes[sample_unit];

        JsonPosition pos1 = SimTarget.GetSize(offenseType.size);
        JsonPosition pos2 = SimTarget.GetSize(sampleType.size);

        Vector3 offenseV3 = orgOffensePos;
        Vector3 sampleV3 = orgDefensePos;

        offenseV3.x += -108 * (pos1.x-1);
        sampleV3.x += 108 * (pos2.x-1);

        offenseObject.transform.localPosition = offenseV3;
        defenseObject.transform.localPosition = sampleV3;
    }

    /// <summary>
    /// Expects the attacker to have a child "body" with a child "shadow"; only the attacker's
    /// shadow is edited here, and ResetShadow handles the defender through WDirection.
    /// </summary>
    public void ResetShadowPosition(Vector3 v3)
    {
        Transform bodyTransform = module.offenseObject.transform.FindChild("body");
        Transform shadowTransform = bodyTransform.FindChild("shadow");
        GameObject shadow = shadowTransform.gameObject;
        shadow.transform.localPosition = v3;
    }

    public void ResetShadowScale(Vector3 v3)
    {
        Transform bodyTransform = module.offenseObject.transform.FindChild("body");
        Transform shadowTransform = bodyTransform.FindChild("shadow");
        GameObject shadow = shadowTransform.gameObject;
        shadow.transform.localScale = v3;
    }

    /// <summary>
    /// Missing shadow values in the entry are first filled from the current shadow transform, so
    /// the saved data holds the scene values; then both are applied.
    /// </summary>
    public void ResetShadow()
    {
        if (jvalue_.shadow_position.IsNull)
        {
            Transform bodyTransform = module.offenseObject.transform.FindChild("body");
            Transform shadowTransform = bodyTransform.FindChild("shadow");

            jvalue_.shadow_position.x = shadowTransform.localPosition.x;
            jvalue_.shadow_position.y = shadowTransform.localPosition.y;
            jvalue_.shadow_position.z = shadowTransform.localPosition.z;
        }

        if (jvalue_.shadow_scale.IsNull)
        {
            Transform bodyTransform = module.offenseObject.transform.FindChild("body");
            Transform shadowTransform = bodyTransform.FindChild("shadow");
				
            jvalue_.shadow_scale.x = shadowTransform.localScale.x;
            jvalue_.shadow_scale.y = shadowTransform.localScale.y;
            jvalue_.shadow_scale.z = shadowTransform.localScale.z;
        }
        
        ResetShadowPosition(jvalue_.shadow_position.Vector);
        ResetShadowScale(jvalue_.shadow_scale.Vector);
        WDirection.ResetShadow(module.defenseObject,sample_unit);
    }

    /// <summary>
    /// The attacker animation comes from the entry's unit_type and the defender's from sample_unit,
    /// with the defender category taken from metadata when sample_unit is known; progress clears
    /// only after module.Simulate finishes.
    /// </summary>
    public IEnumerator Simulate()
    {
        if (progress) yield break;
        progress = true;
        JsonUnitType jut_target;
        if (Mode.meta.unitTypes.TryGetValue(sample_unit, out jut_target))
        {
            module.ResetUnitCategory(jut_target.category);
        }
        RefreshUnitPosition();
        module.ResetObjects(GameObject.Find("OffenseObject"), GameObject.Find("DefenseObject"),
        GameObject.Find("OffenseEffectObject"), true, false);
        module.ResetOffenseAnimation(anims_.Get(string.Empty, module.JValue.unit_type));
        module.ResetDefenseAnimation(anims_.Get(string.Empty,sample_unit));
        yield return Util.StartCoroutine(module.Simulate());
        progress = false;
    }

    /// <summary>
    /// The first CSV line is the version and the rest are rows. Any exception falls back to the
    /// JSON file, and only that branch maps sound names to SFX types by their upper-cased name.
    /// </summary>
    public void InitDirectionData()
    {
        try
        {
            using (StreamReader sr = new StreamReader("Assets/Resources/Json/System_Direction_CSV.txt"))
            {
                direction_ = new JDirection();
                direction_.version = sr.ReadLine();
                direction_.data = LoadCSV(sr.ReadToEnd());
            }
        }
        catch (Exception ex)
        {
            if (DebugHelper.enableLog) Debug.LogError("CSV File Error : Load Old Json File:" + ex);
            using (StreamReader sr = new StreamReader("Assets/Resources/Json/System_Direction.txt"))
            {
                Loader.Parse(Parser.ParseJSON(sr.ReadToEnd()), out direction_);
            }

            foreach (JDirectionData data in direction_.data)
            {
                if (data.attack_sound != null)
                {
                    data.attack_sound.type = SFXTable.ToSFX(data.attack_sound.name.ToUpper());
                }
                if (data.damage_sound != null)
                {
                    data.damage_sound.type = SFXTable.ToSFX(data.damage_sound.name.ToUpper());
                }
            }
        }
    }

    /// <summary>
    /// The first entry whose unit_type equals offense_unit becomes the module's data, with a
    /// direction_total of 0 replaced by offense_total. With no match, a default entry is built and
    /// appended by copying into an array one longer, so the next save includes it; that path skips
    /// ResetShadow.
    /// </summary>
    public void LoadDirectionData()
    {
        foreach (JDirectionData data in direction_.data)
        {
            if (offense_unit == data.unit_type)
            {
                module.ResetJValue(data);

                if (jvalue_.direction_total == 0)
                {
                    jvalue_.direction_total = jvalue_.offense_total;
                }
                ResetShadow();
                return;
            }
        }
        ResetData();
        JDirectionData[] newdata = new JDirectionData[direction_.data.Length + 1];
        direction_.data.CopyTo(newdata, 0);
        newdata[direction_.data.Length] = jvalue_;
        direction_.data = newdata;
    }

    public void SaveDirectionData()
    {
        DirectionSimulator.WriteCSV(direction_);
    }

    /// <summary>
    /// WriteCSV reads target_types[0..2] and extra_animations[0..1] by index, so both arrays must
    /// keep these sizes; the sounds stay null and are written as placeholder columns.
    /// </summary>
    private void ResetData()
    {
        JDirectionData newData = new JDirectionData();

        newData.unit_type = offense_unit;
        newData.offense_action = "attack";
        newData.offense_effect = "infantry";
        newData.defense_action = "shot";

        newData.direction_total = 2.0f;
        newData.offense_loop_count = 2;
        newData.offense_total = 2.0f;
        newData.defense_start = 0.3f;
        newData.defense_total = 1.5f;
        newData.offense_effect_start = 0.4f;
        newData.offense_effect_total = 0.2f;
        newData.offense_effect_scale = 1.0f;
        newData.offense_effect_loop = false;

        newData.target_types = new JDirectionTargetType[3];
        newData.target_types[0] = new JDirectionTargetType();
        newData.target_types[1] = new JDirectionTargetType();
        newData.target_types[2] = new JDirectionTargetType();
        newData.target_types[0].type = "infantry";
        newData.target_types[1].type = "artillery";
        newData.target_types[2].type = "armor";

        newData.extra_animations = new JDirectionExtraAnimation[2];
        newData.extra_animations[0] = new JDirectionExtraAnimation();
        newData.extra_animations[1] = new JDirectionExtraAnimation();

        module.ResetJValue(newData);
    }

    /// <summary>
    /// Each row is stored at index id minus 1, so ids must run from 1 to the row count: rows with
    /// ids 1, 2 and 3 fill indices 0, 1 and 2, while an id of 4 among three rows throws
    /// IndexOutOfRangeException.
    /// </summary>
    public static JDirectionData[] LoadCSV(string _text)
    {
        JsonCollection<string, JDirectionData> collection = new JsonCollection<string, JDirectionData>();
        collection.FromString(_text, JDirectionData.Parse, JDirectionData.GetID);

        JDirectionData[] datalist = new JDirectionData[collection.Count];
        foreach (JDirectionData data in collection.Values)
        {
            datalist[int.Parse(data.id) - 1] = data;
        }
        return datalist;
    }

    /// <summary>
    /// Switches the thread to the invariant culture so decimals are written with a dot rather than
    /// a comma that would split columns, and restores the previous culture in finally even if
    /// writing fails.
    /// </summary>
    public static void WriteCSV(JDirection _jdir)
    {
        System.Globalization.CultureInfo prevCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
        try
        {
        string hour_ = DateTime.Now.ToString("hh:mm:ss");
        string day_ = System.DateTime.Now.ToString("yyyy-MM-dd");
        string returnStr = "\r\n";
        string comma = ",";

        // This timestamp line is what InitDirectionData later reads back as the version.
        string output = day_ + " " + hour_ + returnStr;
        output += "id" + comma;
        output += "unit_type" + comma;
        output += "offense_action" + comma;
        output += "offense_effect" + comma;
        output += "defense_action" + comma;
        output += "direction_total" + comma;
        output += "offense_loop_count" + comma;
        output += "offense_total" + comma;
        output += "defense_start" + comma;
        output += "defense_total" + comma;
        output += "offense_effect_start" + comma;
        output += "offense_effect_total" + comma;
        output += "offense_effect_scale" + comma;
        output += "offense_effect_loop" + comma;
        output += "target infantry x" + comma;
        output += "target infantry y" + comma;
        output += "target artillery x" + comma;
        output += "target artillery y" + comma;
        output += "target armor x" + comma;
        output += "target armor y" + comma;
        output += "attack_sound name" + comma;
        output += "attack_sound type" + comma;
        output += "attack_sound delay" + comma;
        output += "attack_sound loop" + comma;
        output += "attack_sound time" + comma;
        output += "damage_sound name" + comma;
        output += "damage_sound type" + comma;
        output += "damage_sound delay" + comma;
        output += "damage_sound loop" + comma;
        output += "damage_sound time" + comma;

        output += "shadow_position x" + comma;
        output += "shadow_position y" + comma;
        output += "shadow_position z" + comma;

        output += "shadow_scale x" + comma;
        output += "shadow_scale y" + comma;
        output += "shadow_scale z" + comma;

        output += "xa_attack_aniName" + comma;
        output += "xa_attack_x" + comma;
        output += "xa_attack_y" + comma;

        output += "xa_wheel_aniName" + comma;
        output += "xa_wheel_x" + comma;
        output += "xa_wheel_y" + returnStr;

        int id = 1;
        foreach (JDirectionData data in _jdir.data)
        {
            // Rows without a unit type are dropped without using an id, and the rest are
            // renumbered from 1, which keeps the ids LoadCSV expects contiguous.
            if (string.IsNullOrEmpty(data.unit_type))
                continue;
            data.id = "" + (id++);
            output += data.id + comma;
            output += data.unit_type + comma;
            output += data.offense_action + comma;
            output += data.offense_effect + comma;
            output += data.defense_action + comma;
            output += data.direction_total + comma;
            output += data.offense_loop_count + comma;
            output += data.offense_total + comma;
            output += data.defense_start + comma;
            output += data.defense_total + comma;
            output += data.offense_effect_start + comma;
            output += data.offense_effect_total + comma;
            output += data.offense_effect_scale + comma;
            output += data.offense_effect_loop + comma;
            output += data.target_types[0].x + comma;
            output += data.target_types[0].y + comma;
            output += data.target_types[1].x + comma;
            output += data.target_types[1].y + comma;
            output += data.target_types[2].x + comma;
            output += data.target_types[2].y + comma;
            if (data.attack_sound == null)
            {
                // A missing sound still fills its five columns: empty name and type, then zero
                // delay, loop and time.
                output += ",,0,0,0,";
            }
            else
            {
                output += data.attack_sound.name + comma;
                output += data.attack_sound.type + comma;
                output += data.attack_sound.delay + comma;
                output += data.attack_sound.loop + comma;
                output += data.attack_sound.time + comma;
            }
            if (data.damage_sound == null)
            {
                output += ",,0,0,0,";
            }
            else
            {
                output += data.damage_sound.name + comma;
                output += data.damage_sound.type + comma;
                output += data.damage_sound.delay + comma;
                output += data.damage_sound.loop + comma;
                output += data.damage_sound.time + comma;
            }

            if (data.shadow_position == null)
            {
                output += "0,0,0,";
            }
            else
            {
                output += data.shadow_position.x + comma;
                output += data.shadow_position.y + comma;
                output += data.shadow_position.z + comma;
            }
            if (data.shadow_scale == null)
            {
                output += "0,0,0" + comma;
            }
            else
            {
                output += data.shadow_scale.x + comma;
                output += data.shadow_scale.y + comma;
                output += data.shadow_scale.z + comma;
            }

            output += data.extra_animations[0].aniName + comma;
            output += data.extra_animations[0].x + comma;
            output += data.extra_animations[0].y + comma;
            output += data.extra_animations[1].aniName + comma;
            output += data.extra_animations[1].x + comma;
            output += data.extra_animations[1].y + returnStr;
        }

        // Overwrites the file at a path relative to the process's working directory.
        using (StreamWriter w = new StreamWriter("Assets/Resources/Json/System_Direction_CSV.txt"))
        {
            w.Write(output);
        }
        }
        finally
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = prevCulture;
        }
    }
}
