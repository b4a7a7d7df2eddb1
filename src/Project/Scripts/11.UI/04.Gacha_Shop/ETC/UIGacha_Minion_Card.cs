/*
 * Drives one gacha card. A tap flips it with a 0.33-second Y rotation tween, and when the flip
 * ends it shows its glow effects and calls the callback given to SetData. FrontInit must run
 * before SetData. SetData fills the UIMinionInfo that FrontInit found under the card's "Front"
 * child, and uses the unit's rarity both to choose the lit rarity effect and to pick the card
 * mesh's texture from the manager's rarityFrames. Under a parent whose name contains "Package", a
 * flipped card instead toggles between a fixed zoomed-in spot and oriposition, and reports zoom-in
 * through the second callback.
 */
using UnityEngine;
using System.Collections.Generic;
using JalroRio;
using Global;
using UICard;

public class UIGacha_Minion_Card : MonoBehaviour
{
    public UIGacha_Direction.GachaType CardType;

    [HideInInspector]
    public GameObject CardObject;
    public GameObject FxRotation;
    public GameObject FxCardHikari;
    public GameObject FxCardBack;
    public GameObject FxTail;
    public List<GameObject> m_fxRarity = null;

    UIMinionInfo m_minionInfo;
    ParticleSystem FxBackLight;

    UIButton cardTouch;

    [HideInInspector]
    public bool isRot { get; set; }

    public bool isTouch { get; set; }

    System.Action onDelRotateFinish;
    System.Action<UIGacha_Minion_Card> onZoomInAction;

    BoxCollider boxcollider;

    public Vector3 oriposition;
    /// <summary>
    /// Creates an empty list on first read when none was assigned, so SetRarityEffect can loop over
    /// it without a null check.
    /// </summary>
    public List<GameObject> FxRarity
    {
        get
        {
            if (m_fxRarity == null)
                m_fxRarity = new List<GameObject>();
            return m_fxRarity;
        }
    }

    void OnEnable()
    {
        // The null check means the button wiring and the flag reset happen only on the first
        // enable; later re-enables keep the current isTouch and isRot.
        if (cardTouch == null)
        {
            cardTouch = GetComponent<UIButton>();
            cardTouch.onClick.Clear();
            cardTouch.onClick.Add(new EventDelegate(OnClicked_Rotation));
            isTouch = false;
            isRot = false;
            cardTouch.tweenTarget = null;
        }
        if (boxcollider == null)
        {
            boxcollider = GetComponent<BoxCollider>();
        }
    }

    /// <summary>
    /// Deactivates every rarity effect, then activates only the one at index rarity. An index
    /// outside 0..Count-1, such as the -1 passed when a flip starts, leaves all of them off.
    /// </summary>
    void SetRarityEffect(int rarity)
    {
        for (int i = 0; i < FxRarity.Count; ++i)
        {
            if (FxRarity[i] != null)
                FxRarity[i].SetActive(false);
        }
        if ((0 <= rarity) && (rarity < FxRarity.Count) && FxRarity[rarity] != null)
            FxRarity[rarity].SetActive(true);
    }

    public void SetData(int unitIdx, int count, System.Action delRotateFinish, System.Action<UIGacha_Minion_Card> cardzoomin)
    {
        m_minionInfo.SetData(unitIdx, false, 1);
        m_minionInfo.SetData_Count(count);
        SetRarityEffect(m_minionInfo.UnitData.rarity);
        // Rarity is also used as an index into rarityFrames, so every rarity value a unit can have
        // needs a texture at that position.
        CardObject.GetComponent<Renderer>().material.SetTexture("_MainTex", UIGachaShop_Manager.instance.rarityFrames[(int)m_minionInfo.UnitData.rarity]);
        onDelRotateFinish = delRotateFinish;
        onZoomInAction = cardzoomin;
    }

    public void FrontInit()
    {
        m_minionInfo = UITool.FindComponent<UIMinionInfo>(CardObject, "Front");
        FxBackLight = CardObject.transform.FindChild("Front/backlight").GetComponent<ParticleSystem>();

        // The backlight particle starts hidden, and OnReset hides it again.
        FxBackLight.gameObject.SetActive(false);
    }

    public Vector3 GetLocalPosition
    {
        get
        {
            return CardObject.transform.localPosition;
        }
    }

    public void Set_Position(Vector3 pos)
    {
        CardObject.transform.localPosition = pos;
    }

    public void Set_Rotation(Vector3 euler)
    {
        CardObject.transform.rotation = Quaternion.Euler(euler);
    }

    public void Set_Scale(Vector3 scale)
    {
        CardObject.transform.localScale = scale;
    }

    public void AllDisable()
    {
        gameObject.SetActive(false);
        CardObject.SetActive(false);
        FxRotation.SetActive(false);
        FxCardHikari.SetActive(false);
        FxCardBack.SetActive(false);
        FxTail.SetActive(false);
    }

    public void OnClicked_Rotation()
    {
        // A flip happens only while isTouch is true. It clears isTouch at once, so further taps
        // during the tween fall through to the zoom branch below.
        if (isTouch)
        {
            isTouch = false;
            LeanTween.rotateY(gameObject, 180f, 0.33f)
                .setEase(LeanTweenType.easeInOutBack).setOnComplete(Rotation_Finished);

            // 0.16 seconds is about half of the 0.33-second tween, when the card is near 90
            // degrees, so the rotation effect appears mid-flip.
            Invoke("Rotation_Half", 0.16f);
            SoundManager.PlaySFX("FX_Card_Open");
            SetRarityEffect(-1);
        }
        else if (transform.parent.name.Contains("Package"))
        {
            if (!isTouch)
            {
                var eulerangle = transform.localRotation.eulerAngles;
                // Zooming is allowed only on a card that has finished flipping, whose local Y
                // angle is 180 degrees.
                if (Mathf.Approximately(eulerangle.y, 180f))
                {
                    if (!isZoomIn)
                    {
                        ZoomInCard();
                    }
                    else if (isZoomIn)
                    {
                        ZoomOutCard();
                    }
                }
            }
        }
    }

    bool isZoomIn = false;
    void ZoomInCard()
    {
        isZoomIn = true;
        // Cancelling stops every tween on this object, including the floating loop from
        // ResetPingPong, before the card moves to the fixed zoom position.
        LeanTween.cancel(gameObject);
        LeanTween.moveLocal(gameObject, VVector3.GetVec3(-11f, 11300f, -13488f), 0.2f).setEase(LeanTweenType.easeInOutBack);
        if (onZoomInAction != null)
        {
            onZoomInAction(this);
        }
    }

    /// <summary>
    /// isZoomIn stays true until the move back to oriposition completes; only then does
    /// ResetPingPong clear it and restart the float.
    /// </summary>
    public void ZoomOutCard()
    {
        LeanTween.moveLocal(gameObject, oriposition, 0.2f).setEase(LeanTweenType.easeInOutBack).setOnComplete(() =>
            {
                ResetPingPong();
            });
    }

    private void ResetPingPong()
    {
        isZoomIn = false;
        // Loops the card between its current local Y and 10 units higher, taking one second each
        // way.
        LeanTween.moveLocalY(gameObject, transform.localPosition.y + 10f, 1f).setLoopPingPong();
    }

    void Rotation_Half()
    {
        // Reparenting to the card's parent stops the rotation effect from turning with the card
        // for the rest of the flip.
        FxRotation.transform.parent = transform.parent.transform;
        FxRotation.SetActive(true);
    }

    void Rotation_Finished()
    {
        // Deactivating and then reactivating FxCardBack restarts it even if it was already active.
        FxCardBack.SetActive(false);
        FxCardBack.SetActive(true);
        FxCardHikari.SetActive(true);
        isRot = true;
        if (onDelRotateFinish != null)
        {
            onDelRotateFinish();
        }
    }

    public void OnRelease()
    {

    }
    /// <summary>
    /// Returns the card to its unflipped state, in which a tap does not flip it, and hides the flip
    /// effects. FxTail, the rarity effects and isZoomIn are left as they are.
    /// </summary>
    public void OnReset()
    {
        isTouch = false;
        isRot = false;
        if (FxBackLight != null)
        {
            FxBackLight.gameObject.SetActive(false);
        }
        FxRotation.SetActive(false);
        FxCardHikari.SetActive(false);
        FxCardBack.SetActive(false);
    }

}
