/*
 * Creates one copy of the material loaded from Resources for each texture, caches it in the
 * dictionary, and hands out the same instance on every later request with that texture. Instance
 * builds the object and loads the template on first use.
 */
using UnityEngine;

using System.Collections.Generic;

/// <summary>
/// セパレート αテクスチャ用マテリアルのセット・テクスチャを差し替えるコード管理
/// </summary>
public class AlphaTestMaterialSet
{
    private static AlphaTestMaterialSet _instance;
    private Material originalMaterial;
    private Dictionary<Texture, Material> Materials
        = new Dictionary<Texture, Material>();

    private AlphaTestMaterialSet()
    {
        originalMaterial = Resources.Load("Materials/AlphaTestMaterial") as Material;
    }

    public static AlphaTestMaterialSet Instance {
        get {
            if (_instance == null) {
                _instance = new AlphaTestMaterialSet();
            }
            return _instance;
        }
    }

    public Material GetSharedMaterial(Texture tex)
    {
        Material m;
        if (Materials.TryGetValue(tex, out m)) {
            return m;
        }

        // On a cache miss the template is cloned rather than edited, so the template keeps no
        // texture and each texture gets its own material.
        m = Object.Instantiate(originalMaterial) as Material;
        m.SetTexture("_MainTex", tex);
        Materials.Add(tex, m);

        return m;
    }
}
