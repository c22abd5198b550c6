/*
 * Holds the records for one attack-and-defend animation entry and fills them from a DictReader by
 * key name. JDirectionData's reader constructor reads its flat fields, then hands the same reader
 * to small Parse helpers along with a key prefix. Nested values therefore come from flat keys,
 * such as the prefix "attack_sound " followed by "delay". JDirection pairs a version string with
 * an array of these entries.
 */
using System;


public class JDirectionSoundType
{
	public string name;
	/// <summary>
	/// Not serialized; Parse rebuilds it by passing the text under the "type" key to
	/// SFXTable.ToSFX.
	/// </summary>
	[NonSerialized] public SFX type;
	public float delay;
	public int loop;
	public float time;

	public static JDirectionSoundType Parse( DictReader r, string prefix )
	{
		var drillSoundType = new JDirectionSoundType();
		
		// A missing name falls back to an empty string and a missing loop to 0, while delay and
		// time are read without an explicit default.
		r.Read(prefix + "name", out drillSoundType.name, string.Empty);

		string typeString; r.Read(prefix + "type", out typeString);
		drillSoundType.type = SFXTable.ToSFX(typeString);
		
		r.Read(prefix + "delay", out drillSoundType.delay);
		r.Read(prefix + "loop", out drillSoundType.loop, 0);
		r.Read(prefix + "time", out drillSoundType.time);
		
		return drillSoundType;
	}
}

public class JDirectionTargetType
{
		public string type;
		public float x;
		public float y;

	/// <summary>
	/// Reads only x and y; the type field is left unset here, and JDirectionData fills it in after
	/// each call.
	/// </summary>
	public static JDirectionTargetType Parse( DictReader r, string prefix )
	{
		var drillTargetType = new JDirectionTargetType();
		
		r.Read(prefix + "x", out drillTargetType.x);
		r.Read(prefix + "y", out drillTargetType.y);
		
		return drillTargetType;
	}
}

public class JDirectionExtraAnimation
{
	public string aniName = "none";
	public int x, y;
	
	public static JDirectionExtraAnimation Parse( DictReader r, string prefix )
	{
		var drillExtraAnimation = new JDirectionExtraAnimation();
		
		r.Read(prefix + "aniName", out drillExtraAnimation.aniName);
		r.Read(prefix + "x", out drillExtraAnimation.x);
		r.Read(prefix + "y", out drillExtraAnimation.y);
		
		return drillExtraAnimation;
	}
}

public class JDirectionVectorType
{
		public float x;
		public float y;
		public float z;

	public static JDirectionVectorType Parse( DictReader r, string prefix )
	{
		var drillVectorType = new JDirectionVectorType();
		
		r.Read(prefix + "x", out drillVectorType.x);
		r.Read(prefix + "y", out drillVectorType.y);
		r.Read(prefix + "z", out drillVectorType.z);
		
		return drillVectorType;
	}

		/// <summary>
		/// True only when all three components are exactly zero, so a vector such as (0, 0, 0.01)
		/// counts as set.
		/// </summary>
		public bool IsNull { 
				get {
						if (x == 0 && y == 0 && z == 0)
								return true;
						else
								return false;
				}
		}

		/// <summary>
		/// Builds a new Vector3 on each read, so changing the returned value does not change x, y
		/// or z.
		/// </summary>
		public UnityEngine.Vector3 Vector { get { return new UnityEngine.Vector3(x, y, z); } }
}

public class JDirectionData
{
	public string id;
	public string unit_type;
	public string offense_action; // 공격 애니메이션.
	public string offense_effect; // 공격 효과 ani.prefab 파일명.
	public string defense_action; // 방어 애니메이션.
	public float direction_total; // 훈련 드릴 전체 애니메이션 구동(라운드) 보정.
	public int offense_loop_count; // 공격 애니메이션 반복 횟수.
	public float offense_total; // 1회차 공격 애니메이션의 런닝타임.
	public float defense_start; // 방어 모션 시작 시간.
	public float defense_total; // 방어자세 유지 시간.
	public float offense_effect_start; // 공격 효과 애니메이션의 시작 시간.
	public float offense_effect_total; // 공격 효과 애니메이션의 런닝타임.
	public float offense_effect_scale;
	public bool offense_effect_loop;
		public JDirectionTargetType[] target_types; // 각 적타입별 피격지점, 피격지점에 결과타입 UI가 위치한다.
		public JDirectionSoundType attack_sound; // 공격음.
		public JDirectionSoundType damage_sound; // 피격음.
		public JDirectionVectorType shadow_position; // 그늘.
		public JDirectionVectorType shadow_scale; // 그늘.
		public JDirectionExtraAnimation[] extra_animations; // 기타 유닛별 ANI.

	public JDirectionData() { }

	public JDirectionData (DictReader r)
	{
		r.Read("id", out id);
		r.Read("unit_type", out unit_type);
		r.Read("offense_action", out offense_action);
		r.Read("offense_effect", out offense_effect);
		r.Read("defense_action", out defense_action);
		r.Read("direction_total", out direction_total);
		r.Read("offense_loop_count", out offense_loop_count);
		r.Read("offense_total", out offense_total);
		r.Read("defense_start", out defense_start);
		r.Read("defense_total", out defense_total);
		r.Read("offense_effect_start", out offense_effect_start);
		r.Read("offense_effect_total", out offense_effect_total);
		r.Read("offense_effect_scale", out offense_effect_scale);
		r.Read("offense_effect_loop", out offense_effect_loop);

		// Indexes 0, 1 and 2 hold infantry, artillery and armor. Each key is the prefix followed
		// by the field name, for example "target artillery x".
		target_types = new JDirectionTargetType[3];
		target_types[0] = new JDirectionTargetType();
		target_types[1] = new JDirectionTargetType();
		target_types[2] = new JDirectionTargetType();

		target_types[0] = JDirectionTargetType.Parse(r, "target infantry ");
		target_types[1] = JDirectionTargetType.Parse(r, "target artillery ");
		target_types[2] = JDirectionTargetType.Parse(r, "target armor ");
		
		// Parse never reads a type, so the label comes from the fixed order of the array.
		target_types[0].type = "infantry";
		target_types[1].type = "artillery";
		target_types[2].type = "armor";

		attack_sound = JDirectionSoundType.Parse(r, "attack_sound ");
		damage_sound = JDirectionSoundType.Parse(r, "damage_sound ");

		shadow_position = JDirectionVectorType.Parse(r, "shadow_position ");
		shadow_scale = JDirectionVectorType.Parse(r, "shadow_scale ");
		// Slot 0 reads keys with the prefix xa_attack_ and slot 1 with xa_wheel_; unlike the other
		// prefixes, these end in an underscore rather than a space.
		extra_animations = new JDirectionExtraAnimation[2];
		extra_animations[0] = new JDirectionExtraAnimation();
		extra_animations[1] = new JDirectionExtraAnimation();
		extra_animations[0] = JDirectionExtraAnimation.Parse(r, "xa_attack_");
		extra_animations[1] = JDirectionExtraAnimation.Parse(r, "xa_wheel_");
	}
	
	/// <summary>
	/// GetID and Parse expose the id field and the reader constructor as static methods, so they
	/// can be passed as method groups.
	/// </summary>
	public static string GetID(JDirectionData m) {
		return m.id;
	}
	public static JDirectionData Parse(DictReader r) {
		return new JDirectionData(r);
	}
}

public class JDirection
{
	public string version;
	public JDirectionData[] data;
}
