/*
 * Reports a building's construction progress from its data's completion timestamp, measured
 * against Unity's real time since startup, as a percent, a done check and seconds left. Setting
 * the completion flag forces 100 percent.
 */
using UnityEngine;

// 건설상태 확인 용 => 번쩍번쩍 효과 적용, 건설중인 건물클릭시 가속팝업 표시용도로 사용됨
// 건설중 상태추적으로 활용
public class ConstructStatus
{
	public BuildingControl owner_;
	public float timeSupported_;
	public float startTime_;
	public float endTime_;
	bool complete_;
	public ConstructStatus(BuildingControl _owner)
	{
		owner_ = _owner;
	}
	
	public Building building_ { get { return owner_.building_; } }
	public int GetPercent()
	{
		if(complete_)
		{
			return 100;
		}
		
		// With no remaining time in the building data, progress reads 0 percent.
		int? remain = building_.jvalue_.construct_remain_time;
		if(remain==null)
			return 0;
		// 건설 플래시를 계산
		if(building_.jvalue_.ConstructCompleteTime != null && 
				Time.realtimeSinceStartup < building_.jvalue_.ConstructCompleteTime)
		{
			float remaintime = (float)(building_.jvalue_.ConstructCompleteTime - Time.realtimeSinceStartup);
			float buildtime = building_.Type.jvalue_.build_costs[0].time;
			// Uses the first build cost's duration; for example, 15 of 60 seconds left gives 75.
			return (int)(100 * (1.0f-(remaintime / buildtime)));
		}
			
		// A passed or missing completion time counts as finished.
		return 100;
	}
	public bool Completed()
	{
		if(GetPercent() < 100)
			return false;
		
		return true;
	}
	
	// 남은 시간
	public void SetRemainTime(float _timeRemain)
	{
		startTime_ = Time.realtimeSinceStartup;
		endTime_ = Time.realtimeSinceStartup + _timeRemain;		
	}
	public void SetCompleteFlag()
	{
		complete_ = true;
	}
	
	public float RemainTime()
	{
		float time = 0.0f;
		
		if(building_.jvalue_.ConstructCompleteTime!=null)
		{
			time = (float)(building_.jvalue_.ConstructCompleteTime - Time.realtimeSinceStartup);
			// Clamped so an elapsed completion time reads zero.
			if(time < 0.0f) time = 0.0f;
		}
		
		return time;
	}
}
