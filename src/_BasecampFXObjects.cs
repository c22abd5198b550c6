/*
 * Supplies effect prefabs from the asset bundle returned by _Main.GetAsset("fx"). Each prefab is
 * loaded on its first request and cached in a private field. Every public property follows the
 * same pattern: it tests its field, and if the field is empty it calls Load with that field as the
 * out target and a fixed asset name, so one expression both fills the field and returns the value.
 * Later reads return the cached reference without touching the bundle. Nothing is preloaded and no
 * call order is required; the cost of a load falls on the first read of each property.
 */
using System;
using UnityEngine;

[Serializable]
public class _BasecampFXObjects {
    /// <summary>
    /// These cache fields are private and lack SerializeField, so Unity does not serialize them
    /// even though the class is [Serializable]. Every instance starts with all of them null and
    /// fills them lazily.
    /// </summary>
    private GameObject mConstructPrefab;

    private GameObject mDropEffectPrefab;

    private GameObject mDropUnitEffectPrefab;

    private GameObject mUnitHealPrefab;

    private GameObject mUnitRevivePrefab;

    private GameObject mExpandAreaPrefab;

    private GameObject mAwardUnitBonusPrefab;

    private GameObject mFeverUnitBonusPrefab;

    private GameObject mRemoveUnitBonusPrefab;

    private GameObject mRaysPrefab;

    private GameObject mFireCloudsBigPrefab;

    private GameObject mFireCloudsSmallPrefab;

    private GameObject mBasecampBombingPrefab;

    private GameObject mBasecampHelpPrefab;

    private GameObject mTeaseUnitPrefab;

    private GameObject mMysteryBoxOpen;

    private GameObject mMysteryBoxExplode;

    private GameObject mMysteryBox;

    private GameObject mMysteryBoxRequest;

    private GameObject mPickupStar;

    /// <summary>
    /// Writes the loaded object into the caller's field through the out parameter and returns the
    /// same reference. The bundle is requested again on every call, and a null bundle would make
    /// the Load call throw NullReferenceException. The as cast yields null when the named asset is
    /// missing or is not a GameObject; the field then stays null, so the next property read tries
    /// the load again.
    /// </summary>
    private GameObject Load(out GameObject container, string prefabeName) 
    {
        AssetBundle assetBundle = _Main.GetAsset("fx");
        container = assetBundle.Load(prefabeName) as GameObject;
        return container;
    }

    public GameObject ConstructPrefab {
        get 
        {
            // The test uses UnityEngine.Object's overloaded !=, so a cached prefab that has been
            // destroyed counts as null and is reloaded. Trace: the first read finds
            // mConstructPrefab null, loads "FX_Construct" into it and returns it; the second read
            // finds the field set and returns it directly.
            return (!(mConstructPrefab != null)) ? Load(out mConstructPrefab, "FX_Construct") : mConstructPrefab;
        }
    }

    public GameObject DropEffectPrefab {
        get
        {
            return (!(mDropEffectPrefab != null)) ? Load(out mDropEffectPrefab, "FX_DropEffect") : mDropEffectPrefab;
        }
    }

    public GameObject DropUnitEffectPrefab {
        get
        {
            return (!(mDropUnitEffectPrefab != null)) ? Load(out mDropUnitEffectPrefab, "FX_DropUnitEffect") : mDropUnitEffectPrefab;
        }
    }

    public GameObject UnitHealPrefab {
        get
        {
            return (!(mUnitHealPrefab != null)) ? Load(out mUnitHealPrefab, "FX_Heal") : mUnitHealPrefab;
        }
    }

    public GameObject UnitRevivePrefab {
        get
        {
            return (!(mUnitRevivePrefab != null)) ? Load(out mUnitRevivePrefab, "FX_Revive") : mUnitRevivePrefab;
        }
    }

    public GameObject ExpandAreaPrefab {
        get
        {
            return (!(mExpandAreaPrefab != null)) ? Load(out mExpandAreaPrefab, "FX_ExpandArea") : mExpandAreaPrefab;
        }
    }

    public GameObject AwardUnitBonusPrefab {
        get
        {
            return (!(mAwardUnitBonusPrefab != null)) ? Load(out mAwardUnitBonusPrefab, "FX_AwardUnitBonus") : mAwardUnitBonusPrefab;
        }
    }

    public GameObject FeverUnitBonusPrefab {
        get
        {
            return (!(mFeverUnitBonusPrefab != null)) ? Load(out mFeverUnitBonusPrefab, "FX_FeverUnitBonus") : mFeverUnitBonusPrefab;
        }
    }

    public GameObject RemoveUnitBonusPrefab {
        get
        {
            return (!(mRemoveUnitBonusPrefab != null)) ? Load(out mRemoveUnitBonusPrefab, "FX_RemoveUnitBonus") : mRemoveUnitBonusPrefab;
        }
    }

    public GameObject RaysPrefab {
        get
        {
            return (!(mRaysPrefab != null)) ? Load(out mRaysPrefab, "FX_Rays") : mRaysPrefab;
        }
    }

    public GameObject FireCloudsBigPrefab {
        get
        {
            return (!(mFireCloudsBigPrefab != null)) ? Load(out mFireCloudsBigPrefab, "FX_FireCloudsBig") : mFireCloudsBigPrefab;
        }
    }

    public GameObject FireCloudsSmallPrefab {
        get
        {
            return (!(mFireCloudsSmallPrefab != null)) ? Load(out mFireCloudsSmallPrefab, "FX_FireCloudsSmall") : mFireCloudsSmallPrefab;
        }
    }

    public GameObject BasecampBombingPrefab {
        get
        {
            return (!(mBasecampBombingPrefab != null)) ? Load(out mBasecampBombingPrefab, "FX_BasecampBombing") : mBasecampBombingPrefab;
        }
    }

    public GameObject BasecampHelpPrefab {
        get
        {
            // Property and asset names differ here: BasecampHelpPrefab is backed by the asset
            // "FX_Smile", so renaming that asset in the bundle means updating this string.
            return (!(mBasecampHelpPrefab != null)) ? Load(out mBasecampHelpPrefab, "FX_Smile") : mBasecampHelpPrefab;
        }
    }

    public GameObject TeaseUnitPrefab {
        get
        {
            return (!(mTeaseUnitPrefab != null)) ? Load(out mTeaseUnitPrefab, "FX_TeaseUnit") : mTeaseUnitPrefab;
        }
    }

    public GameObject MysteryBoxOpen {
        get
        {
            return (!(mMysteryBoxOpen != null)) ? Load(out mMysteryBoxOpen, "FX_MysteryBoxOpen") : mMysteryBoxOpen;
        }
    }

    public GameObject MysteryBoxExplode {
        get
        {
            return (!(mMysteryBoxExplode != null)) ? Load(out mMysteryBoxExplode, "FX_MysteryBoxExplode") : mMysteryBoxExplode;
        }
    }

    public GameObject MysteryBox {
        get
        {
            return (!(mMysteryBox != null)) ? Load(out mMysteryBox, "FX_MysteryBox") : mMysteryBox;
        }
    }

    public GameObject MysteryBoxRequest {
        get
        {
            return (!(mMysteryBoxRequest != null)) ? Load(out mMysteryBoxRequest, "FX_MysteryBoxRequest") : mMysteryBoxRequest;
        }
    }

    public GameObject PickupStar {
        get
        {
            return (!(mPickupStar != null)) ? Load(out mPickupStar, "FX_PickupStar") : mPickupStar;
        }
    }
}
