/*
 * Editor helper that reports an object's size and finds, among its siblings, the transform with
 * the largest local scale.
 */
using UnityEngine;

[ExecuteInEditMode]
public class __PositionTool : MonoBehaviour{
	public Vector3 absolute = new Vector3(0, 0, 0);
	
	public Transform parent {
		get {
			return gameObject.transform.parent;
		}
	}
	
	public Transform GetBaseTransform()
	{
		Transform t = null;
		// The search includes this object itself; ties on x go to the larger y, and full ties keep
		// the earlier child.
		for (int i = 0; i < parent.childCount; i ++)
		{
			Transform t1 = parent.GetChild(i);
			
			if(null == t) t = t1;
			else
			{
				if(t.localScale.x < t1.localScale.x)
				{
					t = t1;
				}
				else if(t.localScale.x == t1.localScale.x)
				{
					if(t.localScale.y < t1.localScale.y)
					{
						t = t1;
					}
				}
			}
		}
		return t;
	}

	
	/// <summary>
	/// A collider's size wins, a UILabel reports zero, and anything else reports its local scale.
	/// </summary>
	public Vector3 SelfSize()
	{
		if(null != gameObject.collider)
		{
			BoxCollider bcollider = (BoxCollider)gameObject.collider;
			return bcollider.size;
		}
		
		if(null != GetComponent<UILabel>())
		{
			Vector3 size = new Vector3(0, 0, 0);
			return size;
		}
		
		return transform.localScale;
	}
}
