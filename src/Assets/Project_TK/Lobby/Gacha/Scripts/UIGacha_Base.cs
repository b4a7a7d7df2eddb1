/*
 * Base for gacha screens that holds the single-draw card and the package-draw card list. It finds
 * the camera, the animations and the fade texture under its own transform the first time each is
 * read, and it keeps the world positions used to lay out package cards. Setters let subclasses
 * replace a cached reference. OnRelease releases every card, drops the card references and clears
 * the cached lookups, so the next property read searches the hierarchy again.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIGacha_Base : MonoBehaviour
{
    /// <summary>
    /// Card for a single draw; OnRelease releases it and sets it to null.
    /// </summary>
    protected UIGacha_Minion_Card SingleCardData = null;
    /// <summary>
    /// Cards for a package draw; the list is null until a subclass fills it, and again after
    /// OnRelease.
    /// </summary>
    protected List<UIGacha_Minion_Card> PackageCardData;
    private Camera gachacamera = null;
	public GameObject FxBackGround, FxUp;


    private Animation _characteranimation = null;
    private Animation _directionanimation = null;
    private NguiAnim _fadetexture = null;

    /// <summary>묶음뽑기 카드 위치</summary>
    protected Vector3[] packagePositions = 
    {
        //1줄
        VVector3.GetVec3(-1950, 10584+add, -4876), VVector3.GetVec3( -968, 10720+add, -4876), VVector3.GetVec3(  -11, 10976+add, -4876), VVector3.GetVec3( 968, 10720+add, -4876), VVector3.GetVec3( 1950, 10584+add, -4876),
        //2줄
        VVector3.GetVec3(-1950,  9410+add, -4876), VVector3.GetVec3( -968,  9264+add, -4876), VVector3.GetVec3(  -11,  9003+add, -4876), VVector3.GetVec3( 968,  9264+add, -4876), VVector3.GetVec3( 1950,  9410+add, -4876),

        //새미 위치
        VVector3.GetVec3(  -11,  9991+add, -4876),
	};

    // UIProperty
    /// <summary>단일뽑기 카드</summary>
    public UIGacha_Minion_Card GetSingleCard { get { return SingleCardData; } }
    /// <summary>묶음뽑기 카드</summary>
    public List<UIGacha_Minion_Card> GetPackageCardData { get { return PackageCardData; } }

    /// <summary>가챠 카메라</summary>
    public Camera GachaCamera
    {
        // The "3dCamera" child is searched only while the cached camera is null.
        get { if (gachacamera == null) gachacamera = transform.FindChild("3dCamera").GetComponent<Camera>(); return gachacamera; }
        set { gachacamera = value; }
    }
    /// <summary>캐릭터 애니메이션</summary>
    protected Animation CharacterAnimation
    {
        // Found under the "character" child on first read, then cached.
        get { if (_characteranimation == null) _characteranimation = JalroRio.UITool.FindComponent<Animation>(transform, "character"); return _characteranimation; }
        set { _characteranimation = value; }
    }

    /// <summary>연출 애니메이션</summary>
    protected Animation DirectionAnimation
    {
        // The Animation on this object itself, cached on first read.
        get { if (_directionanimation == null) _directionanimation = transform.GetComponent<Animation>(); return _directionanimation; }
        set { _directionanimation = value; }
    }

    /// <summary>페이드 텍스쳐</summary>
    protected NguiAnim FadeTexture
    {
        // Found under the "fadeTexture" child on first read, then cached.
        get { if (_fadetexture == null) _fadetexture = JalroRio.UITool.FindComponent<NguiAnim>(transform, "fadeTexture"); return _fadetexture; }
        set { _fadetexture = value; }
    }

    #region Public Method
    /// <summary>함수 : 초기화</summary>
    public void OnRelease()
    {
        // Clearing these caches makes the next property read search for the components again.
        _fadetexture = null;
        _directionanimation = null;
        _characteranimation = null;
        gachacamera = null;
        if (SingleCardData != null)
        {
            SingleCardData.OnRelease();
        }
        SingleCardData = null;
        if (PackageCardData != null)
        {
            for (int i = 0; i < PackageCardData.Count; i++)
            {
                // Each card is released before the list is cleared, then the list reference is
                // dropped.
                PackageCardData[i].OnRelease();
            }
            PackageCardData.Clear();
        }
        PackageCardData = null;

    }
    #endregion

    /// <summary>
    /// Added to every y in packagePositions. Static fields are initialised before instance field
    /// initialisers run, so the array sees 1294. The array has two mirrored rows of five plus an
    /// eleventh centred position. For example, the top-row centre gets y 10976 + 1294 = 12270, the
    /// bottom-row centre gets 9003 + 1294 = 10297, and the last entry gets 9991 + 1294 = 11285.
    /// </summary>
    private static float add = 1294;
}
