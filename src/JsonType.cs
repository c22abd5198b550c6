using UnityEngine;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ProtoBuf;

// 상품 종류(ID) 및 팝업에 표시될 내용
public class JsonProductType
{
	public string id;
	public string name_default;
	public string description_default;
	
	public string category;
	public string sprite;

	public string __option;
	public string __salesStartDate;
	public string __salesEndDate;

	public bool __disabled;

	// 상품 가격 (착한척하고 쓴 pin 은 int nullable 로 처리 http://stackoverflow.com/a/302715)
	public int? coin;
	public int? cash;
	
	// 해당 상품을 구매하고자 할 때 이를 Store 실제 상품 타입과 연관 짓는다
	public string google_play;
	public string app_store;
	
	// 구매 & 표시제한 조건
	public int? req_level;
	public int? req_fame_level;
	
	// 구매시 각 아이템을 어떻게 줄 것인지
	public JsonGenericItem[] items;
	
	// The minimum version that this product type supports
	public string version;
	
	public JsonProductType()
	{
	}

	public JsonProductType(DictReader r)
	{
		r.Read("id", out id);

		r.Read("name", out name_default);
		r.Read("description", out description_default);

		r.Read("category", out category);
		r.Read("sprite", out sprite);

		r.Read("options", out __option, string.Empty);

		r.Read("sales start", out __salesStartDate, string.Empty);
		r.Read("sales end", out __salesEndDate, string.Empty);

		r.Read("disabled", out __disabled);

		r.Read("coin", out coin);
		r.Read("cash", out cash);
		
		r.Read("google play", out google_play);
		r.Read("app store", out app_store);
		
		r.Read("level", out req_level);
		r.Read("fame level", out req_fame_level);
		
		r.Read("items", out items);
		
		r.Read("version", out version, string.Empty);
	}
	
	public string name
	{
		get {
			return LangConf.GetText("ProductType["+id+"].name", name_default);
		}
	}

	public string description
	{
		get {
			return LangConf.GetText("ProductType["+id+"].description", description_default);
		}
	}
	
	public static string GetID(JsonProductType m)
	{
		return m.id;
	}
	
	public static JsonProductType Parse(DictReader r)
	{
		return new JsonProductType(r);
	}
	
	/// <summary>
	/// Sales info for this id, when present, replaces the value read from the table. The setter
	/// only writes the table value, so a getter can still return the sales info value after a set.
	/// </summary>
	public string option
	{
		get {
			var salesInfo = ShopHelper.GetProductTypeSalesInfo(id);		
			return salesInfo != null ? salesInfo.options : __option;
		}
		set {
			__option = value;
		}
	}	
	
	public string salesStartDate
	{
		get {
			var salesInfo = ShopHelper.GetProductTypeSalesInfo(id);
			return salesInfo != null ? salesInfo.start_time : __salesStartDate;
		}
		set {
			__salesStartDate = value;
		}
	}

	public string salesEndDate
	{
		get {
			var salesInfo = ShopHelper.GetProductTypeSalesInfo(id);			
			return salesInfo != null ? salesInfo.end_time : __salesEndDate;
		}
		set {
			__salesEndDate = value;
		}
	}	

	public bool disabled
	{
		get {
			var salesInfo = ShopHelper.GetProductTypeSalesInfo(id);
			return salesInfo != null ? salesInfo.disabled : __disabled;
		}

		set{
			__disabled = value;
		}
	}

	// 하나라도 인벤토리에 저장되는 아이템이 있으면 true (보관된 아이템을 이용한 직접구매도 체크해야하기 때문)
	public bool hasInventoryItem {
		get {
			if (items != null) {
				foreach (JsonGenericItem item in items) {
					JsonGameItemType gameItemType;
					if (item.kind == "GameItemType" && Mode.meta.gameItemTypes.TryGetValue(item.id, out gameItemType)) {
						if (gameItemType.category != "cash" && gameItemType.category != "coin")
							return true;
					}
				}
			}
			return false;
		}
	}

	/// <summary>
	/// Counts as date-only when the option contains "once" or "date_only". A "once" product is
	/// therefore also refused outside its sale period.
	/// </summary>
	public bool isDateOnly {
		get {
			return option.IndexOf("once") >= 0 || !(option.IndexOf("date_only") < 0);
		}
	}

	/// <summary>
	/// Checks run in order: disabled, then the sale period, then one-time purchase, then client
	/// version.
	/// </summary>
	public bool canPurchase {
		get {
			if (disabled)
				return false;

			// Outside the sale period, only a product whose option is non-empty and not date-only
			// stays purchasable. A product with no option is refused.
			if (!onSaleDate) {
				if (string.IsNullOrEmpty(option) || isDateOnly)
					return false;			
			}

			// A "once" product is refused after the player has bought it before.
			if (option.IndexOf("once") >= 0 && Helper.View.HasPurchased(id))
				return false;
			
			if (!Metadata.isAvailableVersion(version))
				return false;
			
			return true;
		}
	}

	/// <summary>
	/// True when the current local time falls within the sale period. A missing start or end leaves
	/// that side open, so with neither set this is always true.
	/// </summary>
	public bool onSaleDate {
		get {
			bool result = true;

			// if start time exists, check if now on sales start time
			if (!string.IsNullOrEmpty(salesStartDate)) {
				var dateNow = System.DateTime.Now;
				// DateTime.Parse reads the text with the current culture and throws on text it
				// cannot parse. There is no fallback here.
				var dateStart = System.DateTime.Parse(salesStartDate);

				// The comparison is strict, so the exact start instant is not yet on sale.
				result = result && dateNow > dateStart;
			}

			// if end time exists, check if now on sales end time
			if (!string.IsNullOrEmpty(salesEndDate)) {
				var dateNow = System.DateTime.Now;
				var dateEnd = System.DateTime.Parse(salesEndDate);				
				// An end value with no ':' has no time part and parses to midnight at the start of
				// that day. Adding one day keeps the whole end day on sale, up to the next
				// midnight.
				if (salesEndDate.IndexOf(":") < 0)
					dateEnd = dateEnd.AddDays(1.0f);

				result = result && dateNow < dateEnd;
			}
			
			return result;
		}
	}

	/// <summary>
	/// Same rules as onSaleDate, but for dates passed in rather than this product's own. Keep the
	/// two in step if either changes.
	/// </summary>
	public static bool IsOnSaleDate(string _salesStartDate, string _salesEndDate) {
		bool result = true;

		// if start time exists, check if now on sales start time
		if (!string.IsNullOrEmpty(_salesStartDate)) {
			var dateNow = System.DateTime.Now;
			var dateStart = System.DateTime.Parse(_salesStartDate);

			result = result && dateNow > dateStart;
		}

		// if end time exists, check if now on sales end time
		if (!string.IsNullOrEmpty(_salesEndDate)) {
			var dateNow = System.DateTime.Now;
			var dateEnd = System.DateTime.Parse(_salesEndDate);				
			if (_salesEndDate.IndexOf(":") < 0)
				dateEnd = dateEnd.AddDays(1.0f);

			result = result && dateNow < dateEnd;
		}
		
		return result;
	}

	// calculate sales value if available
	public int saleCash {
		get {
			int retVal = 0;
			if (cash != null) {
				retVal = cash.Value;
			}

			// Parse discount information
			// Example: "sale (9%)"
			if (option.StartsWith("sale") && onSaleDate) {
				// The text between the first '(' and the first ')' is either a percentage of the
				// price or an absolute price.
				int start = option.IndexOf("(");
				if (start >= 0) {
					int end = option.IndexOf(")");
					string strOption = option.Substring(start+1, end-start-1);
					if (strOption.EndsWith("%")) {
						// The percentage is the share that is charged, not the amount taken off.
						// With cash 1000, "sale (9%)" gives (int)(1000 * 9 / 100) = 90. The cast
						// truncates toward zero.
						float percentage = (int.Parse(strOption.Substring(0, strOption.Length-1)));
						retVal = (int) (retVal * percentage / 100.0f);
					}
					else {
						// Without '%', the number replaces the price outright. "sale (500)"
						// charges 500 whatever cash is.
						retVal = int.Parse(strOption);
					}
				}
			}

			return retVal;
		}
	}
	
	/// <summary>
	/// Sums arg × count over items whose game item category is "cash". With arg "100" and count 3
	/// that item adds 300. int.Parse throws if arg is not an integer.
	/// </summary>
	public int totalCash {
		get {
			int total = 0;
			if (items != null) {
				foreach (JsonGenericItem item in items) {
					JsonGameItemType gameItemType;
					if (Mode.meta.gameItemTypes.TryGetValue(item.id, out gameItemType)) {
						if (gameItemType.category == "cash") {
							total += (int.Parse(gameItemType.arg) * item.count);
						}
					}
				}
			}
			return total;
		}
	}

	/// <summary>
	/// More than one item makes a package. A single item, or no items, does not.
	/// </summary>
	public bool isPackage {
		get {
			return items != null && items.Length > 1;
		}
	}

	/// <summary>
	/// Only GameItemType entries are listed, joined by ", ". Other kinds are skipped.
	/// </summary>
	public string GetPackageItemNames() {
		string totalItems = string.Empty;
		foreach (JsonGenericItem item in items) {
			if (item.kind == "GameItemType") {
				if (!string.IsNullOrEmpty(totalItems)) {
					totalItems += ", ";
				}

				totalItems += UI.ProductList.GetResourceItemName(item);
			}
		}

		return totalItems;
	}
}

public class JsonAmmoType
{

	public string id;
	public string name_default;
	public string desc_default;
	public string sprite;

	public string building_addon;
	
	public JsonBuildCost build_cost;
	public JsonBuildCost charge_cost;
	
	public JsonAmmoType()
	{
	}

	public JsonAmmoType(DictReader r)
	{
		r.Read("id", out id);
		r.Read("name", out name_default);
		r.Read("desc", out desc_default);
		r.Read("sprite", out sprite);
		r.Read("building_addon", out building_addon, string.Empty);
		build_cost = JsonBuildCost.Parse(r, "build ");
		charge_cost = JsonBuildCost.Parse(r, "charge ");
	}
	
	public static string GetID(JsonAmmoType m)
	{
		return m.id;
	}
	
	public static JsonAmmoType Parse(DictReader r)
	{
		return new JsonAmmoType(r);
	}
	
	public string name
	{
		get {
			return LangConf.GetText("AmmoType["+id+"].name", name_default);
		}
	}
	
	public string desc
	{
		get {
			return LangConf.GetText("AmmoType["+id+"].desc", desc_default);
		}
	}
}

public class JsonOperationType
{

	public string id;						// 키
	public string name_default;				// 작전명
	public string nationality;
	public string objective;				// 목적	
	public string previous;					// 이전에 깨야할 작전
	public string scene;
	
	public int min_level;					// 플레이어의 최소 레벨
	public bool disabled;					// 사용안함
	
	public JsonOperationType()
	{
	}

	public JsonOperationType(DictReader r)
	{
		r.Read("id", out id);
		r.Read("name", out name_default);
		r.Read("nationality", out nationality);
		r.Read("objective", out objective);
		r.Read("previous", out previous);
		r.Read("scene", out scene);
		r.Read("min_level", out min_level);
		r.Read("disabled", out disabled);
	}
	
	public string name
	{
		get {
			return LangConf.GetText("OperationType["+id+"].name", name_default);
		}
	}
	
	public static string GetID(JsonOperationType m)
	{
		return m.id;
	}
	
	public static JsonOperationType Parse(DictReader r)
	{
		return new JsonOperationType(r);
	}
}

public class JsonCombatGroupType
{

	public string id;						// 전투 종류 키

	public int order;

	public string name_default;				// 전투 종류 명	

	public int x, y;
	
	public string previous;					// 이전에 깨야할 전투
	
	public bool hidden;						// 조건을 만족시키기 전까지는 숨김

	public string unlock;

	public string operation_type;			// 이 전투가 속하는 작전 종류

	public bool clear_operation;			// 모든 전투가 클리어되면 이 작전이 클리어된다.

	public List<Vector2[]> pathPositions = new List<Vector2[]>();	// the path that user can move to

	private static Regex _PATTERN = new Regex(@"(?<x>\d+)\s+(?<y>\d+)");

	public string category;
	public int totalwarsupply;
	public int totalwarfuel;

	public string leaderboard;

	public int recommended_level;
	
	public string version;

	public int energy;
	public string desc;

	public JsonCombatGroupType()
	{
	}

	public JsonCombatGroupType(DictReader r)
	{
		r.Read("id", out id);
		r.Read("order", out order);
		r.Read("name", out name_default);
		r.Read("previous", out previous);
		r.Read("operation_type", out operation_type);
		r.Read("clear_operation", out clear_operation);
		r.Read("hidden", out hidden);
		r.Read("unlock", out unlock);
		r.Read("category", out category);
		r.Read("totalwar supply", out totalwarsupply, 0);
		r.Read("totalwar fuel", out totalwarfuel, 0);
		r.Read("leaderboard", out leaderboard);		
		r.Read("recommended_level", out recommended_level, 0);
		r.Read("energy", out energy, 0);

		string strPosition;
		r.Read("position", out strPosition);

		// Position is "x y" in digits. When it does not match, x and y keep their default of 0.
		Match match = _PATTERN.Match(strPosition);
		if (match.Success) {
			x = int.Parse(match.Groups["x"].Value);
			y = int.Parse(match.Groups["y"].Value);
		}

		r.Read("move_path", out strPosition);
		
		// Paths are separated by ';' and the points in a path by newlines. Each ';' segment adds
		// exactly one array, even an empty one, so the array indices follow the segment order in
		// the table.
		pathPositions.Clear();
		string[] strPath = strPosition.Split(';');		
		foreach (string entryOfPath in strPath) {
			List<Vector2> positionList = new List<Vector2>();

			string[] positions = entryOfPath.Split('\n');
			foreach (string pos in positions) {
				// Lines that do not hold two integers are skipped without error.
				match = _PATTERN.Match(pos.Trim());
				if (match.Success) {
					positionList.Add(new Vector2(float.Parse(match.Groups["x"].Value), float.Parse(match.Groups["y"].Value)));				
				}
			}

			pathPositions.Add(positionList.ToArray());
		}
		
		// A missing version defaults to "1.0.0", not to empty.
		r.Read("version", out version, "1.0.0");
		r.Read("desc", out desc, string.Empty);
	}

	public string name
	{
		get {
			return LangConf.GetText("CombatGroupType["+id+"].name", name_default);
		}
	}
	
	public static string GetID(JsonCombatGroupType m)
	{
		return m.id;
	}
	
	public static JsonCombatGroupType Parse(DictReader r)
	{
		return new JsonCombatGroupType(r);
	}

	public bool IsVersionSupported ()
	{
		return Metadata.isAvailableVersion (version);
	}
}

// 전투 전적/관전 클라이언트용 v3.2.230 서버의 JsonCombatUnit 를 그대로 이식 
// *철저하게* Json 직렬화에 필요한 인터페이스만 남겨둘 것 (서버 네임스페이스 의존성을 허용하면 안된다.
// * 서버의 JsonCombatUnit 와 인터페이스뿐만 아니라 Custom 직렬화 Parse 도 소스가 100% 일치해야한다. 소스만으로 유닛테스트를 돌릴 방법이 없으므로
//   꼼꼼하게 비교 확인바람 *
// * 클라이언트에서 사용하는 가공 변수는 이 class에선 논외
[ProtoContract]
public class JsonCombatUnitType
{
	/// <summary>
	/// ProtoMember numbers identify fields on the protobuf wire. Renumbering or reusing one breaks
	/// reading data already serialized.
	/// </summary>
	[ProtoMember(1)]
	public string unit_type;		// 유닛 타입
	
	[ProtoMember(2)]
	public int level;				// 렙
	

	[ProtoMember(3)]
	public int x;					// 위치

	[ProtoMember(4)]
	public int y;

	[ProtoMember(5)]
	public string ai_type;			// Integrated NPC Unit의 AI Type

	[ProtoMember(6)]
	public string nickname;			// Integrated NPC Unit의 nickname

	[ProtoMember(7)]
	public int incoming_turn;		// Integrated NPC 의 배치 타이밍
	
	[ProtoMember(8)]
	public string events;			// Integrated NPC 에 대한 이벤트 지정

	[ProtoMember(9)]
	public string[] extraAbility;
	
	[ProtoMember(10)]
	public string[] extraVisual;
	

	public JsonCombatUnitType()
	{
	}

	/// <summary>
	/// Format: "type level x y [ai 'nickname' [turn [events]]]". Each optional part needs the one
	/// before it. The turn may have leading '-' characters.
	/// </summary>
	private static Regex _PATTERN = new Regex(@"(?<unit_type>[^\s]+)\s+(?<level>\d+)\s(?<x>\d+)\s(?<y>\d+)(\s(?<ai_type>[^\s]+)(\s['](?<nickname>[^']*)['](\s(?<incoming_turn>-*\d+)(\s(?<events>.+)?)?)?)?)?");
	
	public string Nickname
	{
		get {
			if( !string.IsNullOrEmpty(nickname) )
				return nickname;
			return Mode.meta.unitTypes[unit_type].name;
		}
	}
	
	public static string local_nickname(string _nickname) {
		if ( !string.IsNullOrEmpty(_nickname) ) return LangConf.GetText("NPC[" + _nickname + "]", _nickname);
		return _nickname;
	}

	public static JsonCombatUnitType Parse(string value)
	{
		Match match = _PATTERN.Match(value);
		
		if (!match.Success) {
			if (DebugHelper.enableLog) Debug.LogError("invalid combat unit type format: " + value);
			return null;
		}
		
		JsonCombatUnitType result = new JsonCombatUnitType();
		result.unit_type = match.Groups["unit_type"].Value;
		result.level = int.Parse(match.Groups["level"].Value);
		result.x = int.Parse(match.Groups["x"].Value);
		result.y = int.Parse(match.Groups["y"].Value);
		// A group that did not match gives an empty string, not null. ToString relies on that when
		// it reads Length.
		result.ai_type = match.Groups["ai_type"].Value;
		result.nickname = match.Groups["nickname"].Value;
		// Without a turn, incoming_turn stays 0.
		if (match.Groups["incoming_turn"].Success)
			result.incoming_turn = int.Parse(match.Groups["incoming_turn"].Value);
		result.events = match.Groups["events"].Value;

		ParseExtraEvent(result);
		return result;
	}
	
	/// <summary>
	/// Entries that fail to parse are logged and dropped, so the result can be shorter than the
	/// input list.
	/// </summary>
	public static JsonCombatUnitType[] ParseList(string value)
	{
		var result = new List<JsonCombatUnitType>();
		var data = DictReader.Split(value);		
		foreach (string v in data) {
			JsonCombatUnitType unit = Parse(v);
			if (unit != null)
				result.Add(unit);
		}
		return result.ToArray();
	}

	static string[] abilities = {
		"hp",
		"attack",
		"armor",
		"accuracy",
		"evade",
		"counter",
		"speed",
		"critical"
	};


	static string[] visuals = {
		"color",
		"size"
	};
	
    /// <summary>
    /// Events are split on ','. Each event goes to the first ability prefix it starts with,
    /// otherwise to the first visual prefix. Events matching neither are dropped. An array stays
    /// null when nothing matched it.
    /// </summary>
    static void ParseExtraEvent(JsonCombatUnitType unit)
    {
		if (!string.IsNullOrEmpty(unit.events)) {
			List<string> extraAbility = null;			
			List<string> extraVisual = null;

			string[] eventGroup = unit.events.Split(',');
			foreach (string _event in eventGroup) {
				bool matched = false;
				foreach (string ability in abilities) {
					if (_event.StartsWith(ability)) {
						if (extraAbility == null)
							extraAbility = new List<string>();
						extraAbility.Add(_event);
						matched = true;
						break;
					}
				}

				if (!matched) {
					foreach (string visual in visuals) {
						if (_event.StartsWith(visual)) {
							if (extraVisual == null)
								extraVisual = new List<string>();
							extraVisual.Add(_event);
							matched = true;
							break;
						}
					}
				}
			}

			if (extraAbility != null)
				unit.extraAbility = extraAbility.ToArray();
			if (extraVisual != null)
				unit.extraVisual = extraVisual.ToArray();
		}
    }
	
	/// <summary>
	/// ai_type is always "low" here. Fields not copied, such as incoming_turn and events, keep
	/// their defaults.
	/// </summary>
	public static JsonCombatUnitType Create(JsonCombatUnit jcu)
	{
		JsonCombatUnitType unit = new JsonCombatUnitType();

		unit.unit_type = jcu.unit_type;
		unit.level = jcu.level;
		unit.x = jcu.x;
		unit.y = jcu.y;
		unit.ai_type = "low";
		unit.nickname = jcu.nickname;

		return unit;
	}
	
	/// <summary>
	/// Writes back the same layout the pattern reads. A later part is only written when the parts
	/// before it are present.
	/// </summary>
	public override string ToString()
	{
		StringWriter sw = new StringWriter();
		sw.Write("{0} {1} {2} {3}", unit_type, level, x, y);
		if (ai_type.Length > 0) {
			sw.Write(" " + ai_type);
			if (nickname.Length > 0) {
				sw.Write(" '"+ nickname + "'");
				// The turn is written even when it is 0 if events follow, because events can only
				// be read after a turn.
				if (incoming_turn != 0 || !string.IsNullOrEmpty(events)) {
					sw.Write(" " + incoming_turn);
					if (events.Length > 0)
						sw.Write(" " + events);
				}
				
			}
		} 
		return sw.ToString();
	}
}


// 전투 전적/관전 클라이언트용 v3.2.230 서버의 JsonObstacleInstance 를 그대로 이식 
// *철저하게* Json 직렬화에 필요한 인터페이스만 남겨둘 것 (서버 네임스페이스 의존성을 허용하면 안된다.
// * 서버의 JsonObstacleInstance 와 인터페이스뿐만 아니라 Custom 직렬화 Parse 도 소스가 100% 일치해야한다. 소스만으로 유닛테스트를 돌릴 방법이 없으므로
//   꼼꼼하게 비교 확인바람 *
// * 클라이언트에서 사용하는 가공 변수는 이 class에선 제거
[ProtoContract]
public class JsonCombatObstacleInstance 
{

	[ProtoMember(1)]
	public string obstacle_type;	// 장애물 타입
	
	[ProtoMember(2)]
	public int x;					// 위치
	[ProtoMember(3)]
	public int y;

	[ProtoMember(4)]
	public int hp;					// 현재 HP
	
	[ProtoMember(5)]
	public string resource;			// 장애물 ResourceType
	
	[ProtoMember(6)]
	public int amount;				// 장애물  ResourceAmount

	/// <summary>
	/// id has no ProtoMember, so it is not serialized.
	/// </summary>
	public int id;					// id

	/// <summary>
	/// hp is optional in the text and stays 0 when absent.
	/// </summary>
	private static Regex _PATTERN = new Regex(@"(?<obstacle_type>[^\s]+)\s(?<x>\d+)\s(?<y>\d+)(\s+(?<hp>\d+))?");
	
	public JsonCombatObstacleInstance()
	{
	}
	
	public static JsonCombatObstacleInstance Parse(string value)
	{
		Match match = _PATTERN.Match(value);
		
		if (!match.Success) {
			if (DebugHelper.enableLog) Debug.LogError("invalid combat obstacle instance format: " + value);
			return null;
		}
		
		JsonCombatObstacleInstance result = new JsonCombatObstacleInstance();
		result.obstacle_type = match.Groups["obstacle_type"].Value;
		result.x = int.Parse(match.Groups["x"].Value);
		result.y = int.Parse(match.Groups["y"].Value);
		if (match.Groups["hp"].Success)
			result.hp = int.Parse(match.Groups["hp"].Value);
		return result;
	}
	
	public static JsonCombatObstacleInstance[] ParseList(string value)
	{
		var result = new List<JsonCombatObstacleInstance>();
		var data = DictReader.Split(value);
		foreach (string v in data) {
			JsonCombatObstacleInstance instance = Parse(v);
			if (instance != null)
				result.Add(instance);
		}
		return result.ToArray();
	}
	
	/// <summary>
	/// hp is always written, so a parsed "type x y" comes back as "type x y 0".
	/// </summary>
	public override string ToString()
	{
		StringWriter sw = new StringWriter();
		sw.Write("{0} {1} {2} {3}", obstacle_type, x, y, hp);
		return sw.ToString();
	}

	/// <summary>
	/// Each category check returns false when the obstacle type is missing from the metadata.
	/// </summary>
	public bool isObstacle
	{
		get {
			JsonCombatObstacleType jcot;
			if (Mode.meta.combatObstacleTypes.TryGetValue(obstacle_type, out jcot))
				return (jcot.category == "obstacle");
			return false;
		}
	}

	public bool isMine
	{
		get {
			JsonCombatObstacleType jcot;
			if (Mode.meta.combatObstacleTypes.TryGetValue(obstacle_type, out jcot))
				return (jcot.category == "mine");
			return false;
		}
	}

	public bool isBlock
	{
		get {
			JsonCombatObstacleType jcot;
			if (Mode.meta.combatObstacleTypes.TryGetValue(obstacle_type, out jcot))
				return (jcot.category == "block");
			return false;
		}
	}

	public bool isBunker
	{
		get {
			JsonCombatObstacleType jcot;
			if (Mode.meta.combatObstacleTypes.TryGetValue(obstacle_type, out jcot))
				return (jcot.category == "bunker");
			return false;
		}
	}
}

//v3 json 호환을 고려하여 서버와 소스를 최대한 맞춘다.
// *하지만* ProtoMember 어노테이션을 그대로 옮겨갈 수 있지만 서버식으로 모든 Default 변수를 prefix 붙여서 초기화 하면
// 쌓이는 Default 테이블에 대략 10MB 가까이 로그 데이터 낭비가 발생하기 때문에 전부 __ 를 prefix로 붙여서
// 데이터 내에지 클라이언트에서 사용할 수 없는 readonly 상태로 만든다.
// 만일 Protobuf 데이터에 __ prefix 변수를 사용하는 상황이 발생하면 추가적을 Interface 작업 병행이 요구됨.

// 전투 전적/관전 클라이언트용 v3.2.230 서버의 JsonCombatType 를 그대로 이식 
// *철저하게* Json 직렬화에 필요한 인터페이스만 남겨둘 것 (서버 네임스페이스 의존성을 허용하면 안된다.
// * 서버의 JsonCombatType 와 인터페이스뿐만 아니라 Custom 직렬화 Parse 도 소스가 100% 일치해야한다. 소스만으로 유닛테스트를 돌릴 방법이 없으므로
//   꼼꼼하게 비교 확인바람 *
// * 클라이언트에서 사용하는 가공 변수는 이 class에선 제거
[ProtoContract]
public class JsonCombatType
{
	[ProtoMember(1)]
	public string id;				// 전투 종류 키

	[ProtoMember(2)]
	public int order;
	
	[ProtoMember(3)]
	public string name_default;		// 전투 종류 명, 기본값을 레퍼런스하기 위해 public

	public string mCustomName;

	[ProtoMember(4)]
	public string category;

	[ProtoMember(5)]
	public string mode;				// 승리조건 모드

	[ProtoMember(6)]
	public string mode_arg;			// 승리조건 모드 파라미터
	
	[ProtoMember(7)]
	public string objective_default;// 전투의 목표, 기본값을 레퍼런스하기 위해 public
	
	public string custom_objective;

	[ProtoMember(8)]
	public string previous;			// 선행 전투 ID

	[ProtoMember(9)]
	public string difficulty;

	[ProtoMember(10)]
	public string difficulty_elite;
	
	[ProtoMember(11)]
	public string combat_group_type;
	
	[ProtoMember(12)]
	public bool clear_group;		// 클리어시 그룹도 쓸어낸다

	[ProtoMember(13)]
	public int max_unit;			// 한 팀당 최대 가능 유닛 개수
	
	[ProtoMember(14)]
	public int min_level;			// 최소 레벨

	[ProtoMember(15)]
	public string terrain;			// 전투 지형

	[ProtoMember(16)]
	public JsonRewardType reward;	// 전투 보상

	[ProtoMember(17)]
	public JsonCombatUnitType[] enemy_units;	// 전투에 배치할 적군 부대 정보
	
	[ProtoMember(18)]
	public JsonCombatUnitType[] npc_units;		// 전투에 배치할 우호유닛 부대 정보
	
	[ProtoMember(19)]
	public JsonCombatObstacleInstance[] obstacles;	// 전투에 배치할 장애물 정보
	
	[ProtoMember(20)]
	public int max_turn;				// 전투의 최대 진행 턴수

	[ProtoMember(21)]
	public string opening_ment_default;	// 전투 시작 멘트
	
	[ProtoMember(22)]
	public string closing_ment_default;	// 전투 종료 멘트

	[ProtoMember(23)]
	public JsonBuildCost combat_cost;	// 전투 참가비
	
	[ProtoMember(24)]
	public string[] unusable_units;		// 사용할수없는 유닛타입
	
	[ProtoMember(25)]
	public int deployable;			// 배치전 수정 가능

    public JsonCombatType()
	{
	}
	
	public JsonCombatType(DictReader r)
	{
		r.Read("id", out id);
		r.Read("order", out order, 0);

		r.Read("name", out name_default);
		r.Read("category", out category);
		r.Read("mode", out mode);
		r.Read("max turn", out max_turn, 0);
		r.Read("objective", out objective_default);
		
		r.Read("previous", out previous);
		r.Read("difficulty", out difficulty);
		r.Read("difficulty_elite", out difficulty_elite);		
		r.Read("combat_group_type", out combat_group_type);
		r.Read("clear_group", out clear_group);
		r.Read("max_unit", out max_unit);		
		r.Read("min_level", out min_level);
		r.Read("terrain", out terrain);

		r.Read("opening_ment", out opening_ment_default);
		r.Read("closing_ment", out closing_ment_default);

		// A missing "deployable" defaults to 1, so a combat is deployable unless the table says
		// otherwise.
		r.Read("deployable", out deployable, 1);

		reward = JsonRewardType.Parse(r, "reward ");

		// This overwrites the mode read above. The first token is the mode and the rest is its
		// argument. An empty or unmatched mode becomes "kill-them-all" with no argument.
		Match m = _MODE_PATTERN.Match(r["mode"]);
		if (m.Success) {
			mode = m.Groups["mode"].Value;
			mode_arg = m.Groups["mode_arg"].Value;
		} else {
			mode = "kill-them-all";
		}
		
		// ParseList always returns an array, possibly empty, so combats read from the table never
		// have null unit or obstacle lists.
		enemy_units = JsonCombatUnitType.ParseList(r["enemy_units"]);
		npc_units = JsonCombatUnitType.ParseList(r["npc_units"]);
		obstacles = JsonCombatObstacleInstance.ParseList(r["obstacles"]);
		combat_cost = JsonBuildCost.Parse(r, "combat ");
		r.Read("unusable units", out unusable_units);
	}
	
	private static Regex _MODE_PATTERN = new Regex(@"(?<mode>[^\s]+)(\s+(?<mode_arg>.+))?");
	
    public static string LadderPrefix = "^";			// 승급전
    public static string ReplayPrefix = "%"; 			// 리플레이 (instant battle)
    public static string CorpsPrefix = "+"; 			// corps combat
    public static string SecretWeaponPrefix = "-";		// secret weapon

	// return customized or local text
	public string name
	{
		get {
			if( !string.IsNullOrEmpty(mCustomName) )
				return this.mCustomName;
			
			// The text key prefix is "Ger" for ids containing "ger-" and "Us" otherwise.
			string prefix = ( this.id.Contains("ger-") ) ? "Ger" : "Us";		
			return LangConf.GetText( prefix + "CombatType["+id+"].name", name_default );
		}

		set {
			mCustomName = value;
		}
	}
	
	public string objective
	{
		get {
			
			if (!string.IsNullOrEmpty(custom_objective)) {
				return custom_objective;
			} else {
				if (!string.IsNullOrEmpty(objective_default)) {
					string prefix = ( this.id.Contains("ger-") ) ? "Ger" : "Us";
					
					string result = LangConf.GetText(prefix + "CombatType["+id+"].objective", objective_default);
					
					return result;
				} else {
					return string.Empty;
				}
			}
		}

		set {
			custom_objective = value;
		}
	}

	public string opening_ment
	{
		get {
			if (!string.IsNullOrEmpty(opening_ment_default)) {
				// Unlike name, objective and closing_ment, this prefix follows the player's own
				// nationality, not the combat id.
				string prefix = ( Mode.abs_me.force.nationality == "us") ? "Us" : "Ger";
				string key = prefix + "CombatType["+id+"].opening_ment";
				string result = LangConf.GetText(key , opening_ment_default);
				return result;
			} else {
				return string.Empty;
			}
		}
	} 

	public string closing_ment
	{
		get {
			if (!string.IsNullOrEmpty(closing_ment_default)) {
				string prefix = ( this.id.Contains("ger-") ) ? "Ger" : "Us";
				return LangConf.GetText(prefix + "CombatType["+id+"].closing_ment" , closing_ment_default);
			} else {
				return string.Empty;
			}
		}
	}

	public string EnemyForceName {
		get {
			return "enemy";		
		}
	}

	public static string GetID(JsonCombatType m)
	{
		return m.id;
	}
	
	public static JsonCombatType Parse(DictReader r)
	{
		return new JsonCombatType(r);
	}
	
	/// <summary>
	/// Combat kinds are told apart by the first character of the id.
	/// </summary>
	public bool isTotalWar { get { return id.StartsWith("!");} }
	public bool isInvasion { get { return id.StartsWith("@");} }
	public bool isDefense { get { return id.StartsWith("#");} }
	public bool isSecretWeapon{ get { return id.StartsWith(SecretWeaponPrefix);} }
 
	public bool isBoss { get { return id.IndexOf("boss") >= 0; } }
	/// <summary>
	/// Only defense, invasion and boss are excluded, so total war, ladder, replay and corps combats
	/// also count as campaign.
	/// </summary>
	public bool isCampaign { get { return !isDefense && !isInvasion && !isBoss; } }

	public bool isLadder { get { return id.StartsWith(LadderPrefix);} }

	public bool isReplay { get { return id.StartsWith(ReplayPrefix);} }
	public bool isCorpsCombat { get { return id.StartsWith(CorpsPrefix); } }
	
	public static bool isReplayID( string combatID ) { return combatID.StartsWith(ReplayPrefix); }

	// 지원병 요청 or 돈으로 진형 fix 불가능한 특수한 전투우형. 재타입 방어전 안됨/ 급습전 안됨/ secret weapon  안됨
	// 나머지는 가능
	public bool canRetry { get { return !isInvasion && !isDefense && !isSecretWeapon; }}
	/// <summary>
	/// Only the exact value 1 counts. Any other number means not deployable.
	/// </summary>
	public bool isDeployable {
		get {
			return deployable == 1;
		}
	}
	public int wave {
		get {
			return order;
		}
	}
	//enemy와 npc unit합
	public IEnumerable all_units
	{
		// Enemy units are always yielded before NPC units.
		get {
			foreach (var u in enemy_units) yield return u;
			foreach (var u in npc_units) yield return u;
		}
	}
}

public class JsonUnitName
{
	public string nationality;
	public string category;
	public string[] names;
	
	public JsonUnitName()
	{
	}
	
	/// <summary>
	/// The key is nationality and category joined with no separator, for example "us" + "first"
	/// gives "usfirst".
	/// </summary>
	public string id
	{
		get {
			return nationality+category;
		}
 	}
	
	public static string GetID(JsonUnitName m)
	{
		return m.id;
	}
	
	public static JsonUnitName Parse(DictReader r)
	{
		var result = new JsonUnitName();
		r.Read("nationality", out result.nationality);
		r.Read("category", out result.category);
		r.Read("names", out result.names);
		return result;
	}
	
	public string RandomName
	{
		get {
			// Random.Range with ints excludes the upper bound, so the index stays within names.
			int index = Random.Range(0, names.Length);
			return names[index];
		}
	}
	
	/// <summary>
	/// Needs both nationality+"first" and nationality+"last" entries. The dictionary indexer throws
	/// if either is missing.
	/// </summary>
	public static string Pick(string nationality)
	{
		var first = Mode.meta.unitNames[nationality+"first"];
		var last = Mode.meta.unitNames[nationality+"last"];
		return string.Format("{0} {1}", first.RandomName, last.RandomName);
	}
}

public class JsonGameTip
{
	public string id;
	public string title_default;
	public string sprite;
	public string text_default;
	public int disabled;
	
	public JsonGameTip()
	{
	}
	
	public string title {
		get {
			return LangConf.GetText("GameTip["+id+"].title", title_default);
		}
	}
	
	public string text {
		get {
			return LangConf.GetText("GameTip["+id+"].text", text_default);
		}
	}	
	
	//--- meta interface ---
	
	public static string GetID(JsonGameTip m) {
		return m.id;
	}
	
	public static JsonGameTip Parse(DictReader r) {
		var result = new JsonGameTip();
		r.Read("id", out result.id);
		r.Read("title", out result.title_default);
		r.Read("sprite", out result.sprite);
		r.Read("text", out result.text_default);
		r.Read("disabled", out result.disabled, 0);
		return result;
	}
}

public class JsonExtraText
{
	public string id;
	public string korean;
	public string english;
	public string vietnam;
	public string chinese;
	
	public JsonExtraText()
	{
	}
	
	//--- meta interface ---
	
	public static string GetID(JsonExtraText m) {
		return m.id;
	}
	
	/// <summary>
	/// Language columns missing from the table leave their field null. english is always read.
	/// </summary>
	public static JsonExtraText Parse(DictReader r) {
		var result = new JsonExtraText();
		r.Read("id", out result.id);
		r.Read("english", out result.english);
		
		if (r.ContainsKey("korean")) {
			r.Read("korean", out result.korean);
		}
		
		if (r.ContainsKey("vietnam")) {
			r.Read("vietnam", out result.vietnam);
		}

		if (r.ContainsKey("chinese")) {
			r.Read("chinese", out result.chinese);
		}
		
		return result;
	}
}


// user.rank_id 의 string id 및 명칭들
// 계급은 summary  /reembark  /battle  에 의해서만 변경; user.info 로 경험치 개수 표기 item으로 계급을 변경해선 안됨
public class JsonRankInfo
{
	// 고유 ID
	public string id;
	
	// 명칭들
	public string name_default;
	public string description;
	public string sprite;

	// 작전의 순서
	public int order;
	public int leadership;

	// PVP경험치 경계 - 이 사이에 있도록 계급 산정
	public int min_rating;
	public int max_rating;

	// 승급전 직접 승급 가능한 랭크를 정의함. 0 은 직접 승급 불가. 승급전 후에 rank_tier 칼럼을 추가해 동일 티어 내의 계급들을 묶어줌.
	public int tier;
	
	public JsonRewardType reward;
	
	public JsonRankInfo()
	{
	}
	
	public string name
	{
		get {
			return LangConf.GetText("RankInfo["+id+"].name", name_default);
		}
	}
	
	//--- meta interface ---
	
	public static string GetID(JsonRankInfo m)
	{
		return m.id;
	}
	
	public static JsonRankInfo Parse(DictReader r)
	{
		var result = new JsonRankInfo();
		r.Read("id", out result.id);
		r.Read("name", out result.name_default);
		r.Read("description", out result.description);
		r.Read("sprite", out result.sprite);
		r.Read("order", out result.order);
		r.Read("leadership", out result.leadership, 0);
		// Missing rating bounds default to 0.
		r.Read("min rating", out result.min_rating, 0);
		r.Read("max rating", out result.max_rating, 0);
		r.Read("tier", out result.tier, 0);
		result.reward = JsonRewardType.Parse(r, "reward ");
		return result;
	}
}

public class JsonInvitation
{
	public string user_id;
	public int? cooltime;
	
	public JsonInvitation()
	{
	}
}

public class JsonKakaoLimit
{
	public int msg_limit;
	public int invite_limit;
	public int story_limit;
	public int corps_join_cooltime;
	
	// 전송가능 상태 user id 목록, user.summary에서만 반환, cooltime값이 있으면 cooltime 연장 가능, cooltime값이 없으면 무조건 전송 가능.
	public JsonInvitation[] invites;
	public JsonInvitation[] fbinvites;

	public JsonKakaoLimit()
	{
	}
}

public class JsonAccount
{
	// 고유 id;
	public string id;
	public string user_id
	{
		get { return id; }
	}
	
	// 로그인 플랫폼의 종류 ("default", "google", "facebook") - 이 기능의 클라이언트단 적용은 구글수준에서 적용됨, 애플미적용
	public string kind;

	// 유저 고유 유일 문자열, 초대 코드 
	public string code;

	public JsonKakaoLimit kakao;
	
	// user의 push 수신 설정
	public bool allow_push;
	
	// 페북 id;
	public string facebook_id;
	
	// new user가 user.event로 등록한 초대 코드;
	public string invite_code;
	
	// user의 flurry 수신 설정
	public bool allow_flurry;

	// user의 VIP Point
	public int vip_point;

	// user의 VIP 나라별 경험치 데이터
	public string vip_data;

	public JsonAccount()
	{
	}
}

public class JsonEnergy
{
	public int current;
	public int max;
	public int next;
	public int cooltime;
	
	public JsonEnergy()
	{
	}
}

// server의 JsonUserFlag는 name, value쌍의 flag들의 집합을 리턴
// 이 JsonFlag는 각각의 flag에 대한  name, value 각각을 내장한 테이블
public class JsonFlag
{

	public string name;
	public string value;

	public JsonFlag()
	{
	}
}

// 승급전 상태 추적 내역을 기록하는 JSON 자료형 -db의 user_rating 과 정확하게 일치
public class JsonRating
{
	// 유저 ID
	public string user_id;	
	
	// 총 누적 승리자 rating - 승급전 모드가 끝나면 0점이 됨
    public int value;

	// 이긴 횟수
	public int win;		
	
	// 진 횟수 : win + lose = 5 가되면 승급전 pvp 종료 -> 승급여부 결정하고 hoGD 갱신
	public int lose;	
	
	// 현재까지 연승수
	public int serial_win;
	
	// 승급전 모드 상태 - "" = pvp 종료, "pending" = 승급전 pvp 진행중, "complete" = 승급전 완료 (애니메이션만 확인하면 됨)
	public string status;

	// 각 승급전 판별 결과들 - 0승할때 마다 [<랭킹별 승급최소 - 현재점수>] 의 array가 생성.  5번 이기면 다섯개 전처 플레이어 결과 worst -> best 가 되어 이후 승급결과에 대한 내용이 발생
	public bool[] promote_result;
	
	public JsonRating()
	{
	}

	/// <summary>
	/// Any non-empty status, "pending" or "complete", counts as an ongoing promotion.
	/// </summary>
	public bool isChanging
	{
		get {
			return !string.IsNullOrEmpty(status);
		}
	}
}
