/*
 * Holds PvP battle-log records parsed from LitJson data, plus helper modules that show one record
 * on a slot's child widgets. RECORD_MODULE reads the fields shared by both logs, and RECORD_ATTACK
 * adds nothing to it. RECORD_DEFENCE adds the defender's avatar, deck, revenge data and protection
 * time. attributeGroup and attributeInfo hold the "a" and "d" attribute entries and turn a type
 * string into an AVATAR_ATTR_TYPE through a table. The four slot modules each find their widgets
 * by child path once in the constructor, and later Set_Data calls fill those widgets.
 */
using System;

using UnityEngine;
using LitJson;

using JalroRio;

using Global;

using UICard;

namespace UIBattleSlot_Module
{
    #region Record module & SubModule
    /// <summary>
    /// Fields read from one log_battle entry. RECORD_DEFENCE runs its own OnRelease before SetData,
    /// so its avatar level and deck levels start at 1.
    /// </summary>
    public class RECORD_MODULE
    {
        public string battle_mode;
        public bool success_yn;
        public string target_idx;
        public string target_name;
        public int clan_mark;
        public string clan_name;
        public uint rank_point;
        public double battle_time;

        public int plunder_rank_point;
        public int plunder_honor_point;
        public int plunder_gold;
        public int plunder_lime;

        public attributeGroup attr = null;
        public string record_idx;

        /// <summary>
        /// A null entry, or one whose text form is empty, resets the fields cleared by OnRelease
        /// and reads nothing.
        /// </summary>
        public virtual void SetData(JsonData jsonData)
        {
            if (jsonData == null) {
                OnRelease();
                return;
            }

            if (string.IsNullOrEmpty(jsonData.ToString())) {
                OnRelease();
                return;
            }

            ConvertJson.To(jsonData, "battle_mode", ref battle_mode);
            ConvertJson.To(jsonData, "success_yn", ref success_yn);
            ConvertJson.To(jsonData, "target_idx", ref target_idx);
            ConvertJson.To(jsonData, "target_name", ref target_name);
            ConvertJson.To(jsonData, "clan_mark", ref clan_mark);
            ConvertJson.To(jsonData, "clan_name", ref clan_name);
            ConvertJson.To(jsonData, "rank_point", ref rank_point);
            ConvertJson.To(jsonData, "battle_time", ref battle_time);
            ConvertJson.To(jsonData, "plunder_rank_point", ref plunder_rank_point);
            ConvertJson.To(jsonData, "plunder_honor_point", ref plunder_honor_point);
            ConvertJson.To(jsonData, "plunder_gold", ref plunder_gold);
            ConvertJson.To(jsonData, "plunder_lime", ref plunder_lime);

            // attr is created on first use and kept after that. It is only overwritten when the
            // entry has an "attr" key.
            if (attr == null) attr = new attributeGroup();
            if (jsonData.Keys.Contains("attr")) attr.SetData(jsonData["attr"]);

            ConvertJson.To(jsonData, "record_idx", ref record_idx);
        }

        /// <summary>
        /// Clears only the clan fields, record_idx and attr. Result, names, points and times keep
        /// their values.
        /// </summary>
        public virtual void OnRelease()
        {
            clan_name = null;
            clan_mark = 0;
            record_idx = null;
            if (attr != null) attr.OnRelease();
        }
    }
    #endregion

    #region RECORD_DEFENCE
    //방어 기록 데이터 정보
    [Serializable]
    public class RECORD_DEFENCE : RECORD_MODULE
    {
        public string new_yn;

        public avatarInfo avatar;
        public deckInfo[] deck;

        public int revenge_cnt;
        public uint revenge_game_token;
        public double protect_end_time;

        /// <summary>
        /// OnRelease runs first so the avatar and deck start from their defaults before parsing.
        /// </summary>
        public RECORD_DEFENCE(JsonData jsonData)
        {
            OnRelease();
            SetData(jsonData);
        }

        /// <summary>
        /// True while the server time is at or before protect_end_time. The bound is inclusive.
        /// </summary>
        public bool IsProtect{
            get { return JalroRio.GlobalBase<TimeManager>.Instance.ServerTime <= protect_end_time; }
        }

        public override void SetData(JsonData jsonData)
        {
            // Checked before the base call so a null entry never reaches the avatar or deck
            // parsing below.
            if (jsonData == null) {
                OnRelease();
                return;
            }
            base.SetData(jsonData);

            ConvertJson.To(jsonData, "new_yn", ref new_yn);

            // avatar is a struct field, so SetData changes it in place.
            if (jsonData.Keys.Contains("avatar")) avatar.SetData(jsonData["avatar"]);

            // deck is replaced only when "deck" is present. An array gives one entry per element,
            // and a single object is wrapped as a one-element array.
            if (jsonData.Keys.Contains("deck")) {
                JsonData data = jsonData["deck"];
                if (data.IsArray) {
                    deck = new deckInfo[data.Count];
                    for (int i = 0; i < data.Count; i++) {
                        // Elements of a struct array are written in place through their index. A
                        // new array starts every element at zero before it is filled.
                        deck[i].SetData(data[i]);
                    }
                } else {
                    deck = new deckInfo[1];
                    deck[0].SetData(data);
                }
            }

            ConvertJson.To(jsonData, "revenge_cnt", ref revenge_cnt);
            ConvertJson.To(jsonData, "revenge_game_token", ref revenge_game_token);
            ConvertJson.To(jsonData, "protect_end_time", ref protect_end_time);
        }

        public override void OnRelease()
        {
            base.OnRelease();
            // Resets the avatar to level 1, then resets each deck entry before the array is
            // dropped.
            avatar.OnRelease();
            if (deck != null) {
                for (int i = 0; i < deck.Length; i++) {
                    deck[i].OnRelease();
                }
            }
            deck = null;
        }
        #region SubModule
        /// <summary>
        /// Reset gives unit 0, level 1 and costume 0. Level 1 is the default when nothing is
        /// parsed.
        /// </summary>
        public struct avatarInfo
        {
            public uint unit_idx;
            public byte avatar_level;
            public int costume_idx;

            public void SetData(JsonData jsonData )
            {
                if (jsonData == null) {
                    OnRelease();
                    return;
                }
                ConvertJson.To(jsonData, "unit_idx", ref unit_idx);
                ConvertJson.To(jsonData, "avatar_level", ref avatar_level);
                ConvertJson.To(jsonData, "costume_idx", ref costume_idx);
            }

            public void OnRelease()
            {
                unit_idx = 0;
                avatar_level = 1;
                costume_idx = 0;
            }
        }

        /// <summary>
        /// Reset gives unit 0 and level 1.
        /// </summary>
        public struct deckInfo
        {
            public uint unit_idx;
            public byte unit_level;

            public void SetData(JsonData jsonData)
            {
                if (jsonData == null) {
                    OnRelease();
                    return;
                }
                ConvertJson.To(jsonData, "unit_idx", ref unit_idx);
                ConvertJson.To(jsonData, "unit_level", ref unit_level);
            }

            public void OnRelease()
            {
                unit_idx = 0;
                unit_level = 1;
            }
        }

        #endregion
    }
    #endregion

    #region RECORD_ATTACK
    //공격 기록 데이터 정보
    [Serializable]
    public class RECORD_ATTACK : RECORD_MODULE
    {
        public RECORD_ATTACK(JsonData jsonData)
        {
            OnRelease();
            SetData(jsonData);
        }
    }
    #endregion

    #region Recored SubModule
    // 어트리뷰트 그룹 
    public class attributeGroup
    {
        /// <summary>
        /// Each side always holds an instance, so callers can read it without a null check.
        /// </summary>
        public attributeInfo a = new attributeInfo ();
        public attributeInfo d = new attributeInfo ();

        /// <summary>
        /// A null entry resets both sides. An empty text form returns and leaves both sides as they
        /// were. A missing "a" or "d" key resets only that side.
        /// </summary>
        public void SetData(JsonData jsonData)
        {
            if (jsonData == null) {
                OnRelease();
                return;
            }

            if (string.IsNullOrEmpty (jsonData.ToString ())) return;

            if (jsonData.Keys.Contains ("a")) a.SetData (jsonData["a"]);
            else a.OnRelease ();
            if (jsonData.Keys.Contains ("d")) d.SetData (jsonData["d"]);
            else d.OnRelease ();
        }

        public void OnRelease()
        {
            a.OnRelease();
            d.OnRelease();
        }   
    }
    // 어트리뷰투 
    public class attributeInfo
    {
        /// <summary>
        /// Starts empty, and OnRelease sets it back to empty.
        /// </summary>
        public string type = string.Empty;
        public int val = 0;

        public AVATAR_ATTR_TYPE attr_type;
        /// <summary>
        /// The result is cached in attr_type, but NONE also means "not looked up yet". A type that
        /// is missing from TableDefineConst is therefore looked up again on every read.
        /// </summary>
        public AVATAR_ATTR_TYPE Attr_Type{
            get{
                if (attr_type == AVATAR_ATTR_TYPE.NONE) {
                    if (string.IsNullOrEmpty(type)) {
                        attr_type = AVATAR_ATTR_TYPE.NONE;
                    }
                    TableDefineConst table = JalroRio.SingletonBase<TableManager>.Instance.Get<TableDefineConst>();
                    if (table.IsContainsKey(type)) {
                        
                        // The table value is cast straight to AVATAR_ATTR_TYPE.
                        attr_type = (AVATAR_ATTR_TYPE)table.GetValue(type);
                    } else {
                        attr_type = AVATAR_ATTR_TYPE.NONE;
                    }
                }
                return attr_type;
            } 
        }
        /// <summary>
        /// Reads type and val but leaves attr_type untouched. Only OnRelease clears the cached
        /// value.
        /// </summary>
        public void SetData(JsonData jsonData)
        {
            if (jsonData == null) {
                OnRelease();
                return;
            }
            if (string.IsNullOrEmpty (jsonData.ToString ())) {
                OnRelease ();
                return;
            } 

            ConvertJson.To(jsonData, "type", ref type);
            ConvertJson.To(jsonData, "val", ref val);
        }

        public void OnRelease()
        {
            type = string.Empty;
            val = 0;
            // Setting NONE makes the next Attr_Type read look the type up again.
            attr_type = Global.AVATAR_ATTR_TYPE.NONE;
        }
    }
    #endregion
    #region SlotModule
    /// <summary>
    /// Shows win or loss for one record through the lblResult label and the imgIcon sprite under
    /// the given transform.
    /// </summary>
    public class RESULTINFO_MODULE
    {
        public Transform trs;

        UILabel resultLabel;
        UISprite Icon;

        public RESULTINFO_MODULE(Transform _trs)
        {
            trs = _trs;
            resultLabel = trs.FindChild("lblResult").GetComponent<UILabel>();
            Icon = trs.FindChild("imgIcon").GetComponent<UISprite>();
        }

        /// <summary>
        /// isDefence picks the string pair: 10120003 or 10120004 for defence, 10120005 or 10120006
        /// otherwise.
        /// </summary>
        public void Set_Data(bool battleresult, bool isDefence = true)
        {
            if (resultLabel == null) resultLabel = trs.FindChild("lblResult").GetComponent<UILabel>();
            if (Icon == null) Icon = trs.FindChild("imgIcon").GetComponent<UISprite>();

            if (battleresult) {
                resultLabel.text = isDefence ? GlobalFunction.GetString(10120003) : GlobalFunction.GetString(10120005);
                Icon.spriteName = "Icon_Record_vic";
            } else {
                resultLabel.text = isDefence ? GlobalFunction.GetString(10120004) : GlobalFunction.GetString(10120006);
                Icon.spriteName = "Icon_Record_Fail";
            }

            // Resizes the icon to the sprite just chosen, since the win and loss sprites are
            // swapped on the same widget.
            Icon.MakePixelPerfect();
        }

        public void OnRelease()
        {
            trs = null;
            resultLabel = null;
            Icon = null;
        }
    }

    /// <summary>
    /// Holds the time, clan, name and rank widgets of one record row, found by fixed child paths.
    /// </summary>
    public class USERINFO_MODULE
    {
        Transform trs;
        public UILabel recordTimeLabel;

        public UIClanMarkSlot clanSprite;
        public UILabel clanLabel;

        public UISprite nameSprite;
        public UILabel nameLabel;

        public UISprite rankSprite;
        public UILabel rankLabel;

        public USERINFO_MODULE (Transform _trs)
        {
            trs = _trs;
            recordTimeLabel = trs.FindChild("Top/lblTime").GetComponent<UILabel>();
            clanSprite = trs.FindChild("Table/clan/Mark").GetComponent<UIClanMarkSlot>();
            // Starts with the default clan mark until Set_Data runs.
            clanSprite.SetDefault ();
            clanLabel = trs.FindChild("Table/clan/Label").GetComponent<UILabel>();
            nameSprite = trs.FindChild("Table/target/imgIcon").GetComponent<UISprite>();
            nameLabel = trs.FindChild("Table/target/Label").GetComponent<UILabel>();
            rankSprite = trs.FindChild("Table/ranking/imgIcon").GetComponent<UISprite>();
            rankLabel = trs.FindChild("Table/ranking/Label").GetComponent<UILabel>();
        }

        /// <summary>
        /// An empty clan name shows the default mark and string 10120010. A null name keeps the
        /// previous text. The icon beside the name is the league icon for the rank, taken from
        /// TablePVPLeague.
        /// </summary>
        public void Set_Data(string _date = "", string _clanname = null, int _clanMark = 0, string _name = "", int _rank = 0)
        {
            recordTimeLabel.text = _date;

            if (string.IsNullOrEmpty(_clanname)) {
                clanSprite.SetDefault();
                clanLabel.text = GlobalFunction.GetString(10120010);
            } else {
                clanLabel.text = _clanname;
                clanSprite.SetData (_clanMark);

            }
            
            if (_name != null) {
                nameLabel.text = _name;
            }
            nameSprite.spriteName = JalroRio.SingletonBase<TableManager>.Instance.Get<TablePVPLeague>().getLeagueIcon(_rank);

            rankLabel.text = _rank.ToString ();
        }

        public void OnRelease()
        {
            trs = null;
            recordTimeLabel = null;
            clanSprite = null;
            clanLabel = null;
            nameSprite = null;
            nameLabel = null;
            rankSprite = null;
            rankLabel = null;
        }
    }

    /// <summary>
    /// Shows an avatar and a row of minion slots for a defence deck.
    /// </summary>
    public class DECKINFO_MODULE
    {
        public UIAvatarInfo avatarInfo = null;
        public UIMinionSlot[] minionSlot = null;

        public DECKINFO_MODULE(Transform trs)
        {
            avatarInfo = trs.FindChild("AvatarInfo").GetComponent<UIAvatarInfo>();
            avatarInfo.SetDefault();

            // Passing true also collects slots on inactive children, so hidden slots are counted
            // too.
            minionSlot = trs.FindChild("Grid").GetComponentsInChildren<UIMinionSlot>(true);
            for (int i = 0; i < minionSlot.Length; i++) {
                minionSlot[i].SetDefault();
            }
        }

        /// <summary>
        /// Slot i takes deckinfo[i] while i is within the deck. The other slots, or all of them
        /// when the deck is null, go to default. Example: 5 slots and 3 entries give slots 0 to 2
        /// filled and slots 3 and 4 default. Entries beyond the slot count are not shown.
        /// </summary>
        public void Set_Data(RECORD_DEFENCE.avatarInfo avatarinfo, RECORD_DEFENCE.deckInfo[] deckinfo)
        {
            avatarInfo.SetData((int)avatarinfo.unit_idx, avatarinfo.costume_idx, false, avatarinfo.avatar_level);

            for (int i = 0; i < minionSlot.Length; i++) {
                if (deckinfo != null) {
                    if (i < deckinfo.Length) {
                        minionSlot[i].SetData((int)deckinfo[i].unit_idx, false, (int)deckinfo[i].unit_level);
                    } else {
                        minionSlot[i].SetDefault();
                    }
                } else {
                    minionSlot[i].SetDefault();
                }
            }
        }

        public void OnRelease()
        {
            if (avatarInfo != null) {
                avatarInfo.OnRelease();
                avatarInfo = null;
            }
            
            if (minionSlot != null) {
                for (int i = 0; i < minionSlot.Length; i++) {
                    minionSlot[i].OnRelease();
                    minionSlot[i] = null;
                }
                minionSlot = null;
            }
        }
    }

    /// <summary>
    /// Shows the points and resources taken in a battle, plus the gold attribute bonus from the
    /// record's attributes.
    /// </summary>
    public class LOSTRES_MODULE
    {
        UIItemInfo m_rank_point;
        UIItemInfo m_honor_point;

        UIItemInfo m_gold;
        UIItemInfo m_lime;

        UISprite m_imgGoldAttr;
        UILabel m_lblGoldAttr;

        UILabel m_lblPlunder;
        

        public LOSTRES_MODULE(Transform trs)
        {
            m_rank_point = trs.FindChild("Table/ranking").GetComponent<UIItemInfo>();
            m_honor_point = trs.FindChild("Table/honor").GetComponent<UIItemInfo>();
            m_gold = trs.FindChild("Table/gold").GetComponent<UIItemInfo>();
            m_lime = trs.FindChild("Table/lime").GetComponent<UIItemInfo>();
            m_imgGoldAttr = JalroRio.UITool.FindComponent<UISprite>(trs, "Table/plunder/imgArrow");
            m_lblGoldAttr = JalroRio.UITool.FindComponent<UILabel>(trs, "Table/plunder/lblValue");
            m_lblPlunder = JalroRio.UITool.FindComponent<UILabel>(trs, "Table/plunder/lblDesc");
        }

        /// <summary>
        /// GlobalFunction.GetAvatarAttributeValue decides whether a PvP gold bonus applies and
        /// writes its value into val. The description text is picked by attack or defence and by
        /// the sign of val.
        /// </summary>
        public void Set_Data(int rank, int gold, int lime, int honor, attributeGroup attr, bool isAttack)
        {
            m_rank_point.SetData_Count (rank);
            m_honor_point.SetData_Count (honor);
            m_gold.SetData_Count (gold);
            m_lime.SetData_Count (lime);

            double val = 0;
            bool activeGold = GlobalFunction.GetAvatarAttributeValue(UIResult_Manager.BattleMode.PVP, EDEF_ITEM_TYPE.GOLD, attr, ref val);
            SetAttr(m_imgGoldAttr, m_lblGoldAttr, activeGold, true, val);

            // Without an active gold attribute, the arrow, the value and the description are all
            // hidden.
            if (activeGold) {
                m_lblPlunder.gameObject.SetActive(true);

                if (isAttack) {
                    if (val > 0) m_lblPlunder.text = GlobalFunction.GetString(10120026);
                    else if (val < 0) m_lblPlunder.text = GlobalFunction.GetString(10120027);
                    else m_lblPlunder.text = GlobalFunction.GetString(10120028);
                } else {
                    if (val > 0) m_lblPlunder.text = GlobalFunction.GetString(10120023);
                    else if (val < 0) m_lblPlunder.text = GlobalFunction.GetString(10120024);
                    else m_lblPlunder.text = GlobalFunction.GetString(10120025);
                }
            } else {
                m_lblPlunder.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// A positive value shows the up triangle. Zero shows the gauge sprite. A negative value
        /// shows icon_triangle01 flipped by y scale -1. Example: 0.125 with per shows "+12.5%", and
        /// -0.1 shows "-10%".
        /// </summary>
        void SetAttr(UISprite img, UILabel label, bool use, bool per, double value)
        {
            if (use) {
                img.gameObject.SetActive(true);
                label.gameObject.SetActive(true);

                if (value > 0) {
                    img.spriteName = "icon_triangle02";
                    img.transform.localScale = VVector3.GetVec3(1, 1, 1);
                    // Without per, 1234 would show as "+1,234".
                    if (per) label.text = value.ToString("+0.#%");
                    else label.text = value.ToString("+#,0");
                } else {
                    if (value == 0) {
                        img.spriteName = "Gage_stun_gage";
                        img.transform.localScale = VVector3.GetVec3(1, 1, 1);
                    } else {
                        img.spriteName = "icon_triangle01";
                        img.transform.localScale = VVector3.GetVec3(1, -1, 1);
                    }

                    if (per) label.text = value.ToString("0.#%");
                    else label.text = value.ToString("#,0");
                }
            } else {
                img.gameObject.SetActive(false);
                label.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Drops references only. The widgets themselves are left as they are.
        /// </summary>
        public void OnRelease()
        {
            m_rank_point = null;
            m_honor_point = null;
            m_gold = null;
            m_lime = null;

            m_imgGoldAttr = null;
            m_lblGoldAttr = null;
            m_lblPlunder = null;
        }
    }
    #endregion
}
