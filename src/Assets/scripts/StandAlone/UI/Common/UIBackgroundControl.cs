/*
 * Drives a full-screen background widget that may carry a UITexture, a UISprite or both, each
 * looked up lazily on the same GameObject. SetBackground picks one of three setups by type: hide
 * everything, a black sprite, or a texture with a type-specific material and image. COMMON gives a
 * blurred, black, sliced texture. Other types load a named image through GetBGTexture, and CHAR
 * also starts the glow coroutine from GetBGMaterial. A click callback can be set, run by OnClick
 * and cleared by Release.
 */
using UnityEngine;
using System.Collections;
using JalroRio;

public class UIBackgroundControl : MonoBehaviour
{
    public enum EBackground_Type
    {
        //None
        NONE = 0,
        BLACK,
        COMMON,
        CLAN,
        CLAN_WAR,
        CHAR,

        WORLD_MAP,

        SHOP,

        DECK,
        //UNKNOWN
        UNKNOWN,

		COMPOSE_RANDOM,
    }

    private UITexture m_bgTexture;
    private UISprite m_bgSprite;

    private System.Action onClick;

    /// <summary>
    /// Cached lookup. While the cache is null, each access calls GetComponent again, so a missing
    /// component costs a lookup every time.
    /// </summary>
    private UITexture BGTexture
    {
        get
        {
            if (null == m_bgTexture)
            {
                m_bgTexture = GetComponent<UITexture>();
            }
            return m_bgTexture;
        }
    }
    private UISprite BGSprite
    {
        get
        {
            if (null == m_bgSprite)
            {
                m_bgSprite = GetComponent<UISprite>();
            }
            return m_bgSprite;
        }
    }

    public void SetOnClick(System.Action onClick)
    {
        this.onClick = onClick;
    }
    /// <summary>
    /// isScene only matters for types that load an image, where it chooses between the Common_ and
    /// Popup_ textures.
    /// </summary>
    public void SetBackground(EBackground_Type type, bool isScene = true)
    {
        switch (type)
        {
            case EBackground_Type.NONE:
            case EBackground_Type.UNKNOWN:
                {
                    if (null != BGTexture)
                        BGTexture.enabled = false;
                    if (null != BGSprite)
                        BGSprite.enabled = false;
                }
                break;
            case EBackground_Type.BLACK:
                {
                    if (null != BGTexture)
                        BGTexture.enabled = false;
                    if (null != BGSprite)
                    {
                        BGSprite.enabled = true;
                        // The 10-pixel offsets push each edge outward, so the sprite covers the
                        // panel with a margin.
                        SetAnchor(BGSprite, 0.0f, -10, 0.0f, -10, 1.0f, 10, 1.0f, 10);
                    }
                }
                break;
            default:
                {
                    if (null != BGTexture)
                    {
                        // The material is cleared first, and GetBGMaterial sets the new one in
                        // either branch.
                        BGTexture.material = null;
                        StopCoroutine(GlowUpdate());

						if (type == EBackground_Type.COMMON)
						{
							BGTexture.mainTexture = null;

							// The UISprite sits on the same GameObject as the texture. It is
							// destroyed and the cache is cleared so the sprite getter looks it up
							// again.
							UISprite sprite = BGTexture.GetComponent<UISprite>();
							if (null != sprite)
							{
								Destroy(sprite);
								m_bgSprite = null;
							}

							BGTexture.material = GetBGMaterial(type);
							BGTexture.type = UIBasicSprite.Type.Sliced;
							// Sliced with a 10-pixel border on each side.
							BGTexture.border = VVector4.GetVec4(10, 10, 10, 10);

							BGTexture.color = Color.black;
							SetAnchor(BGTexture, 0.0f, -10, 0.0f, -10, 1.0f, 10, 1.0f, 10);

							// BlurUpdate only takes effect if the texture already has a draw call
							// with a dynamic material.
							BlurUpdate();
						}
						else
						{
							BGTexture.material = GetBGMaterial(type);
							// The material is set before GetBGTexture, which inspects
							// BGTexture.material for a Blur name when isScene is false.
							BGTexture.mainTexture = GetBGTexture(type, isScene);
							BGTexture.type = UIBasicSprite.Type.Simple;
							BGTexture.border = Vector4.zero;

							BGTexture.color = Color.white;
							// The image extends 2 pixels past each side. Its relative vertical
							// anchors lie below 0 and above 1, so it also reaches past the panel's
							// bottom and top.
							SetAnchor(BGTexture, 0.0f, -2, -0.3888889f, 0, 1.0f, 2, 1.391667f, 0);
						}

                        BGTexture.enabled = true;
                    }

                    if (null != BGSprite)
                    {
                        BGSprite.enabled = true;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Returns null for every type except COMMON and CHAR. For CHAR it also starts GlowUpdate, but
    /// only while the object is active in the hierarchy, because a coroutine can't start on an
    /// inactive object.
    /// </summary>
    public Material GetBGMaterial(EBackground_Type type)
    {
        Material mat = null;
        switch (type)
        {
            case EBackground_Type.COMMON:
                {
                    mat = Resources.Load<Material>("Material/BackGroundBlur");
                }
                break;
            case EBackground_Type.CHAR:
                {
                    mat = Resources.Load<Material>("Material/BgAvatarManagement");
                    if (gameObject.activeInHierarchy)
                        StartCoroutine(GlowUpdate());
                }
                break;
        }
        return mat;
    }
    /// <summary>
    /// Builds the resource name from a prefix and a base name: CLAN with isScene false gives
    /// Popup_bg_Clan. If that texture isn't found, it retries with isScene true and gets
    /// Common_bg_Clan. It recurses at most once, since the scene path never retries. Types without
    /// a base name return null. Both branches can also restyle BGTexture as a side effect.
    /// </summary>
    public Texture GetBGTexture(EBackground_Type type, bool isScene = true)
    {
        string strTexture = string.Empty;
        switch (type)
        {
            case EBackground_Type.CLAN:
                strTexture = "bg_Clan";
                break;
            case EBackground_Type.CLAN_WAR:
                strTexture = "bg_CVC";
                break;
            case EBackground_Type.CHAR:
                strTexture = "bg_Avatar";
                break;
            case EBackground_Type.WORLD_MAP:
                strTexture = "bg_WorldMap";
                break;
            case EBackground_Type.SHOP:
                strTexture = "bg_Shop";
                break;
            case EBackground_Type.COMPOSE_RANDOM:
                strTexture = "bg_Random_Fusion";
                break;
            case EBackground_Type.DECK:
                strTexture = "bg_Deck";
                break;
            case EBackground_Type.NONE:
            default:
                return null;
        }

        string strPrefix = string.Empty;
        if (isScene.Equals(false))
        {
            strPrefix = "Popup_";
            if (BGTexture.material != null && BGTexture.material.name.Contains("Blur"))
            {
                BGTexture.color = Color.black;
                BGTexture.leftAnchor.relative = -90.0f;
                BGTexture.rightAnchor.relative = 90.0f;

                BGTexture.MakePixelPerfect();
            }
        }
        else
        {
            strPrefix = "Common_";
            // Needs a parent transform. Under a parent whose name contains LevelUp, the texture is
            // tinted black and widened.
            if (this.transform.parent.name.Contains("LevelUp"))
            {
                BGTexture.color = Color.black;
                BGTexture.leftAnchor.relative = -90.0f;
                BGTexture.rightAnchor.relative = 90.0f;

                BGTexture.MakePixelPerfect();
            }
        }

        string strHash = string.Format("{0}{1}", strPrefix, strTexture);
        Texture tex = ResourceLoader.GetPrefab(ResourceLoader.DATA.TEXTURE, strHash) as Texture;
        if (null == tex && isScene.Equals(false))
        {
            return GetBGTexture(type);
        }
        return tex;
    }
    /// <summary>
    /// Anchors to the widget's own panel, else to the nearest UIPanel above it, else uses the
    /// SetAnchor overload that takes no target.
    /// </summary>
    private void SetAnchor(UIWidget uitarget, float left, int leftOffset, float bottom, int bottomOffset, float right, int rightOffset, float top, int topOffset)
    {
        if (null == uitarget)
        {
            return;
        }

        UIPanel panel = uitarget.panel;
        if (null != panel)
        {
            uitarget.SetAnchor(panel.gameObject, left, leftOffset, bottom, bottomOffset, right, rightOffset, top, topOffset);
        }
        else
        {
            panel = uitarget.gameObject.GetComponentInParent<UIPanel>();
            if (null != panel)
            {
                uitarget.SetAnchor(panel.gameObject, left, leftOffset, bottom, bottomOffset, right, rightOffset, top, topOffset);
            }
            else
            {
                uitarget.SetAnchor(left, leftOffset, bottom, bottomOffset, right, rightOffset, top, topOffset);
            }
        }
    }

    public void OnClick()
    {
        if (null != onClick)
        {
            onClick();
        }
    }

    /// <summary>
    /// Moves _Glow between about 1 and 1.3 at 0.1 per second, so one sweep takes about 3 seconds.
    /// It starts at 1 with isUp false, steps just below 1 and then turns upward. Frames without a
    /// draw call or dynamic material are skipped, and the loop ends once the object leaves the
    /// active hierarchy.
    /// </summary>
    IEnumerator GlowUpdate()
    {
        float minrange = 1;
        float maxrange = 1.3f;
        float range = minrange;
        bool isUp = false;
        float speed = 0.1f;
        while (gameObject.activeInHierarchy)
        {
            if (null != BGTexture && null != BGTexture.drawCall && null != BGTexture.drawCall.dynamicMaterial)
            {
                if (range < minrange)
                    isUp = true;
                if (range > maxrange)
                    isUp = false;

                if (isUp)
                    range += Time.deltaTime * speed;
                else
                    range -= Time.deltaTime * speed;

                BGTexture.drawCall.dynamicMaterial.SetFloat("_Glow", range);
            }
            yield return null;
        }
    }
    /// <summary>
    /// Sets _Size to 10 once; unlike the glow, nothing keeps updating it.
    /// </summary>
    void BlurUpdate()
    {
        float size = 10;
        if (null != BGTexture && null != BGTexture.drawCall && null != BGTexture.drawCall.dynamicMaterial)
        {
            BGTexture.drawCall.dynamicMaterial.SetFloat("_Size", size);
        }
    }

    /// <summary>
    /// Drops the click callback, so OnClick does nothing until SetOnClick is called again.
    /// </summary>
    public void Release()
    {
        onClick = null;
    }
}
