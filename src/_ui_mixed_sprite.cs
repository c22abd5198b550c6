/*
 * Passes a unit type string on to the attached MixedSprite.
 */
using UnityEngine;

public class _ui_mixed_sprite : MonoBehaviour {
    public UI.MixedSprite sprite;
    void Start()
    {

    }

    void Update()
    {

    }

    public void SetUnitSprite(string unit_type)
    {
        sprite.SetUnitSprite(unit_type);
    }
}
