// Stands in for the iTween library: moves or scales a GameObject over time with the ease types that the scripts ask for.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeOutExpo,
		easeInOutExpo,
	}

	string type;
	Hashtable args;
	float time = 1f;
	float delay = 0f;
	EaseType easeType = EaseType.easeOutExpo;
	bool isLocal = false;
	bool isRunning = false;
	float runningTime = 0f;
	Vector3 from;
	Vector3 to;

	// Keys match whatever their case, so "easeType" finds "easetype".
	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable(StringComparer.OrdinalIgnoreCase);
		for (int i = 0; i + 1 < args.Length; i += 2)
			hash[args[i]] = args[i + 1];
		return hash;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, "move", args);
	}

	public static void ScaleTo(GameObject target, Vector3 scale, float time)
	{
		Launch(target, "scale", Hash("scale", scale, "time", time));
	}

	static void Launch(GameObject target, string type, Hashtable args)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.type = type;
		tween.args = args;
		if (args.Contains("time"))
			tween.time = Convert.ToSingle(args["time"]);
		if (args.Contains("delay"))
			tween.delay = Convert.ToSingle(args["delay"]);
		if (args.Contains("easetype"))
		{
			object ease = args["easetype"];
			tween.easeType = ease is string ? (EaseType)Enum.Parse(typeof(EaseType), (string)ease, true) : (EaseType)ease;
		}
		if (args.Contains("islocal"))
			tween.isLocal = (bool)args["islocal"];
	}

	void Update()
	{
		if (!isRunning)
		{
			delay -= Time.deltaTime;
			if (delay > 0f)
				return;
			TweenStart();
		}
		runningTime += Time.deltaTime;
		if (time <= 0f || runningTime >= time)
		{
			Apply(to);
			Destroy(this);
			return;
		}
		float t = Ease(runningTime / time);
		Apply(new Vector3(from.x + (to.x - from.x) * t, from.y + (to.y - from.y) * t, from.z + (to.z - from.z) * t));
	}

	// The start values are read once the delay is over, so that earlier changes are kept.
	void TweenStart()
	{
		isRunning = true;
		if (type == "scale")
		{
			from = transform.localScale;
			to = (Vector3)args["scale"];
		}
		else
		{
			from = isLocal ? transform.localPosition : transform.position;
			to = from;
			// Only the x key is read here. iTween's MoveTo also takes y, z and position, which
			// this stub ignores, so those axes stay where they were.
			if (args.Contains("x"))
				to.x = Convert.ToSingle(args["x"]);
		}
	}

	void Apply(Vector3 value)
	{
		if (type == "scale")
			transform.localScale = value;
		else if (isLocal)
			transform.localPosition = value;
		else
			transform.position = value;
	}

	float Ease(float t)
	{
		switch (easeType)
		{
		case EaseType.easeInOutExpo:
			t *= 2f;
			if (t < 1f)
				return 0.5f * (float)Math.Pow(2f, 10f * (t - 1f));
			return 0.5f * (2f - (float)Math.Pow(2f, -10f * (t - 1f)));
		default:
			return 1f - (float)Math.Pow(2f, -10f * t);
		}
	}
}
