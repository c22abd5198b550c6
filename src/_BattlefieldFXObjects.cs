/*
 * Hands out battle effect prefabs, loading each from the "fx" asset bundle the first time its
 * property is read and caching it in a matching private field. Every getter passes its own field
 * to Load by out reference, so one call both fills the cache and returns the same object. Until a
 * property is read, nothing is loaded for it. ClearAssetBundleObjects resets all seventeen fields,
 * after which each getter goes back to _Main.GetAsset("fx") on its next read.
 */
using System;
using UnityEngine;

/// <summary>
/// Battle effects, loaded from the "fx" asset bundle on first access and kept until
/// ClearAssetBundleObjects drops them, so that the next access loads them from the bundle then
/// current.
/// </summary>
[Serializable]
public class _BattlefieldFXObjects {
    /// <summary>
    /// Each m-field caches one prefab; null means not loaded yet or cleared, and that is the state
    /// every getter tests before loading.
    /// </summary>
    private GameObject mUnitLevelUpPrefab;

    private GameObject mUnitDeadPrefab;

    private GameObject mArmorCrashPrefab;

    private GameObject mRemoveHidingPrefab;

    private GameObject mDropUnitEffectPrefab;

    private GameObject mNormalHitPrefab;

    private GameObject mFuryInfantryPrefab;

    private GameObject mFurySmallInfantryPrefab;

    private GameObject mFuryMechPrefab;

    private GameObject mFurySmallMechPrefab;

    private GameObject mFireLoopInfantry;

    private GameObject mFireLoopMech;

    private GameObject mInvincibleStartPrefab;

    private GameObject mGroundExplosionPrefab;

    private GameObject mGroundExplosionTilePrefab;

    private GameObject mDetectMinePrefab;

    private GameObject mDynamitePrefab;

    /// <summary>
    /// Writes the loaded object into the caller's field through the out parameter and also returns
    /// it, so a getter's ternary caches and yields the prefab at once; prefabeName is the asset
    /// name inside the bundle, such as FX_UnitDead.
    /// </summary>
    private GameObject Load(out GameObject container, string prefabeName)
    {
        AssetBundle assetBundle = _Main.GetAsset("fx");
        // The as cast gives null when nothing is found or the asset is not a GameObject, leaving
        // the field null so the next read tries the bundle again.
        container = assetBundle.Load(prefabeName) as GameObject;
        return container;
    }

    /// <summary>
    /// Must cover every cached field; a field left out here would keep handing out the prefab from
    /// the earlier bundle.
    /// </summary>
    public void ClearAssetBundleObjects()
    {
        mUnitLevelUpPrefab = null;
        mUnitDeadPrefab = null;
        mArmorCrashPrefab = null;
        mRemoveHidingPrefab = null;
        mDropUnitEffectPrefab = null;
        mNormalHitPrefab = null;
        mFuryInfantryPrefab = null;
        mFurySmallInfantryPrefab = null;
        mFuryMechPrefab = null;
        mFurySmallMechPrefab = null;
        mFireLoopInfantry = null;
        mFireLoopMech = null;
        mInvincibleStartPrefab = null;
        mGroundExplosionPrefab = null;
        mGroundExplosionTilePrefab = null;
        mDetectMinePrefab = null;
        mDynamitePrefab = null;
    }

    public GameObject UnitLevelUpPrefab {
        get
        {
            // UnityEngine.Object overloads != so a destroyed prefab also counts as null; e.g. a
            // first read finds null and loads FX_UnitLevelUp, and a second read returns the cached
            // field without touching the bundle.
            return (!(mUnitLevelUpPrefab != null)) ? Load(out mUnitLevelUpPrefab, "FX_UnitLevelUp") : mUnitLevelUpPrefab;
        }
    }

    public GameObject UnitDeadPrefab {
        get
        {
            return (!(mUnitDeadPrefab != null)) ? Load(out mUnitDeadPrefab, "FX_UnitDead") : mUnitDeadPrefab;
        }
    }

    public GameObject ArmorCrashPrefab {
        get
        {
            return (!(mArmorCrashPrefab != null)) ? Load(out mArmorCrashPrefab, "FX_ArmorCrash") : mArmorCrashPrefab;
        }
    }

    public GameObject RemoveHidingPrefab {
        get
        {
            return (!(mRemoveHidingPrefab != null)) ? Load(out mRemoveHidingPrefab, "FX_RemoveHiding") : mRemoveHidingPrefab;
        }
    }

    public GameObject DropUnitEffectPrefab {
        get
        {
            return (!(mDropUnitEffectPrefab != null)) ? Load(out mDropUnitEffectPrefab, "FX_DropUnitEffect") : mDropUnitEffectPrefab;
        }
    }

    public GameObject NormalHitPrefab {
        get
        {
            return (!(mNormalHitPrefab != null)) ? Load(out mNormalHitPrefab, "FX_NormalHit") : mNormalHitPrefab;
        }
    }

    public GameObject FuryInfantryPrefab {
        get
        {
            return (!(mFuryInfantryPrefab != null)) ? Load(out mFuryInfantryPrefab, "FX_FuryInfantry") : mFuryInfantryPrefab;
        }
    }

    public GameObject FurySmallInfantryPrefab {
        get
        {
            return (!(mFurySmallInfantryPrefab != null)) ? Load(out mFurySmallInfantryPrefab, "FX_FurySmallInfantry") : mFurySmallInfantryPrefab;
        }
    }

    public GameObject FuryMechPrefab {
        get
        {
            return (!(mFuryMechPrefab != null)) ? Load(out mFuryMechPrefab, "FX_FuryMech") : mFuryMechPrefab;
        }
    }

    public GameObject FurySmallMechPrefab {
        get
        {
            return (!(mFurySmallMechPrefab != null)) ? Load(out mFurySmallMechPrefab, "FX_FurySmallMech") : mFurySmallMechPrefab;
        }
    }

    public GameObject FireLoopInfantry {
        get
        {
            return (!(mFireLoopInfantry != null)) ? Load(out mFireLoopInfantry, "FX_FireLoopInfantry") : mFireLoopInfantry;
        }
    }

    public GameObject FireLoopMech {
        get
        {
            return (!(mFireLoopMech != null)) ? Load(out mFireLoopMech, "FX_FireLoopMech") : mFireLoopMech;
        }
    }

    public GameObject InvincibleStartPrefab {
        get
        {
            return (!(mInvincibleStartPrefab != null)) ? Load(out mInvincibleStartPrefab, "FX_InvincibleStart") : mInvincibleStartPrefab;
        }
    }

    public GameObject GroundExplosionPrefab {
        get
        {
            return (!(mGroundExplosionPrefab != null)) ? Load(out mGroundExplosionPrefab, "FX_GroundExplosion") : mGroundExplosionPrefab;
        }
    }

    public GameObject GroundExplosionTilePrefab {
        get
        {
            // Has its own asset, FX_GroundExplosionTile, and its own field, so loading or clearing
            // it is independent of GroundExplosionPrefab.
            return (!(mGroundExplosionTilePrefab != null)) ? Load(out mGroundExplosionTilePrefab, "FX_GroundExplosionTile") : mGroundExplosionTilePrefab;
        }
    }

    public GameObject DetectMinePrefab {
        get
        {
            return (!(mDetectMinePrefab != null)) ? Load(out mDetectMinePrefab, "FX_DetectMine") : mDetectMinePrefab;
        }
    }

    public GameObject DynamitePrefab {
        get
        {
            // A new effect needs a field, a getter like this one and a null assignment in
            // ClearAssetBundleObjects.
            return (!(mDynamitePrefab != null)) ? Load(out mDynamitePrefab, "FX_Dynamite") : mDynamitePrefab;
        }
    }
}
