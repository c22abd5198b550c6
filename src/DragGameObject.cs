/*
 * Drags the object with the left mouse button and snaps it to a grid. While the button is held,
 * each frame casts a camera ray through the cursor, moves the object to the hit point's x and y
 * while keeping its z, then calls latticeAdjust.
 */
using UnityEngine;
using System.Collections;

public class DragGameObject : MonoBehaviour {
	Vector3 lattice = new Vector3(64.0f , 64.0f, 0.0f); // グリッドのサイズ
	Vector3 shift = new Vector3(32.0f , 32.0f, 0.0f); // グリッドのシフト


	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}



	// マウスのドラッキング
	IEnumerator OnMouseDown ()
	{
		while(Input.GetMouseButton(0)){

			// Maincameraからタッチしているスクリーンの座標にRayを飛ばし接触しているオブジェクトを取得
			// （いわゆるいつものタップやクリックの検出）
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			
			
			if (Physics.Raycast(ray, out hit, 2000))
			{
				transform.position = new Vector3(hit.point.x, hit.point.y, transform.position.z);
				latticeAdjust();
			}

			yield return null;
		}
	}


	// マウスのドロップ
	void OnMouseUp()
	{
		if(DebugHelper.enableLog == true){
			// オブジェクトからマウスが離された
			Debug.Log("-- Object Mouse Up --");
		}
	}


	// オブジェクトをグリッドに合わせる
	void latticeAdjust()
	{
		Vector3 sPos = transform.position;

		// グリッドのズレを調整
		float xOffset = shift.x * Mathf.Round((sPos.x % shift.x) / shift.x);
		float yOffset = shift.y * Mathf.Round((sPos.y % shift.y) / shift.y);

		// Each offset comes out as -32, 0 or 32, and the half-cell shift is kept only when both
		// axes have one. For example, with x=y=120: 120%32=24, round(0.75)=1, so the offset is 32
		// and posX=32+64*round(1.875)=160.
		if(xOffset == 0 || yOffset == 0){
			xOffset = yOffset = 0;
		}

		// キャラクターをグリッドに合わせて表示
		float posX = xOffset + lattice.x * Mathf.Round(sPos.x / lattice.x);
		float posY = yOffset + lattice.y * Mathf.Round(sPos.y / lattice.y);

		transform.position = new Vector3 (posX, posY, sPos.z);
	}

}
