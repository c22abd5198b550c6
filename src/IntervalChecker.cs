/*
 * Each read of Pass adds Time.deltaTime; when the total reaches the interval it resets to zero and
 * returns false, so Do turns true once per interval.
 */
using UnityEngine;

public class IntervalChecker
{
	private	float		elapsed_ = 0.0f;
	private	float		interval_ = 1.0f;
	
	public IntervalChecker (float _interval)
	{
		interval_ = _interval;
	}
	
	public bool Pass {
		get {
			elapsed_ += Time.deltaTime;
			if ( elapsed_ < interval_ )
				return true;
			
			elapsed_ = 0.0f;
			return false;
		}
	}
	public bool Do {
		get {
			return !Pass;
		}
	}
	
	public void SetOneTimePass()
	{
		elapsed_ = interval_;
	}
			
}
