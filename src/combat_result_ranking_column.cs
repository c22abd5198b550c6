/*
 * Holds references to a ranking row's label, background sprite and face texture.
 */
using UnityEngine;

public class combat_result_ranking_column : MonoBehaviour
{
    public UILabel Label_Ranking;
    public UISlicedSprite Sprite_BG;
    public WWWTexture FaceTexture;

    void Start()
    {
    
    }

    void Update()
    {
    
    }
}
