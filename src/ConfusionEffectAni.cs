/*
 * Builds a yellow-tinted square mesh once in Start and then, every frame, sets the object's local
 * position on an ellipse around its parent's origin.
 */
using UnityEngine;

public class ConfusionEffectAni : MonoBehaviour
{
    public float startAngle = 0.0f;
    private Mesh planeMesh = null;
    public float timeSpeed = 6.0f;
    public float range_x = 50.0f;
    public float range_y = 30.0f;

    void Start ()
    {
        //メッシュの情報を取得する
        planeMesh = new Mesh();
        GetComponent<MeshFilter>().mesh = planeMesh;


        //ポリゴンのxyz情報を設定
        Vector3[] Vertices = new Vector3[4];
        Vector2[] UV = new Vector2[4];
        int[] Tris = new int[6];
        Color[] col = new Color[4];

        // The square spans -3 to 3 in x and z at y = -1, so it lies flat in the XZ plane.
        float length = 3;

        Vertices[0] = new Vector3(-length, -1, -length);    //左下
        Vertices[1] = new Vector3(-length, -1, length);     //左上
        Vertices[2] = new Vector3(length, -1, -length);     //右下
        Vertices[3] = new Vector3(length, -1, length);      //右上


        //ポリゴンにUV座標を指定
        UV[0] = new Vector2(0, 0);  //左下
        UV[1] = new Vector2(0, 1);  //左上
        UV[2] = new Vector2(1, 0);  //右下
        UV[3] = new Vector2(1, 1);  //右上

        //三角形の描き方を指定
        Tris[0] = 0;    //ポリゴン①の描き方
        // The triangles 0-1-2 and 1-3-2 share the diagonal from vertex 1 to vertex 2 and wind the
        // same way, so together they cover the square.
        Tris[1] = 1;
        Tris[2] = 2;

        Tris[3] = 1;    //ポリゴン②の描き方
        Tris[4] = 3;
        Tris[5] = 2;

        //画像の色味を変更可能
        col[0] = new Color(1f, 1f, 0f, 1f);  //左下
        col[1] = new Color(1f, 1f, 0f, 1f);  //左上
        col[2] = new Color(1f, 1f, 0f, 1f);  //右下
        col[3] = new Color(1f, 1f, 0f, 1f);  //右上

        //メッシュに情報を代入する
        planeMesh.vertices = Vertices;
        planeMesh.uv = UV;
        planeMesh.triangles = Tris;
        planeMesh.colors = col;
    }
    void Update ()
    {
        Vector3 p = Vector3.zero;
        // Sin on x and Cos on y trace an ellipse with half-widths range_x and range_y. With
        // timeSpeed 6, one lap takes 2π/6, about 1.05 seconds. startAngle 0 puts the object at (0,
        // range_y) when Time.time is 0.
        p.x = Mathf.Sin(Time.time * timeSpeed + startAngle) * range_x;
        p.y = Mathf.Cos(Time.time * timeSpeed + startAngle) * range_y;
        transform.localPosition = p;
    }
}
