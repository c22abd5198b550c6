/*
 * Builds a flat ribbon mesh along a Bezier curve that PMath.Bezier3 computes from P1, P2 and P3,
 * and assigns the mesh to this object's MeshFilter. CreateArrow clears Panel_Child's children,
 * samples the curve into node points spaced by gap, then emits one textured quad per pair of
 * neighbouring points. While testCreate is set, Update rebuilds the mesh every frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class connect_arrow_panel:MonoBehaviour{
	public GameObject Prefab_Body;
	public GameObject Panel_Child;
	public int density = 10;
	public float gap = 3.0f;
	Vector3[] Positions;
	public bool testCreate;
	public GameObject P1;
	public GameObject P2;
	public GameObject P3;
	
	void Start(){
		
	}
	
	void Update(){
		if( testCreate ){
			CreateArrow ();
		}
	}
	
	public void CreateArrow(){
		RemoveAllChild ();
		Vector3 p0 = P1.transform.position;
		Vector3 p1 = P2.transform.position;
		Vector3 p2 = P3.transform.position;
		
		List< Vector3 > node_points = new List< Vector3 >();
		
		Vector3 tmp = p0;
		node_points.Add(p0);
		// With density 10, t runs 1/11, 2/11 … 10/11. The loop skips the endpoints, so p0 and p2
		// are added separately before and after it.
		for( int i=0;i<density;i++){
			float t = (i+1.0f) / (density+1.0f);
			Vector3 p11 = PMath.Bezier3( p0,p1,p2,t );
			Vector3 p12 = p11 - tmp;
			p12.z = 0;
			float d = Mathf.Sqrt(p12.x * p12.x + p12.y*p12.y );
			// Distance is measured in the XY plane only. A sample within gap of tmp is skipped;
			// otherwise the point added is exactly gap away from tmp, toward the sample.
			if( d > gap ){
				float f = gap / d;
				node_points.Add(tmp + p12 * f );
				tmp = p11;
			}
		}
		node_points.Add(p2);
		
		List<Vector3> vert_positions = new List<Vector3>();
		List<Vector3> normal_vector = new List<Vector3>();
		List<Vector2> uvs = new List<Vector2>();
		List<int> index_list = new List<int>();
		
		tmp = node_points[0]; 
		float thickness = 3;
		for( int i=1;i<node_points.Count;i++){
			Vector3 p21 = node_points[i];
			
			Vector3 look = new Vector3(0,0,-1);
			Vector3 direction = p21 - tmp;
			direction.z = 0;
			float length = Vector3.Magnitude(direction);
			direction.Normalize();
			// Crossing the view axis with the unit direction gives a unit perpendicular in the XY
			// plane. A zero-length segment leaves it zero, and that segment's quad collapses.
			Vector3 side_vector = Vector3.Cross(look,direction);
			Vector3 p22 = tmp + side_vector * thickness;
			Vector3 p23 = p21 + side_vector * thickness;
			Vector3 p24 = tmp - side_vector * thickness;
			Vector3 p25 = p21 - side_vector * thickness;
			vert_positions.Add(p22);
			vert_positions.Add(p23);
			vert_positions.Add( p24 );
			vert_positions.Add( p25 );
			
			// With a half-width of 3 the ribbon is 6 wide, so v = length/6 tiles the texture in
			// square steps along each segment.
			float v = (length/6.0f);
			uvs.Add( new Vector2(0,0));
			uvs.Add( new Vector2(0,v));
			uvs.Add( new Vector2(1,0));
			uvs.Add( new Vector2(1,v));
			
			index_list.Add(vert_positions.Count-4);
			index_list.Add(vert_positions.Count-3);
			index_list.Add(vert_positions.Count-1);
			
			index_list.Add(vert_positions.Count-4);
			index_list.Add(vert_positions.Count-1);
			index_list.Add(vert_positions.Count-2);
			
			normal_vector.Add( new Vector3(0,0,1));
			normal_vector.Add( new Vector3(0,0,1));
			normal_vector.Add( new Vector3(0,0,1));
			normal_vector.Add( new Vector3(0,0,1));
			
			tmp = p21;
		}
		
		Mesh mesh = new Mesh();
		GetComponent<MeshFilter>().mesh = mesh;
		// Vertices must be set before triangles, since Unity rejects triangle indices beyond the
		// current vertex count.
		mesh.vertices = vert_positions.ToArray();
		mesh.triangles = index_list.ToArray();
		mesh.uv = uvs.ToArray();
		mesh.normals = normal_vector.ToArray();
	}
	
	void Connect( Vector3 pos ){
		GameObject go = NGUITools.AddChild(Panel_Child,Prefab_Body);
		go.transform.localScale = Prefab_Body.transform.localScale;
		go.transform.localPosition = pos;
	}
	
	void RemoveAllChild(){
		List<GameObject> remove_children = new List<GameObject>();
		for( int i=0;i<Panel_Child.transform.childCount;i++){
			Transform tr = Panel_Child.transform.GetChild(i);
			remove_children.Add(tr.gameObject);
		}
		foreach( GameObject go in remove_children ){
			Destroy(go);
		}
	}
}
