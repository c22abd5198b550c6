/*
 * Holds a face and an emotion sprite, and on the first Init call records the face sprite's local
 * scale and position into public fields that later calls leave unchanged.
 */
using UnityEngine;

public class npc_face_panel : MonoBehaviour 
{
    public tk2dSprite face;
    public tk2dSprite emotion;

    public Vector3 orgSpriteScale;
    public Vector3 orgSpritePos;

    bool mInit = false;
    public void Init()
    {
        if(mInit == false)
        {
            mInit = true;

            orgSpriteScale = face.transform.localScale;
            orgSpritePos = face.transform.localPosition;
        }
    }

    void Start()
    {

    }

    void Update()
    {

    }
}
