using UnityEngine;

namespace UI
{
	/// <summary>
	/// The extension forms of Util helpers that the product rows call on labels and positions.
	/// </summary>
	public static class UtilExtensions
	{
		public static void SetReqLevelText(this UILabel label, int level)
		{
			Util.SetReqLevelText(label, level);
		}

		public static void SetReqLevelText(this UILabel label, Util.ReqStruct req)
		{
			Util.SetReqLevelText(label, req);
		}

		/// <summary>
		/// Returns a copy of the vector with y replaced.
		/// </summary>
		public static Vector3 SetY(this Vector3 v, float y)
		{
			v.y = y;
			return v;
		}
	}
}
