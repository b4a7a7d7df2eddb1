using Global;
using JalroRio;
using UICard;
using UnityEngine;

/// <summary>
/// 문양 정보 표식 클래스
/// </summary>
public class UIClanMarkSlot : MonoBehaviour
{
    // 카드 정보를 위한 변수들
    public int m_frameSize = 0;
    private readonly string prefabName_Icon = "Card/ClanMarkInfo_Slot";
    public bool m_viewEmpty = true;  // 표식이 비어 있을경우 보이기 여부 결정
    public bool m_viewFrame = true;  // 프레임 보이기 여부 결정

    /// <summary>
    /// Created from the prefab on the first Init and kept after that. It stays null if loading
    /// fails, and the next Init tries again.
    /// </summary>
    private UIClanMarkInfo m_slotInfo = null;

    // 데이터 초기 설정값
    public int Value
    {
        get
        {
            // A 0 here means either that no card exists yet or that the shield pattern is unset.
            // The part getters below also return 0 without a card; that is a valid index, not the
            // 255 "not set" value.
            if (m_slotInfo != null) return m_slotInfo.Value;
            else return 0;
        }
    }
    public byte ShieldPattern
    {
        get
        {
            if (m_slotInfo != null) return m_slotInfo.ShieldPattern;
            else return 0;
        }
    }
    public byte ShieldColor01
    {
        get
        {
            if (m_slotInfo != null) return m_slotInfo.ShieldColor;
            else return 0;
        }
    }
    /// <summary>
    /// Reads the pattern colour, not a second shield colour.
    /// </summary>
    public byte ShieldColor02
    {
        get
        {
            if (m_slotInfo != null) return m_slotInfo.PatternColor;
            else return 0;
        }
    }
    public byte SymbolPattern
    {
        get
        {
            if (m_slotInfo != null) return m_slotInfo.SymbolPattern;
            else return 0;
        }
    }
    public byte SymbolColor
    {
        get
        {
            if (m_slotInfo != null) return m_slotInfo.SymbolColor;
            else return 0;
        }
    }

    /// <summary>
    /// The card is parented with zero position and rotation and unit scale so it sits exactly on
    /// this slot. Frame size and view flags are copied once, before SetDefault, so the first draw
    /// already uses them. Changing them on this slot afterwards does not reach the card.
    /// </summary>
    public void Init()
    {
        if (m_slotInfo == null)
        {
            string prefabPath = prefabName_Icon;
            GameObject instanceObj = ResourceLoader.GetInstance(ResourceLoader.DATA.UI, prefabPath);
            if (instanceObj != null)
            {
                instanceObj.transform.parent = transform;
                instanceObj.transform.localPosition = Vector3.zero;
                instanceObj.transform.localRotation = Quaternion.identity;
                instanceObj.transform.localScale = Vector3.one;

                m_slotInfo = instanceObj.GetComponent<UIClanMarkInfo>();
                m_slotInfo.m_frameSize = m_frameSize;
                m_slotInfo.m_viewEmpty = m_viewEmpty;
                m_slotInfo.m_viewFrame = m_viewFrame;
                m_slotInfo.SetDefault();
            }
        }
    }

    #region Reset Data

    /// <summary>
    /// Every method below calls Init first, so a slot works even if nothing set it up beforehand.
    /// </summary>
    public void SetDefault()
    {
        Init();

        m_slotInfo.SetDefault();
    }

    /// <summary>
    /// Reset Shield
    /// </summary>
    public void SetDefault_Shield()
    {
        Init();

        m_slotInfo.SetDefault_Shield();
    }

    /// <summary>
    /// Reset Symbol
    /// </summary>
    public void SetDefault_Symbol()
    {
        Init();

        m_slotInfo.SetDefault_Symbol();
    }

    /// <summary>
    /// Random.Range with ints excludes the maximum, so each value is between 0 and count-1, and a
    /// count of 0 gives 0. Value holds one digit per colour, so the result packs back through
    /// SetData(int) only while each colour count is 10 or less and the pattern and symbol counts
    /// are 100 or less.
    /// </summary>
    public void SetRandom()
    {
        Init();

        // 랜덤값 설정
        int randPattern, randColorShield, randColorPattern, randSymbol, randColorSymbol;

        {
            randPattern = Random.Range(0, UIClanMarkInfo.PatternDataCount);
            randColorShield = Random.Range(0, UIClanMarkInfo.ShieldColorCount);
            randColorPattern = Random.Range(0, UIClanMarkInfo.PatternColorCount);
            randSymbol = Random.Range(0, UIClanMarkInfo.SymbolDataCount);
            randColorSymbol = Random.Range(0, UIClanMarkInfo.SymbolColorCount);
        }

        // 데이터 설정
        SetData((byte)randPattern, (byte)randColorShield, (byte)randColorPattern, (byte)randSymbol, (byte)randColorSymbol);
    }

    #endregion

    /// <summary>
    /// 문양 설정값 
    /// </summary>
    /// <remarks>
    /// 방패 문양 2Byte(0 ~ 65535 Max), 방패 색상 2Byte(색상 그룹 갯수만큼)
    /// 특수 무늬 2Byte(0 ~ 65535 Max), 6param, 3param번 색상 갯수만큼
    /// 심볼 2Byte(0 ~ 65535 Max), 심볼 색상 2Byte(색상 그룹 갯수만큼의 2숫자)        
    /// 1 + 11 + 8 = 사용
    /// </remarks>
    public void SetData(int clanMark)
    {
        Init();

        m_slotInfo.SetData(clanMark);
    }

    /// <summary>
    /// 방패 심볼 정보 입력
    /// </summary>
    /// <param name="shieldPattern">방패 모양</param>
    /// <param name="shieldColor">방패 색상</param>
    /// <param name="patternColor">특수무늬 색상</param>
    public void SetData_Shield(byte shieldPattern, byte shieldColor, byte patternColor)
    {
        Init();

        m_slotInfo.SetData_Shield(shieldPattern, shieldColor, patternColor);
    }

    /// <summary>
    /// 방패 심볼 정보 입력
    /// </summary>
    /// <param name="symbol">방패 심볼</param>
    /// <param name="symbolColor">심볼 색상</param>
    public void SetData_Symbol(byte symbol, byte symbolColor)
    {
        Init();

        m_slotInfo.SetData_Symbol(symbol, symbolColor);
    }

    /// <summary>
    /// 방패 심볼 정보 입력
    /// </summary>
    /// <param name="shieldPattern">방패 모양</param>
    /// <param name="shieldColor">방패 색상</param>
    /// <param name="symbol">방패 심볼</param>
    /// <param name="symbolColor">심볼 색상</param>
    public void SetData(byte shieldPattern, byte shieldColor, byte patternColor, byte symbol, byte symbolColor)
    {
        Init();

        m_slotInfo.SetData(shieldPattern, shieldColor, patternColor, symbol, symbolColor);
    }

    public void SetData_ShieldPattern(byte shieldPattern)
    {
        Init();

        m_slotInfo.SetData_ShieldPattern(shieldPattern);
    }

    public void SetData_ShieldColor(byte shieldColor)
    {
        Init();

        m_slotInfo.SetData_ShieldColor(shieldColor);
    }

    public void SetData_PatternColor(byte patternColor)
    {
        Init();

        m_slotInfo.SetData_PatternColor(patternColor);
    }

    public void SetData_SymbolPattern(byte symbol)
    {
        Init();

        m_slotInfo.SetData_SymbolPattern(symbol);
    }

    public void SetData_SymbolColor(byte symbolColor)
    {
        Init();

        m_slotInfo.SetData_SymbolColor(symbolColor);
    }

    public void SetTweenWidgetValue(bool tweenValue)
    {
        Init();

        m_slotInfo.SetTweenWidgetValue(tweenValue);
    }
}
