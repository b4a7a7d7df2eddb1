/*
 * Runs the gacha card-summon presentation: it loads and attaches effect objects once, then plays
 * either a single-card sequence or an eleven-card package sequence. Init starts LoadEffect, which
 * builds the effect instances, the single card and the eleven cloned package cards, and caches the
 * directional light; IsLoading stays true until that finishes. Set_Data picks the type from the
 * item count and calls Play_SingleCard or Play_PackageCard, which reset the scene and start the
 * "Gacha SingleDirection" animation. Next_Show, OneCardUp, OnFadeIn and OneCardDown then raise the
 * cards, fade, swap backgrounds and drop the cards into place. MoveFinished and
 * OnDelCardRotateFinish report progress to UIGachaShop_Manager as CardOpenWait and CardOpenFinish
 * events.
 */
using Facebook.Unity;
using JalroRio;
using SmartLocalization;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIGacha_Direction : UIGacha_Base
{
    /// <summary>
    /// Ordered stages advanced one at a time by Next_Show. Only IDLE through FxUP have a case in
    /// Play, so the card stages do nothing when reached that way.
    /// </summary>
    public enum DirectionStep
    {
        IDLE,
        BOOKANI,
        FxONBOOK,
        OPEN,
        FxUP,
        ONECARD_UP,
        ONECARD_DOWN,
        MULTICARD_UP,
        MULTICARD_DOWN
    }

    /// <summary>
    /// Chooses which card branch every movement method takes. Set_Data sets it from the item count,
    /// and the Play_ methods set it again.
    /// </summary>
    public enum GachaType
    {
        SINGLETYPE,
        PACKAGETYPE
    }

    /// <summary>
    /// Used as the capacity of the package list, the number of cloned cards, the item count
    /// Set_Data accepts for a package, and the number of finished rotations that ends a package.
    /// </summary>
    private const int PackageMaxCount = 11;

    /// <summary>
    /// Counts package cards whose open rotation has finished. Reset sets it back to zero, and
    /// OnDelCardRotateFinish compares it with PackageMaxCount.
    /// </summary>
    private int m_rotCount;

    /// <summary>
    /// Intensity given to the directional light while the cards come down. Reset restores the
    /// cached base value.
    /// </summary>
    private const float kDirectionLightCardValue = 3.0f;

    private Light m_lightDirection;

    /// <summary>
    /// Intensity the light had when LoadEffect first found it. Reset writes it back.
    /// </summary>
    private float m_lightDictionBaseValue;

    /// <summary>
    /// Package card currently zoomed in. RotationCard_ZoomIn zooms it out before replacing it.
    /// </summary>
    public UIGacha_Minion_Card ZoomInPackageCard; //? 줌인 된 카드

    /// <summary>
    /// The two backgrounds swap in SwitchBG. Start and Reset show the down one and hide the up one.
    /// </summary>
    private GameObject gacha_bg_up;
    private GameObject gacha_bg_down;
    /// <summary>
    /// Effect shown behind the cards after the fade. It stays hidden in the idle state.
    /// </summary>
    private GameObject fxCardBackground;

    private NguiAnim m_panelCharacter;

    /// <summary>
    /// Read by every method that branches between one card and eleven.
    /// </summary>
    public GachaType gachaType;

    /// <summary>
    /// Current presentation stage. Reset sets it to IDLE, and Next_Show increments it before
    /// calling Play.
    /// </summary>
    public DirectionStep thisStep;

    /// <summary>
    /// Lower and upper bounds of the random rise time in OneCardUp. With the defaults each card
    /// rises over 1.2 to 1.7 seconds.
    /// </summary>
    [Range(1f, 1.5f)]
    public float upTimeMin = 1.2f;

    [Range(1.5f, 2.5f)]
    public float upTimeMax = 1.7f;

    /// <summary>
    /// Duration of the camera tilt to -50 degrees in the FxUP stage.
    /// </summary>
    [Range(2f, 3f)]
    public float upCameraTime = 2.4f;

    [Range(-40f, -70f)]
    public float upRadius = -40f;

    /// <summary>
    /// Length of the fade-in. OnFadeIn also derives the fade-out callback time and the background
    /// swap from it.
    /// </summary>
    [Range(0f, 2f)]
    public float fadeInTime = 0.3f;

    /// <summary>
    /// True while LoadEffect is running. It is set back to false only after the last yield.
    /// </summary>
    public bool IsLoading { get; set; }

    /// <summary>
    /// Lets Init start LoadEffect only once per component lifetime.
    /// </summary>
    private bool isInit;

    public Vector3 FxUpPosition = VVector3.GetVec3(0, -2200, -4000);

    /// <summary>
    /// Forwards to the manager's singleton, so it can be null if no manager exists.
    /// </summary>
    public UIGachaShop_Manager Manager { get { return UIGachaShop_Manager.instance; } }

    /// <summary>
    /// Looks up the scene children that later methods use without null checks. If a path is
    /// missing, FindChild returns null and the .gameObject access throws here.
    /// </summary>
    private void Awake()
    {
        gacha_bg_up = transform.FindChild("gacha_back/gacha_bg_up").gameObject;
        gacha_bg_down = transform.FindChild("gacha_back/gacha_bg_down").gameObject;
        
        m_panelCharacter = UITool.FindComponent<NguiAnim>(this, "character/Anim");
    }

    /// <summary>
    /// Hides the up background so only the down one shows at the start.
    /// </summary>
    private void Start()
    {
        gacha_bg_up.SetActive(false);
    }

    /// <summary>
    /// Parents an effect and places it in the parent's local space. Setting transform.parent keeps
    /// the world pose, so the local position, rotation and scale are overwritten afterwards to get
    /// exactly the values given. A null object is ignored, a null parent leaves the current parent,
    /// and an empty layer name leaves the layers unchanged.
    /// </summary>
    private void SetTransform(GameObject effObj, Transform trParent, Vector3 pos, Quaternion rot, Vector3 scale, string layerName = "")
    {
        if (effObj == null)
            return;

        if (trParent != null)
            effObj.transform.parent = trParent;
        effObj.transform.localPosition = pos;
        effObj.transform.localRotation = rot;
        effObj.transform.localScale = scale;
        // Applies the layer to the whole hierarchy, so child particle objects render on the same
        // layer as the root.
        if(!string.IsNullOrEmpty(layerName))
            GlobalFunction.RecursiveSetLayer(effObj.transform, LayerMask.NameToLayer(layerName));
    }

    /// <summary>
    /// Starts the effect loading only on the first call. Callers should wait for IsLoading to be
    /// false before playing a sequence.
    /// </summary>
    public void Init()
    {
        if (isInit.Equals(false))
        {
            StartCoroutine(LoadEffect());
            isInit = true;
        }
    }

    /// <summary>
    /// Each effect is taken from PatchManager when it has the key, and otherwise from
    /// ResourceLoader. The result is then attached under a parent with the "Gacha" layer, and the
    /// coroutine yields a frame before the next effect so the loading is spread across frames.
    /// </summary>
    IEnumerator LoadEffect()
    {
        IsLoading = true;

        // Parent for the scene-wide effects. It is looked up once and reused by the first three
        // effects.
        Transform fxTrs = transform.FindChild("FX");

        //? 배경 이펙트
        if(FxBackGround == null)
        {
            var effName = "FX_gacha_background";
            GameObject effObj = null;
            if (PatchManager.Instance.isContainKey(effName))
            {
                effObj = PatchManager.Instance.Load_File_Sync_Inst<GameObject>(effName);
                if (effObj != null)
                {
                    effObj.name = effName;
                    // In the Windows editor, patched effects get a ReApplyShaders component unless
                    // they already have one.
                    if (Application.platform == RuntimePlatform.WindowsEditor && effObj.GetComponent<ReApplyShaders>() == null)
                        effObj.AddComponent<ReApplyShaders>();
                }
            }
            else
            {
                effObj = ResourceLoader.GetInstance(ResourceLoader.DATA.EFFECT, effName);
            }
            SetTransform(effObj, fxTrs, VVector3.GetVec3(0, -2281.0f, 1326.0f), Quaternion.identity, Vector3.one, "Gacha");
            // Kept so later calls skip this block and the Play and Reset methods can toggle it.
            FxBackGround = effObj;
            yield return null;
        }

        //? 도서관 펑!
        if (FxUp == null)
        {
            var effName = "FX_gacha_up";
            GameObject effObj = null;
            if (PatchManager.Instance.isContainKey(effName))
            {
                effObj = PatchManager.Instance.Load_File_Sync_Inst<GameObject>(effName);
                if (effObj != null)
                {
                    effObj.name = effName;
                    if (Application.platform == RuntimePlatform.WindowsEditor && effObj.GetComponent<ReApplyShaders>() == null)
                        effObj.AddComponent<ReApplyShaders>();
                }
            }
            else
            {
                effObj = ResourceLoader.GetInstance(ResourceLoader.DATA.EFFECT, effName);
            }
            SetTransform(effObj, fxTrs, VVector3.GetVec3(0, -2200, -4000), Quaternion.identity, Vector3.one, "Gacha");
            FxUp = effObj;
            yield return null;
        }

        //? 소환카드배경
        {
            var effName = "FX_gacha_card_background";
            GameObject effObj = null;
            if (PatchManager.Instance.isContainKey(effName))
            {
                effObj = PatchManager.Instance.Load_File_Sync_Inst<GameObject>(effName);
                if (effObj != null && Application.platform == RuntimePlatform.WindowsEditor && effObj.GetComponent<ReApplyShaders>() == null)
                    effObj.AddComponent<ReApplyShaders>();
            }
            else
            {
                effObj = ResourceLoader.GetInstance(ResourceLoader.DATA.EFFECT, effName);
            }
            effObj.name = effName;
            SetTransform(effObj, fxTrs.transform, VVector3.GetVec3(0, 11405, -16232), Quaternion.identity, Vector3.one, "Gacha");
            fxCardBackground = effObj;
            yield return null;
        }
        

        // The rising effect and the card background start hidden. Play and OnFadeOut turn them on
        // at their stages.
        if (FxUp != null)
            FxUp.SetActive(false);
        if(fxCardBackground != null)
            fxCardBackground.SetActive(false);

        //? 단일 카드
        if(SingleCardData == null)
        {
            // The same child is looked up twice: once for the card component and once for the
            // object that the tweens move.
            SingleCardData = transform.FindChild("Single Card/Card").GetComponent<UIGacha_Minion_Card>();

            SingleCardData.CardObject = transform.FindChild("Single Card/Card").gameObject;

            //? 싱글 카드 로테이션
            {
                var effName = "FX_gacha_single_rotation";
                GameObject effObj = null;
                if (PatchManager.Instance.isContainKey(effName))
                {
                    effObj = PatchManager.Instance.Load_File_Sync_Inst<GameObject>(effName);
                    if (effObj != null && Application.platform == RuntimePlatform.WindowsEditor && effObj.GetComponent<ReApplyShaders>() == null)
                        effObj.AddComponent<ReApplyShaders>();
                }
                else
                {
                    effObj = ResourceLoader.GetInstance(ResourceLoader.DATA.EFFECT, effName);
                }
                // The name is set after either loading path.
                effObj.name = effName;
                SetTransform(effObj, SingleCardData.transform, VVector3.GetVec3(0, 0.02f, 0), Quaternion.identity, Vector3.one, "Gacha");
                SingleCardData.FxRotation = effObj;
                yield return null;
            }

            //? 싱글 카드 빛 연출
            {
                var effName = "FX_gacha_single_card_Hikari";
                GameObject effObj = null;
                if (PatchManager.Instance.isContainKey(effName))
                {
                    effObj = PatchManager.Instance.Load_File_Sync_Inst<GameObject>(effName);
                    if (effObj != null && Application.platform == RuntimePlatform.WindowsEditor && effObj.GetComponent<ReApplyShaders>() == null)
                        effObj.AddComponent<ReApplyShaders>();
                }
                else
                {
                    effObj = ResourceLoader.GetInstance(ResourceLoader.DATA.EFFECT, effName);
                }
                effObj.name = effName;
                SetTransform(effObj, SingleCardData.transform, VVector3.GetVec3(0, 0, 0.001f), Quaternion.Euler(90.0f, 0.0f, 0.0f), VVector3.GetVec3(2.58f, 1, 2.66f), "Gacha");
                SingleCardData.FxCardHikari = effObj;
                yield return null;
            }

            //? 싱글 카드 뒷면
            {
                var effName = "FX_gacha_single_cardback";
                GameObject effObj = null;
                if (PatchManager.Instance.isContainKey(effName))
                {
                    effObj = PatchManager.Instance.Load_File_Sync_Inst<GameObject>(effName);
                    if (effObj != null && Application.platform == RuntimePlatform.WindowsEditor && effObj.GetComponent<ReApplyShaders>() == null)
                        effObj.AddComponent<ReApplyShaders>();
                }
                else
                {
                    effObj = ResourceLoader.GetInstance(ResourceLoader.DATA.EFFECT, effName);
                }
                effObj.name = effName;
                SetTransform(effObj, SingleCardData.transform, VVector3.GetVec3(0, 0.01f, 0), Quaternion.identity, Vector3.one, "Gacha");
                SingleCardData.FxCardBack = effObj;
                yield return null;
            }

            //? 싱글 카드 꼬리
            {
                var effName = "FX_card_gacha_tail";
                GameObject effObj = null;
                if (PatchManager.Instance.isContainKey(effName))
                {
                    effObj = PatchManager.Instance.Load_File_Sync_Inst<GameObject>(effName);
                    if (effObj != null && Application.platform == RuntimePlatform.WindowsEditor && effObj.GetComponent<ReApplyShaders>() == null)
                        effObj.AddComponent<ReApplyShaders>();
                }
                else
                {
                    effObj = ResourceLoader.GetInstance(ResourceLoader.DATA.EFFECT, effName);
                }
                effObj.name = effName;
                SetTransform(effObj, SingleCardData.transform, Vector3.zero, Quaternion.identity, Vector3.one, "Gacha");
                SingleCardData.FxTail = effObj;
                yield return null;
            }

            //? 싱글 카드 레어도 이펙트
            SingleCardData.FxRarity.Add(null);
            SingleCardData.FxRarity.Add(null);

            //? 슈퍼레어
            {
                var effName = "FX_card_backlight_hero";
                GameObject effObj = null;
                if (PatchManager.Instance.isContainKey(effName))
                {
                    effObj = PatchManager.Instance.Load_File_Sync_Inst<GameObject>(effName);
                    if (effObj != null && Application.platform == RuntimePlatform.WindowsEditor && effObj.GetComponent<ReApplyShaders>() == null)
                        effObj.AddComponent<ReApplyShaders>();
                }
                else
                {
                    effObj = ResourceLoader.GetInstance(ResourceLoader.DATA.EFFECT, effName);
                }
                effObj.name = effName;
                SetTransform(effObj, SingleCardData.transform, Vector3.zero, Quaternion.identity, Vector3.one, "Gacha");
                SingleCardData.FxRarity.Add(effObj);
                yield return null;
            }

            //? 울트라레어
            {
                var effName = "FX_card_backlight_legend";
                GameObject effObj = null;
                if (PatchManager.Instance.isContainKey(effName))
                {
                    effObj = PatchManager.Instance.Load_File_Sync_Inst<GameObject>(effName);
                    if (effObj != null && Application.platform == RuntimePlatform.WindowsEditor && effObj.GetComponent<ReApplyShaders>() == null)
                        effObj.AddComponent<ReApplyShaders>();
                }
                else
                {
                    effObj = ResourceLoader.GetInstance(ResourceLoader.DATA.EFFECT, effName);
                }
                effObj.name = effName;
                SetTransform(effObj, SingleCardData.transform, Vector3.zero, Quaternion.identity, Vector3.one, "Gacha");
                SingleCardData.FxRarity.Add(effObj);
                yield return null;
            }

            // Prepares the front side and then hides every part, leaving the card invisible until
            // OneCardUp turns it on.
            SingleCardData.FrontInit();
            SingleCardData.AllDisable();

            // Releases assets that are no longer referenced after the synchronous loads.
            Resources.UnloadUnusedAssets();
        }

        //? 패키지 카드 init
        if (PackageCardData == null)
        {
            // Sized to PackageMaxCount because exactly that many clones are added below.
            PackageCardData = new List<UIGacha_Minion_Card>(PackageMaxCount);

            Transform parent = transform.FindChild("Package Card").transform;
            // Template card. Effects are attached to it once, and the template is then cloned. It
            // is deactivated first, so the clones start inactive and the template itself is never
            // shown or added to the list.
            GameObject packagecard = transform.FindChild("Package Card/Card").gameObject;

            packagecard.SetActive(false);

            //? 패키지 카드 로테이션
            {
                var effName = "FX_gacha_package_rotation";
                GameObject effObj = null;
                if (PatchManager.Instance.isContainKey(effName))
                {
                    effObj = PatchManager.Instance.Load_File_Sync_Inst<GameObject>(effName);
                    if (effObj != null && Application.platform == RuntimePlatform.WindowsEditor && effObj.GetComponent<ReApplyShaders>() == null)
                        effObj.AddComponent<ReApplyShaders>();
                }
                else
                {
                    effObj = ResourceLoader.GetInstance(ResourceLoader.DATA.EFFECT, effName);
                }
                // The name matters: each clone finds its copy of this effect by this exact string.
                effObj.name = effName;
                SetTransform(effObj, packagecard.transform, VVector3.GetVec3(0, 0.02f, 0), Quaternion.identity, Vector3.one, "Gacha");
                yield return null;
            }

            //? 패키지 카드 반짝임
            {
                var effName = "FX_gacha_package_card_Hikari";
                GameObject effObj = null;
                if (PatchManager.Instance.isContainKey(effName))
                {
                    effObj = PatchManager.Instance.Load_File_Sync_Inst<GameObject>(effName);
                    if (effObj != null && Application.platform == RuntimePlatform.WindowsEditor && effObj.GetComponent<ReApplyShaders>() == null)
                        effObj.AddComponent<ReApplyShaders>();
                }
                else
                {
                    effObj = ResourceLoader.GetInstance(ResourceLoader.DATA.EFFECT, effName);
                }
                effObj.name = effName;
                SetTransform(effObj, packagecard.transform, Vector3.zero, Quaternion.Euler(90.0f, 0.0f, 0.0f), Vector3.one, "Gacha");
                yield return null;
            }

            //? 패키지 카드 뒷면
            {
                var effName = "FX_gacha_package_cardback";
                GameObject effObj = null;
                if (PatchManager.Instance.isContainKey(effName))
                {
                    effObj = PatchManager.Instance.Load_File_Sync_Inst<GameObject>(effName);
                    if (effObj != null && Application.platform == RuntimePlatform.WindowsEditor && effObj.GetComponent<ReApplyShaders>() == null)
                        effObj.AddComponent<ReApplyShaders>();
                }
                else
                {
                    effObj = ResourceLoader.GetInstance(ResourceLoader.DATA.EFFECT, effName);
                }
                effObj.name = effName;
                SetTransform(effObj, packagecard.transform, VVector3.GetVec3(0, 0.01f, 0), Quaternion.identity, Vector3.one, "Gacha");
                yield return null;
            }

            //? 패키지 카드 꼬리
            {
                var effName = "FX_card_gacha_tail";
                GameObject effObj = null;
                if (PatchManager.Instance.isContainKey(effName))
                {
                    effObj = PatchManager.Instance.Load_File_Sync_Inst<GameObject>(effName);
                    if (effObj != null && Application.platform == RuntimePlatform.WindowsEditor && effObj.GetComponent<ReApplyShaders>() == null)
                        effObj.AddComponent<ReApplyShaders>();
                }
                else
                {
                    effObj = ResourceLoader.GetInstance(ResourceLoader.DATA.EFFECT, effName);
                }
                effObj.name = effName;
                SetTransform(effObj, packagecard.transform, Vector3.zero, Quaternion.identity, Vector3.one, "Gacha");
                yield return null;
            }

            //? 슈퍼레어
            {
                var effName = "FX_card_backlight_hero";
                GameObject effObj = null;
                if (PatchManager.Instance.isContainKey(effName))
                {
                    effObj = PatchManager.Instance.Load_File_Sync_Inst<GameObject>(effName);
                    if (effObj != null && Application.platform == RuntimePlatform.WindowsEditor && effObj.GetComponent<ReApplyShaders>() == null)
                        effObj.AddComponent<ReApplyShaders>();
                }
                else
                {
                    effObj = ResourceLoader.GetInstance(ResourceLoader.DATA.EFFECT, effName);
                }
                effObj.name = effName;
                SetTransform(effObj, packagecard.transform, Vector3.zero, Quaternion.identity, Vector3.one, "Gacha");
                yield return null;
            }

            //? 울트라레어
            {
                var effName = "FX_card_backlight_legend";
                GameObject effObj = null;
                if (PatchManager.Instance.isContainKey(effName))
                {
                    effObj = PatchManager.Instance.Load_File_Sync_Inst<GameObject>(effName);
                    if (effObj != null && Application.platform == RuntimePlatform.WindowsEditor && effObj.GetComponent<ReApplyShaders>() == null)
                        effObj.AddComponent<ReApplyShaders>();
                }
                else
                {
                    effObj = ResourceLoader.GetInstance(ResourceLoader.DATA.EFFECT, effName);
                }
                effObj.name = effName;
                SetTransform(effObj, packagecard.transform, Vector3.zero, Quaternion.identity, Vector3.one, "Gacha");
                yield return null;
            }

            // Builds eleven cards from the template. Each clone copies the template's local
            // position, world rotation and local scale. It then finds its own copies of the
            // effects by name and fills FxRarity in the same layout as the single card: null,
            // null, hero, legend.
            for (int i = 0; i < PackageMaxCount; i++)
            {
                GameObject item = Instantiate(packagecard, parent) as GameObject;
                item.name = "Card";
                item.transform.localPosition = packagecard.transform.localPosition;
                item.transform.rotation = packagecard.transform.rotation;
                item.transform.localScale = packagecard.transform.localScale;
                var data = item.GetComponent<UIGacha_Minion_Card>();
                data.CardObject = item;
                data.FxRotation = data.CardObject.transform.FindChild("FX_gacha_package_rotation").gameObject;
                data.FxCardHikari = data.CardObject.transform.FindChild("FX_gacha_package_card_Hikari").gameObject;
                // The package Hikari effect is loaded with unit scale, so each clone gives it a
                // smaller footprint (1.4 by 1.43) than the single card's 2.58 by 2.66.
                data.FxCardHikari.transform.localPosition = VVector3.GetVec3(0, 0, 0.001f);
                data.FxCardHikari.transform.localScale = VVector3.GetVec3(1.4f, 1, 1.43f);
                data.FxCardBack = data.CardObject.transform.FindChild("FX_gacha_package_cardback").gameObject;
                data.FxTail = data.CardObject.transform.FindChild("FX_card_gacha_tail").gameObject;

                //? 레어도 이펙트
                data.FxRarity.Add(null);
                data.FxRarity.Add(null);
                data.FxRarity.Add(UITool.FindGameObject(data.CardObject, "FX_card_backlight_hero"));
                data.FxRarity.Add(UITool.FindGameObject(data.CardObject, "FX_card_backlight_legend"));

                data.FrontInit();
                data.AllDisable();
                PackageCardData.Add(data);
            }

            Resources.UnloadUnusedAssets();
        }

        //? 카드 Light Init
        {
            // Creates the light group from Resources only when no child of that name exists yet,
            // so repeated runs do not duplicate it.
            if (transform.FindChild("Gacha LightGroup") == null)
            {
                var asset = Resources.Load("UI/Gacha LightGroup") as GameObject;
                asset = Instantiate(asset) as GameObject;
                asset.name = "Gacha LightGroup";
                asset.transform.parent = transform;
                Resources.UnloadUnusedAssets();
            }

            // Caches the light and its starting intensity once. OneCardDown raises the intensity
            // and Reset restores it.
            if (m_lightDirection == null && transform.FindChild("Directional light") != null)
            {
                m_lightDirection = transform.FindChild("Directional light").GetComponent<Light>();
                m_lightDictionBaseValue = m_lightDirection.intensity;
            }
        }

        // One last frame before clearing IsLoading.
        yield return null;

        IsLoading = false;
    }

    /// <summary>
    /// Each time the object is enabled, stage, camera, cards, lights and backgrounds return to
    /// idle.
    /// </summary>
    private void OnEnable()
    {
        Reset();
    }

    /// <summary>
    /// Applies the visuals of the current stage. FxONBOOK and the card stages have no action here.
    /// The cards move through OneCardUp and OneCardDown instead.
    /// </summary>
    private void Play()
    {
        switch (thisStep)
        {
            case DirectionStep.IDLE:
                if (m_panelCharacter != null)
                    m_panelCharacter.PlayForwardLastFrame();
                if (CharacterAnimation != null)
                    CharacterAnimation.Play("sei_idle");
                if (FxBackGround != null)
                    FxBackGround.SetActive(true);
                if (fxCardBackground != null)
                    fxCardBackground.SetActive(false);
                break;
            case DirectionStep.BOOKANI:
                SoundManager.PlaySFX("FX_Card_UP");
                break;
            case DirectionStep.FxONBOOK:
                break;
            case DirectionStep.OPEN:
                if (m_panelCharacter != null)
                    m_panelCharacter.PlayReverse();
                if (CharacterAnimation != null)
                    CharacterAnimation.Play("sei_open");
                break;

            // Shows the rising effect and tilts the camera to -50 degrees on X over upCameraTime,
            // 2.4 seconds by default.
            case DirectionStep.FxUP:
                if (FxUp != null)
                    FxUp.SetActive(true);
                if (GachaCamera != null)
                {
                    LeanTween.rotateX(GachaCamera.gameObject, -50, upCameraTime).setEase(LeanTweenType.easeInOutQuint);
                }
                break;
        }
    }

    /// <summary>
    /// Sends the cards upward. The single card starts rotated to -25 degrees on Y and rises to
    /// local Y 23300. Each package card gets its own random X between -800 and 999 and a random Z
    /// tilt between -50 and 49, starts at Y -2277 and Z -4876, and rises over its own random time.
    /// This staggers the eleven cards.
    /// </summary>
    private void OneCardUp()
    {
        // 카드 init 바꿔준다.
        if (gachaType == GachaType.SINGLETYPE)
        {
            SingleCardData.CardObject.SetActive(true);
            SingleCardData.Set_Rotation(VVector3.GetVec3(-90, -25, 0));

            float upTime = UnityEngine.Random.Range(upTimeMin, upTimeMax);
            LeanTween.moveLocalY(SingleCardData.CardObject, 23300, upTime).setEase(LeanTweenType.easeInCubic);

            SingleCardData.FxTail.SetActive(true);
        }
        else if (gachaType == GachaType.PACKAGETYPE)
        {
            if (PackageCardData != null)
            {
                for (int i = 0; i < PackageCardData.Count; i++)
                {
                    var rotZ = UnityEngine.Random.Range(-50, 50);
                    var posX = UnityEngine.Random.Range(-800, 1000);
                    var upTime = UnityEngine.Random.Range(upTimeMin, upTimeMax);
                    PackageCardData[i].Set_Position(VVector3.GetVec3(posX, -2277, -4876));
                    PackageCardData[i].Set_Rotation(VVector3.GetVec3(-90, rotZ, 0));
                    PackageCardData[i].CardObject.SetActive(true);
                    PackageCardData[i].FxTail.SetActive(true);
                    LeanTween.moveLocalY(PackageCardData[i].CardObject, 23300, upTime).setEase(LeanTweenType.easeInCubic);
                }
            }
        }
    }

    /// <summary>
    /// Runs the fade only when a fade texture exists. With the default 0.3 seconds, SwitchBG runs
    /// at 0.3, OnFadeOut is called back at 0.4, and OneCardDown is invoked at 0.6, after the cards
    /// have been repositioned.
    /// </summary>
    void OnFadeIn()
    {
        if (FadeTexture != null)
        {
            FadeTexture.nGUIFadeIn.Time = fadeInTime;
            FadeTexture.set_MovinCallBack(fadeInTime + 0.1f, new EventDelegate(OnFadeOut));
            FadeTexture.MoveIn();
            // Invoke looks the methods up by name, so renaming SwitchBG or OneCardDown silently
            // stops these calls.
            Invoke("SwitchBG", fadeInTime);
            Invoke("OneCardDown", 0.6f);
        }
    }

    private void SwitchBG()
    {
        gacha_bg_down.SetActive(false);
        gacha_bg_up.SetActive(true);
    }

    /// <summary>
    /// Called behind the fade. It parks every card at Y 5000 while keeping its X and Z, stops all
    /// running tweens, which ends the rise, swaps the effects from the rising set to the card
    /// background, and sets the camera to Y 11300, Z -20100 with a 10 degree downward tilt. Both
    /// branches give the camera the same pose.
    /// </summary>
    private void OnFadeOut()
    {
        if (gachaType == GachaType.SINGLETYPE)
        {
            var vec = SingleCardData.GetLocalPosition;
            SingleCardData.Set_Position(VVector3.GetVec3(vec.x, 5000, vec.z));
        }
        else if (gachaType == GachaType.PACKAGETYPE)
        {
            for (int i = 0; i < PackageCardData.Count; i++)
            {
                var vec = PackageCardData[i].GetLocalPosition;
                PackageCardData[i].Set_Position(VVector3.GetVec3(vec.x, 5000, vec.z));
            }
        }

        FadeTexture.MoveOut();

        // Cancels every LeanTween in the scene, so any tween started before this call is dropped.
        LeanTween.cancelAll();

        if (FxUp != null)
            FxUp.SetActive(false);

        if (FxBackGround != null)
            FxBackGround.SetActive(false);

        if (fxCardBackground != null)
            fxCardBackground.SetActive(true);

        if (gachaType == GachaType.SINGLETYPE)
        {
            GachaCamera.transform.localPosition = VVector3.GetVec3(0, 11300, -20100);
            GachaCamera.transform.rotation = Quaternion.Euler(10.0f, 0, 0);
        }
        else if (gachaType == GachaType.PACKAGETYPE)
        {
            GachaCamera.transform.localPosition = VVector3.GetVec3(0, 11300, -20100);
            GachaCamera.transform.rotation = Quaternion.Euler(10.0f, 0, 0);
        }
    }

    /// <summary>
    /// Jumps straight to the card drop. It stops the clip, removes the pending fade callback so
    /// OnFadeOut is not called a second time, and applies the background swap and fade-out at once.
    /// The OnFadeOut call must come before the new tweens, because it cancels all tweens.
    /// </summary>
    public void OnSkiped()
    {
        GetComponent<Animation>().Stop();
        FadeTexture.clear_MoveinCallBack();
        SwitchBG();
        OnFadeOut();
        SoundManager.StopSFX();

        if (gachaType == GachaType.SINGLETYPE)
        {
            SingleCardData.CardObject.SetActive(true);
            SingleCardData.Set_Rotation(VVector3.GetVec3(-90, -25, 0));
            float upTime = 0f;
            // A zero-length tween sets the rise target at once.
            LeanTween.moveLocalY(SingleCardData.CardObject, 23300, upTime).setEase(LeanTweenType.easeInCubic);
            SingleCardData.FxTail.SetActive(true);
        }
        else if (gachaType == GachaType.PACKAGETYPE)
        {
            if (PackageCardData != null)
            {
                for (int i = 0; i < PackageCardData.Count; i++)
                {
                    var rotZ = UnityEngine.Random.Range(-50, 50);
                    var posX = UnityEngine.Random.Range(-800, 1000);
                    var upTime = UnityEngine.Random.Range(upTimeMin, upTimeMax);
                    PackageCardData[i].Set_Position(VVector3.GetVec3(posX, -2277, -4876));
                    PackageCardData[i].Set_Rotation(VVector3.GetVec3(-90, rotZ, 0));
                    PackageCardData[i].CardObject.SetActive(true);
                    PackageCardData[i].FxTail.SetActive(true);
                    // Zero duration here as well. The random upTime above is computed but this
                    // tween does not use it.
                    LeanTween.moveLocalY(PackageCardData[i].CardObject, 23300, 0f).setEase(LeanTweenType.easeInCubic);
                }
            }
        }
        // The drop resets every card position itself, so the rise above only affects the state of
        // the cards and their tails.
        OneCardDown();
    }

    /// <summary>
    /// 한장내리기
    /// </summary>
    public void OneCardDown()
    {
        // Brightens the scene to 3 for the card reveal.
        if (m_lightDirection != null)
            m_lightDirection.intensity = kDirectionLightCardValue;

        if (gachaType == GachaType.SINGLETYPE)
        {
            // The single card drops from Y 7000 to (-20, 11300, -4876) in 0.4 seconds and turns
            // from -90 to 0 degrees on Y with an overshooting ease. Index -1 in MoveFinished marks
            // the single card.
            var vec = SingleCardData.GetLocalPosition;
            SingleCardData.Set_Position(VVector3.GetVec3(vec.x, 7000, vec.z));
            LeanTween.moveLocal(SingleCardData.CardObject, VVector3.GetVec3(-20, 11300, -4876), 0.4f).setEase(LeanTweenType.easeInOutBack).setOnComplete(() =>
            {
                MoveFinished(-1);
            });

            SingleCardData.Set_Rotation(VVector3.GetVec3(-90, -90, 0));
            LeanTween.rotateLocal(SingleCardData.CardObject, VVector3.GetVec3(-90, 0, 0), 0.4f).setEase(LeanTweenType.easeInOutBack);

            SingleCardData.Set_Scale(VVector3.GetVec3(6000, 6000, 6000));

            //? 움직여
            LeanTween.rotateX(GachaCamera.gameObject, 0, 0.5f).setEase(LeanTweenType.easeOutCubic);
        }
        else if (gachaType == GachaType.PACKAGETYPE)
        {
            for (int i = 0; i < PackageCardData.Count; i++)
            {
                // 위치를 강제로 초기화해준다.
                var i2 = UnityEngine.Random.Range(-500, 500);
                var i3 = UnityEngine.Random.Range(-500, 500);

                PackageCardData[i].Set_Position(VVector3.GetVec3(packagePositions[i].x + i2, 7000, packagePositions[i].z + i3));
                float downTime = UnityEngine.Random.Range(0.7f, 1f);
                float delayTime = UnityEngine.Random.Range(0f, 0.2f);

                PackageCardData[i].Set_Rotation(VVector3.GetVec3(-90, -90, 0));
                // A copy of the loop index, so each completion callback reports its own card.
                var indext = i;
                LeanTween.moveLocal(PackageCardData[i].CardObject, packagePositions[i], downTime).setDelay(delayTime).setEase(LeanTweenType.easeInOutBack).setOnComplete(() =>
                {
                    MoveFinished(indext);
                });
                LeanTween.rotateLocal(PackageCardData[i].CardObject, VVector3.GetVec3(-90, 0, 0), downTime).setDelay(delayTime).setEase(LeanTweenType.easeInOutBack);

                PackageCardData[i].Set_Scale(VVector3.GetVec3(3200, 3200, 3200));
            }
            LeanTween.rotateX(GachaCamera.gameObject, 0, 0.8f).setEase(LeanTweenType.easeOutCubic);
        }
    }

    /// <summary>
    /// Settles a card when its drop tween ends. An index of 0 or more is a package card and -1 is
    /// the single card. The card is snapped to its final slot, which is recorded in oriposition.
    /// Its tweens are cancelled and replaced with an endless up-and-down bob of 10 units for
    /// package cards or 20 for the single card. The card is then made touchable, and its tail is
    /// swapped for the card-back effect.
    /// </summary>
    private void MoveFinished(int array)
    {
        if (array >= 0)
        {
            PackageCardData[array].Set_Position(packagePositions[array]);
            PackageCardData[array].oriposition = packagePositions[array];

            LeanTween.cancel(PackageCardData[array].CardObject);
            LeanTween.moveLocalY(PackageCardData[array].CardObject, PackageCardData[array].CardObject.transform.localPosition.y + 10, 1f).setLoopPingPong(-1);
            PackageCardData[array].FxCardBack.SetActive(true);
            PackageCardData[array].isTouch = true;
            PackageCardData[array].FxTail.SetActive(false);
        }
        else if(array == -1)
        {
            SingleCardData.Set_Position(VVector3.GetVec3(-20, 11300, -4876));
            SingleCardData.oriposition = VVector3.GetVec3(-20, 11300, -4876);

            LeanTween.cancel(SingleCardData.CardObject);
            LeanTween.moveLocalY(SingleCardData.CardObject, SingleCardData.CardObject.transform.localPosition.y + 20, 1f).setLoopPingPong(-1);
            SingleCardData.FxCardBack.SetActive(true);
            SingleCardData.isTouch = true;
            SingleCardData.FxTail.SetActive(false);
        }

        // Replaces the manager's event with CardOpenWait. For a package this runs once per card,
        // so the event is re-posted as each of the eleven cards lands.
        if (Manager != null)
        {
            Manager.RemoveEvent();
            Manager.AddEvent(new UIGachaShop_Manager.EventData(UIGachaShop_Manager.EVENT_TYPE.CardOpenWait, gachaType));
        }
    }

    /// <summary>
    /// Moves to the next enum value and applies it. Beyond the last value, the step no longer
    /// matches any named stage.
    /// </summary>
    public void Next_Show()
    {
        thisStep = thisStep + 1;
        Play();
    }

    /// <summary>
    /// Returns everything to the idle state: stage, light intensity, character animation, effects,
    /// camera at (0, 230, -22000) with no rotation, all cards parked at (-20, -2277, -4876) and
    /// hidden, the down background shown and the rotation counter cleared. The null checks let it
    /// run from OnEnable before LoadEffect has built anything.
    /// </summary>
    private void Reset()
    {
        thisStep = DirectionStep.IDLE;

        if (m_lightDirection != null)
            m_lightDirection.intensity = m_lightDictionBaseValue;

        if (m_panelCharacter != null)
            m_panelCharacter.PlayForwardLastFrame();
        if (CharacterAnimation != null)
            CharacterAnimation.Play("sei_idle");
        if (FxBackGround != null)
            FxBackGround.SetActive(true);
        if (FxUp != null)
            FxUp.SetActive(false);
        if (fxCardBackground != null)
            fxCardBackground.SetActive(false);

        //? 1. 시점 초기화
        if (GachaCamera != null)
        {
            GachaCamera.transform.localPosition = VVector3.GetVec3(0.0f, 230.0f, -22000.0f);
            GachaCamera.transform.rotation = Quaternion.identity;
            GachaCamera.transform.localScale = Vector3.one;
        }

        if (SingleCardData != null)
        {
            SingleCardData.Set_Position(VVector3.GetVec3(-20, -2277, -4876));
            SingleCardData.Set_Scale(VVector3.GetVec3(3000, 3000, 3000));
            SingleCardData.OnReset();
            SingleCardData.AllDisable();
        }

        if (PackageCardData != null)
        {
            for (int i = 0; i < PackageCardData.Count; i++)
            {
                PackageCardData[i].Set_Position(VVector3.GetVec3(-20, -2277, -4876));
                PackageCardData[i].Set_Scale(VVector3.GetVec3(1500, 1500, 1500));
                PackageCardData[i].OnReset();
                PackageCardData[i].AllDisable();
            }
        }

        // These are not null-checked, so Awake must have found both backgrounds.
        gacha_bg_up.SetActive(false);
        gacha_bg_down.SetActive(true);

        m_rotCount = 0;
    }

    /// <summary>
    /// Cancels and reinitializes LeanTween and stops the clip before Reset, so no earlier tween or
    /// animation event runs into the new sequence.
    /// </summary>
    public void Play_SingleCard()
    {
        LeanTween.cancelAll();
        gachaType = GachaType.SINGLETYPE;
        LeanTween.init();
        GetComponent<Animation>().Stop();
        Reset();
        GetComponent<Animation>().Play("Gacha SingleDirection");
    }

    /// <summary>
    /// Same preparation as the single path. It plays the same animation clip, and gachaType decides
    /// which cards move.
    /// </summary>
    public void Play_PackageCard()
    {
        LeanTween.cancelAll();
        gachaType = GachaType.PACKAGETYPE;
        LeanTween.init();
        GetComponent<Animation>().Stop();

        Reset();

        GetComponent<Animation>().Play("Gacha SingleDirection");
    }

    /// <summary>
    /// Passed to every card as its rotation-finished callback. A single card ends the reveal at
    /// once. A package ends only when the counter reaches 11, so each package card must report
    /// exactly once. Stopping all coroutines also ends a running OpenAll.
    /// </summary>
    private void OnDelCardRotateFinish()
    {
        if (gachaType == GachaType.SINGLETYPE)
        {
            StopAllCoroutines();

            Manager.RemoveEvent();
            Manager.AddEvent(new UIGachaShop_Manager.EventData(UIGachaShop_Manager.EVENT_TYPE.CardOpenFinish));
        }
        else
        {
            //?카드 오픈 완료 했을 때 
            m_rotCount++; //? +1 완료됐다.

            if (m_rotCount >= PackageMaxCount)
            {
                StopAllCoroutines();

                Manager.RemoveEvent();
                Manager.AddEvent(new UIGachaShop_Manager.EventData(UIGachaShop_Manager.EVENT_TYPE.CardOpenFinish));
            }
        }
    }

    /// <summary>
    /// Passed to package cards so that only one is zoomed in at a time. The previous card is zoomed
    /// out before the new one is stored.
    /// </summary>
    private void RotationCard_ZoomIn(UIGacha_Minion_Card card)
    {
        //? 기존에 줌인 된 카드는 다시 줌 아웃 시킨다.
        if (ZoomInPackageCard != null)
        {
            ZoomInPackageCard.ZoomOutCard();
        }

        ZoomInPackageCard = null;
        ZoomInPackageCard = card;
    }

    /// <summary>
    /// One item gives a single card and 11 items give a package. Any other count does nothing. Only
    /// the single path catches a UnityException, which it shows in an OK popup.
    /// </summary>
    public void Set_Data(List<ItemData> listData)
    {
        var count = listData.Count;
        if (count == 1)//? 단일 카드
        {
            try
            {
                gachaType = GachaType.SINGLETYPE;

                {                   
                    GetSingleCard.SetData(listData[0].ItemIdx, listData[0].ItemCount
                        , new Action(OnDelCardRotateFinish), null);
                }

                Play_SingleCard();
            }
            catch (UnityException ex)
            {
                PopupManager.instance.AddPopup("Error", ex.Message, PopupManager.POPUPTYPE.OK, null, null, true, UIBackgroundControl.EBackground_Type.COMMON);
            }
        }
        else if (count == PackageMaxCount)//? 패키지
        {
            gachaType = GachaType.PACKAGETYPE;
            // Item i goes to card i, so the package card list must have at least 11 entries.
            for (int i = 0; i < count; i++)
            {
                GetPackageCardData[i].SetData(listData[i].ItemIdx, listData[i].ItemCount
                    , new Action(OnDelCardRotateFinish), new Action<UIGacha_Minion_Card>(RotationCard_ZoomIn));
            }
            Play_PackageCard();
        }
    }

    /// <summary>
    /// Same preparation as the Play_ methods, but no animation is started afterwards.
    /// </summary>
    public void ResetDirection()
    {
        LeanTween.cancelAll();
        LeanTween.init();
        GetComponent<Animation>().Stop();

        Reset();
    }

    /// <summary>
    /// Stops any earlier open-all run before starting a new one, so two runs never interleave.
    /// </summary>
    public void OpenAll()
    {
        StopAllCoroutines();
        StartCoroutine(Coroutine_OpenAll());
    }

    /// <summary>
    /// Waits to the end of the frame, then turns over every card that has not been rotated yet.
    /// Package cards are spaced 0.1 seconds apart, and cards already rotated are skipped without a
    /// wait. For example, 11 unturned cards take about 1.1 seconds in total.
    /// </summary>
    IEnumerator Coroutine_OpenAll()
    {
        yield return YieldInsturctionCache.WaitForEndOfFrame;

        switch(gachaType)
        {
            case GachaType.SINGLETYPE:
                if(SingleCardData.isRot == false)
                {
                    SingleCardData.OnClicked_Rotation();
                }
                break;
            case GachaType.PACKAGETYPE:
                for (int i = 0; i < GetPackageCardData.Count; i++)
                {
                    if (GetPackageCardData[i].isRot)
                        continue;

                    GetPackageCardData[i].OnClicked_Rotation();
                    yield return YieldInsturctionCache.WaitForSeconds(0.1f);
                }
                break;
        }
    }
}
