/*
 * Shows a clan mark made of a shield (base colour, pattern sprite and pattern colour) and a symbol
 * (sprite, highlight sprite and colour), stored as five byte fields where 255 means empty. Init
 * finds the Mark/Shield and Mark/Symbol children after the base lookups, then resets the fields
 * through SetDefault. The setters run Init before writing fields (the reset helpers reach it
 * through UpdateData) and finish with UpdateData, which shows or hides the card, then redraws the
 * shield and then the symbol. Sprite prefixes, colour groups and counts are read from the clan
 * mark table each time the static properties are used. Value packs the fields into an eight-digit
 * int, and SetData(int) unpacks that same layout.
 */
using AdminDataTable;
using Global;
using UnityEngine;

namespace UICard
{
    /// <summary>
    /// 문양 정보 카드 클래스
    /// </summary>
    public class UIClanMarkInfo : UICardInfo
    {
        public bool m_viewEmpty = true;  // 표식이 비어 있을경우 보이기 여부 결정

        // 카드 정보
        public GameObject m_objShield = null;           // 방패 태그
        public UISprite m_clanShieldBase = null;        // 방패 이미지
        public UISprite m_clanShieldPattern = null;     // 방패 특수 이미지

        public GameObject m_objSymbol = null;           // 심볼 태그
        public UISprite m_clanSymbol = null;            // 심볼 이미지
        public UISprite m_clanSymbolHighlight = null;   // 심볼 하이라이트 이미지

        // 데이터 초기 설정값
        private byte m_currentPattern = 0;
        /// <summary>
        /// After Init all five fields hold 255, meaning empty; the 0 initialisers only hold until
        /// Init runs.
        /// </summary>
        private byte m_currentShieldColor = 0;
        private byte m_currentPatternColor = 0;
        private byte m_currentSymbol = 0;
        private byte m_currentSymbolColor = 0;


        /// <summary>
        /// 방패 무늬 텍스쳐 이름 얻기
        /// </summary>
        public static string PatternSpriteName { get { return JalroRio.SingletonBase<TableManager>.Instance.Get<TableClanMark>().GetSpriteName(TableClanMark.EMarkDataType.pattern); } }

        /// <summary>
        /// 심볼 무늬 텍스쳐 이름 얻기
        /// </summary>
        public static string SymbolSpriteName { get { return JalroRio.SingletonBase<TableManager>.Instance.Get<TableClanMark>().GetSpriteName(TableClanMark.EMarkDataType.symbol); } }

        /// <summary>
        /// 특수무늬 데이터 개수 
        /// </summary>
        public static byte PatternDataCount { get { return JalroRio.SingletonBase<TableManager>.Instance.Get<TableClanMark>().GetMarkDataCount(TableClanMark.EMarkDataType.pattern); } }

        /// <summary>
        /// 심볼 데이터 개수
        /// </summary>
        public static byte SymbolDataCount { get { return JalroRio.SingletonBase<TableManager>.Instance.Get<TableClanMark>().GetMarkDataCount(TableClanMark.EMarkDataType.symbol); } }

        /// <summary>
        /// 방패 색상 그룹 번호
        /// </summary>
        public static byte ShieldColorGroupIdx { get { return JalroRio.SingletonBase<TableManager>.Instance.Get<TableClanMark>().GetColorGroupIdx(TableClanMark.EMarkDataType.shield); } }

        /// <summary>
        /// 방패 특수무늬 그룹 번호
        /// </summary>
        public static byte PatternColorGroupIdx { get { return JalroRio.SingletonBase<TableManager>.Instance.Get<TableClanMark>().GetColorGroupIdx(TableClanMark.EMarkDataType.pattern); } }

        /// <summary>
        /// 심볼 색상 그룹 번호
        /// </summary>
        public static byte SymbolColorGroupIdx { get { return JalroRio.SingletonBase<TableManager>.Instance.Get<TableClanMark>().GetColorGroupIdx(TableClanMark.EMarkDataType.symbol); } }

        /// <summary>
        /// 방패 색상 데이터 개수
        /// </summary>
        public static byte ShieldColorCount { get { return JalroRio.SingletonBase<TableManager>.Instance.Get<TableClanMark>().GetColorCount(TableClanMark.EMarkDataType.shield); } }

        /// <summary>
        /// 방패 특수무늬 데이터 개수
        /// </summary>
        public static byte PatternColorCount { get { return JalroRio.SingletonBase<TableManager>.Instance.Get<TableClanMark>().GetColorCount(TableClanMark.EMarkDataType.pattern); } }

        /// <summary>
        /// 심볼 색상 데이터 개수
        /// </summary>
        public static byte SymbolColorCount { get { return JalroRio.SingletonBase<TableManager>.Instance.Get<TableClanMark>().GetColorCount(TableClanMark.EMarkDataType.symbol); } }


        /// <summary>
        /// 문양 설정값 
        /// </summary>
        /// <remarks>
        /// 방패 문양 2Byte(0 ~ 65535 Max), 방패 색상 2Byte(색상 그룹 갯수만큼)
        /// 특수 무늬 2Byte(0 ~ 65535 Max), 6param, 3param번 색상 갯수만큼
        /// 심볼 2Byte(0 ~ 65535 Max), 심볼 색상 2Byte(색상 그룹 갯수만큼의 2숫자)        
        /// 1 + 11 + 8 = 사용
        /// </remarks>
        public int Value
        {
            get
            {
                // An empty shield pattern gives 0, which SetData(int) treats as below its
                // threshold and resets.
                if (m_currentPattern.Equals((byte)255)) return 0;
                // Digits are a leading 1, then the pattern as two digits, the shield colour, the
                // pattern colour, the symbol as two digits and the symbol colour. For example
                // pattern 3, shield colour 2, pattern colour 5, symbol 12 and symbol colour 4 give
                // "1"+"03"+"2"+"5"+"12"+"4" = 10325124.
                string strValue = string.Format("{0}{1}{2}{3}{4}{5}", 1, m_currentPattern.ToString("00"), m_currentShieldColor, m_currentPatternColor, m_currentSymbol.ToString("00"), m_currentSymbolColor);
                return int.Parse(strValue);
            }
        }

        /// <summary>
        /// These return the raw fields, so an empty part reads as 255.
        /// </summary>
        public byte ShieldPattern { get { return m_currentPattern; } }
        public byte ShieldColor { get { return m_currentShieldColor; } }
        public byte PatternColor { get { return m_currentPatternColor; } }
        public byte SymbolPattern { get { return m_currentSymbol; } }
        public byte SymbolColor { get { return m_currentSymbolColor; } }


        protected override void Init()
        {
            if (IsInit.Equals(false))
            {
                // The base call sets the init flag before SetDefault runs. SetDefault reaches
                // UpdateData and then Init again, and the flag stops that call from recursing.
                base.Init();

                Transform trans = transform;
                // When a child is missing, the matching fields keep whatever they already held.
                Transform objShield = trans.FindChild("Mark/Shield");
                if (objShield != null)
                {
                    m_objShield = objShield.gameObject;
                    m_clanShieldBase = JalroRio.UITool.FindComponent<UISprite>(objShield.FindChild("iconShieldBase"));
                    m_clanShieldPattern = JalroRio.UITool.FindComponent<UISprite>(objShield.FindChild("iconShieldPattern"));
                }

                Transform objSymbol = trans.FindChild("Mark/Symbol");
                if (objSymbol != null)
                {
                    m_objSymbol = objSymbol.gameObject;
                    m_clanSymbol = JalroRio.UITool.FindComponent<UISprite>(objSymbol.FindChild("iconSymbol"));
                    m_clanSymbolHighlight = JalroRio.UITool.FindComponent<UISprite>(objSymbol.FindChild("iconSymbolHighlight"));
                }

                // 초기화 상태로 돌림
                SetDefault();
            }
        }

        protected override void UpdateData()
        {
            // Init comes first so the references exist. On the very first call its SetDefault also
            // resets the fields and draws once.
            Init();

            // Frame Update
            UpdateFrameState();

            bool activate = true;
            // The card hides only when both shield pattern and symbol are 255 and m_viewEmpty is
            // false. A mark with pattern 255 and symbol 7 stays visible.
            if (m_currentPattern.Equals((byte)255) && m_currentSymbol.Equals((byte)255)) activate = m_viewEmpty;
            gameObject.SetActive(activate);

            // Shield
            SetShield();

            // Symbol
            SetSymbol();
        }

        public override void ResetData()
        {
            // 255 is the empty marker that SetShield, SetSymbol and Value check for.
            m_currentPattern = 255;
            m_currentShieldColor = 255;
            m_currentPatternColor = 255;

            m_currentSymbol = 255;
            m_currentSymbolColor = 255;
        }

        #region Reset Data

        /// <summary>
        /// Reset Shield
        /// </summary>
        public void SetDefault_Shield()
        {
            // Only the three shield fields are cleared; the symbol keeps its values.
            m_currentPattern = 255;
            m_currentShieldColor = 255;
            m_currentPatternColor = 255;
            UpdateData();
        }

        /// <summary>
        /// Reset Symbol
        /// </summary>
        public void SetDefault_Symbol()
        {
            // Only the symbol fields are cleared; the shield keeps its values.
            m_currentSymbol = 255;
            m_currentSymbolColor = 255;
            UpdateData();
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
            // 10000000 is the smallest number Value can produce (the leading 1 with every field
            // zero), so anything smaller, including the 0 Value gives for an empty mark, resets
            // the card.
            if (clanMark < 10000000) SetDefault();
            else
            {
                // Fields are peeled off from the right with widths 1, 2, 1, 1 and 2, mirroring
                // Value's format; the leading 1 is left over and discarded. For example, 10325124
                // yields 4, 12, 5, 2 and 3.
                int temp = 0;
                int unitCount = 0;
                unitCount = 10;
                temp = clanMark % unitCount;
                clanMark = clanMark / unitCount;
                byte param1 = (byte)temp;

                unitCount = 100;
                temp = clanMark % unitCount;
                clanMark = clanMark / unitCount;
                byte param2 = (byte)temp;

                unitCount = 10;
                temp = clanMark % unitCount;
                clanMark = clanMark / unitCount;
                byte param3 = (byte)temp;

                unitCount = 10;
                temp = clanMark % unitCount;
                clanMark = clanMark / unitCount;
                byte param4 = (byte)temp;

                unitCount = 100;
                temp = clanMark % unitCount;
                clanMark = clanMark / unitCount;
                byte param5 = (byte)temp;

                // Arguments are passed in reverse of extraction order because the digits were read
                // right to left.
                SetData(param5, param4, param3, param2, param1);
            }
        }

        /// <summary>
        /// 방패 심볼 정보 입력
        /// </summary>
        /// <param name="shieldPattern">방패 모양</param>
        /// <param name="shieldColor"> 방패 색상</param>
        /// <param name="symbol">방패 심볼</param>
        /// <param name="symbolColor">심볼 색상</param>
        public void SetData(byte shieldPattern, byte shieldColor, byte patternColor, byte symbol, byte symbolColor)
        {
            // Init must run before the fields are written, because on first use it calls
            // SetDefault, which would wipe values written earlier.
            Init();
            m_currentPattern = shieldPattern;
            m_currentShieldColor = shieldColor;
            m_currentPatternColor = patternColor;
            m_currentSymbol = symbol;
            m_currentSymbolColor = symbolColor;

            UpdateData();
        }

        public void SetData_ShieldPattern(byte shieldPattern)
        {
            // Only this field changes; the other four keep their current values.
            Init();
            m_currentPattern = shieldPattern;

            UpdateData();
        }

        public void SetData_ShieldColor(byte shieldColor)
        {
            Init();
            m_currentShieldColor = shieldColor;

            UpdateData();
        }

        public void SetData_PatternColor(byte patternColor)
        {
            Init();
            m_currentPatternColor = patternColor;

            UpdateData();
        }

        /// <summary>
        /// 방패 심볼 정보 입력
        /// </summary>
        /// <param name="shieldPattern"></param>
        /// <param name="shieldColor"></param>
        /// <param name="patternColor"></param>
        public void SetData_Shield(byte shieldPattern, byte shieldColor, byte patternColor)
        {
            Init();
            m_currentPattern = shieldPattern;
            m_currentShieldColor = shieldColor;
            m_currentPatternColor = patternColor;

            UpdateData();
        }

        /// <summary>
        /// 방패 심볼 정보 입력
        /// </summary>
        /// <param name="symbol">방패 심볼</param>
        public void SetData_SymbolPattern(byte symbol)
        {
            Init();
            m_currentSymbol = symbol;

            UpdateData();
        }

        public void SetData_SymbolColor(byte symbolColor)
        {
            Init();
            m_currentSymbolColor = symbolColor;

            UpdateData();
        }

        /// <summary>
        /// 방패 심볼 정보 입력
        /// </summary>
        /// <param name="symbol">방패 심볼</param>
        /// <param name="symbolColor">심볼 색상</param>
        public void SetData_Symbol(byte symbol, byte symbolColor)
        {
            Init();
            m_currentSymbol = symbol;
            m_currentSymbolColor = symbolColor;

            UpdateData();
        }

        private void SetShield()
        {
            if (m_objShield != null)
            {
                // With a shield root present, an empty pattern hides it and returns before any
                // sprite or colour is touched.
                if (m_currentPattern.Equals((byte)255))
                {
                    m_objShield.SetActive(false);
                    return;
                }
                else
                {
                    m_objShield.SetActive(true);
                }
            }

            // 기본 방패 설정
            SetColor(m_clanShieldBase, ShieldColorGroupIdx, m_currentShieldColor);
            if (m_clanShieldPattern != null)
            {
                m_clanShieldPattern.enabled = true;
                // The sprite name is the table prefix plus the two-digit pattern, so pattern 3
                // gives prefix+"03".
                m_clanShieldPattern.spriteName = string.Format("{0}{1}", PatternSpriteName, m_currentPattern.ToString("00"));
                SetColor(m_clanShieldPattern, PatternColorGroupIdx, m_currentPatternColor);
            }
        }

        private void SetSymbol()
        {
            if (m_objSymbol != null)
            {
                // With a symbol root present, an empty symbol hides it and returns before any
                // sprite is touched.
                if (m_currentSymbol.Equals((byte)255))
                {
                    m_objSymbol.SetActive(false);
                    return;
                }
                else
                {
                    m_objSymbol.SetActive(true);
                }
            }

            if (m_clanSymbol != null)
            {
                // Symbol 12 gives the prefix followed by "12".
                m_clanSymbol.spriteName = string.Format("{0}{1}", SymbolSpriteName, m_currentSymbol.ToString("00"));
                SetColor(m_clanSymbol, SymbolColorGroupIdx, m_currentSymbolColor);
            }

            if (m_clanSymbolHighlight != null)
            {
                // The highlight takes "light_" between the prefix and the number, for example
                // prefix+"light_12". It is renamed but never recoloured.
                m_clanSymbolHighlight.spriteName = string.Format("{0}light_{1}", SymbolSpriteName, m_currentSymbol.ToString("00"));
            }
        }

        private void SetColor(UISprite targetSprite, byte colorGroupIdx, byte colorCode)
        {
            // A null sprite is skipped, so callers can pass references that were never found.
            if (targetSprite == null) return;

            targetSprite.applyGradient = true;
            // Both gradient ends get the same colour from the group index and colour code, which
            // gives a flat fill. The widget colour is set to white so it does not tint that fill.
            targetSprite.gradientTop = CColor.GetColor(colorGroupIdx, colorCode);
            targetSprite.gradientBottom = CColor.GetColor(colorGroupIdx, colorCode);
            targetSprite.color = Color.white;
        }
    }
}
