/*
 * Toggles the object between being carried and being placed on each mouse release. While it is
 * carried, Update casts a camera ray against only the ZeroGround collider and snaps the object to
 * a 128-unit grid at the hit point. Start sends OnMouseUp once, so the object begins carried.
 */
using UnityEngine;

public class Pickup : MonoBehaviour {
	Vector3 lattice = new Vector3(128.0f , 128.0f, 0.0f); // グリッドのサイズ
	Vector3 shift = new Vector3(64.0f , 64.0f, 0.0f); // グリッドのシフト

	public int latticeSize = 2;						// ユニットの大きさ

	GameObject	zeroGround; // レイキャストで照準を合わせる基準面
	bool moveFlag = false; // 移動中かどうか

	// Use this for initialization
	void Start () {
		zeroGround = GameObject.Find("ZeroGround");
		SendMessage("OnMouseUp"); // ゲーム画面に入ったときに呼出し
	}
	
	// Update is called once per frame
	void Update () {
		// 移動中
		if(moveFlag){
			// キーボード操作を画面タップに変更
			Ray ray;
			ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;

			// ZeroGround を通す
			if (zeroGround.collider.Raycast(ray, out hit, 100000000)){
				transform.position = new Vector3(hit.point.x, hit.point.y, transform.position.z);
				latticeAdjust(hit.point);
			}
		}
	}


	void OnMouseDown()
	{

	}

	// マウスのドロップ
	void OnMouseUp()
	{
		moveFlag = (moveFlag)? false : true;

		// Reports the footprint at the current position to Warcloud.Instance, with status 0 when
		// lifting and 1 when placing.
		if(moveFlag){
			Warcloud.Instance.SetPosStatus(transform.position, latticeSize, 0);
		}else{			
			Warcloud.Instance.SetPosStatus(transform.position, latticeSize, 1);

		}
	}

	// オブジェクトをグリッドに合わせる
	void latticeAdjust(Vector3 _pos)
	{
		// グリッドのズレを調整
		float xOffset = shift.x * Mathf.Round((_pos.x % shift.x) / shift.x);
		float yOffset = shift.y * Mathf.Round((_pos.y % shift.y) / shift.y);

		// As in the drag handler, the 64-unit half-cell shift applies only when both axes round to
		// it.
		if(xOffset == 0 || yOffset == 0){
			xOffset = yOffset = 0;
		}

		// キャラクターをグリッドに合わせて表示
		float posX = xOffset + lattice.x * Mathf.Round(_pos.x / lattice.x);
		float posY = yOffset + lattice.y * Mathf.Round(_pos.y / lattice.y);

		transform.position = new Vector3 (posX, posY, transform.position.z);

	}
}
