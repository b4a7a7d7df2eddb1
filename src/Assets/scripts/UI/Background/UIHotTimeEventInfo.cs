/*
 * Shows the state of one hot-time event buff and defines the data it reads. HotTimeEventData
 * parses a buff type, a value and an end time from JSON into anti-cheat obscured fields. On
 * OnEnable, UIHotTimeEventInfo binds its widgets once. It then uses CheckBuff to compare the end
 * times in UserDataManager's HotTimeEvent table with TimeManager's server time and decide whether
 * the buff is live. For a single type it fills the value, remaining-time and description labels;
 * for ALL it only checks whether any event is live. In both cases it shows or hides m_objTarget to
 * match, and LateUpdate repeats the check each frame while the buff is live or m_checkRealTime is
 * set.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using LitJson;
using JalroRio;

namespace HotTimeEvent
{
    public class HotTimeEventData
    {
        private EHotTimeEventType    buff_type;
        private ObscuredInt          value;
        private ObscuredDouble       end_time;

        public HotTimeEventData(JsonData jsonData)
        {
            UpdateData(jsonData);
        }

        public EHotTimeEventType BuffType
        {
            get
            {
                return this.buff_type;
            }
        }

        public int Value
        {
            get
            {
                return (int)this.value;
            }
        }

        public double EndTime
        {
            get
            {
                return (double)this.end_time;
            }
        }

        public void UpdateData(JsonData jsonData)
        {
            int idx = 0;
            // "idx" is read into a plain int and then cast, so the enum comes from the numeric
            // index. "val" and "end_time" are written straight into the obscured fields by
            // reference.
            ConvertJson.To(jsonData, "idx", ref idx);
            this.buff_type = (EHotTimeEventType)idx;

            ConvertJson.To(jsonData, "val", ref this.value);
            ConvertJson.To(jsonData, "end_time", ref this.end_time);
        }
    }

    public class UIHotTimeEventInfo : MonoBehaviour
    {
        /// <summary>
        /// Chooses which event this widget tracks; ALL means any event.
        /// </summary>
        public EHotTimeEventType m_buffType;
        public GameObject        m_objTarget;
        public UISprite          m_imgBuff;
        public UILabel           m_lblBuff;
        public UILabel           m_lblRemainTime;
        public UILabel           m_lblExplain;

        public bool              IsActivateBuff
        {
            get
            {
                return m_isActivateBuff;
            }
        }

        /// <summary>
        /// While this is true, LateUpdate polls every frame even when no buff is live, so a buff
        /// that starts later appears without re-enabling the object.
        /// </summary>
        public bool              m_checkRealTime = true;
        private bool             m_isActivateBuff;
        private bool             m_isInit;

        /// <summary>
        /// A widget reference set in the inspector is kept. Otherwise it is searched by name under
        /// this object and then, if still missing, under m_objTarget. The button found on
        /// m_objTarget opens the event popup.
        /// </summary>
        private void Init()
        {
            if (false == m_isInit)
            {
                m_isInit = true;

                if (null != m_objTarget)
                {
                    UIButton btn = UITool.FindComponent<UIButton>(m_objTarget);

                    if (null != btn)
                    {
                        EventDelegate.Set(btn.onClick, new EventDelegate(OnClickBuffInfo));
                    }
                }

                if (null == this.m_imgBuff)
                {
                    m_imgBuff = UITool.FindComponent<UISprite>(this, "imgIcon");
                }

                if (null == this.m_imgBuff)
                {
                    m_imgBuff = UITool.FindComponent<UISprite>(m_objTarget, "imgIcon");
                }

                if (null == this.m_lblBuff)
                {
                    m_lblBuff = UITool.FindComponent<UILabel>(this, "lblValue");
                }

                if (null == this.m_lblBuff)
                {
                    m_lblBuff = UITool.FindComponent<UILabel>(m_objTarget, "lblValue");
                }

                if (null == this.m_lblRemainTime)
                {
                    m_lblRemainTime = UITool.FindComponent<UILabel>(this, "lblRemainTime");
                }

                if (null == this.m_lblRemainTime)
                {
                    m_lblRemainTime = UITool.FindComponent<UILabel>(m_objTarget, "lblRemainTime");
                }

                if (null == this.m_lblExplain)
                {
                    m_lblExplain = UITool.FindComponent<UILabel>(this, "lblExplain");
                }

                if (null == this.m_lblExplain)
                {
                    m_lblExplain = UITool.FindComponent<UILabel>(m_objTarget, "lblExplain");
                }
            }
        }

        private void OnEnable()
        {
            UpdateData();
        }

        private void LateUpdate()
        {
            // Once the buff has ended and m_checkRealTime is false, polling stops until OnEnable
            // runs UpdateData again.
            if (IsActivateBuff || m_checkRealTime)
            {
                CheckBuff();
            }
        }

        public void OnClickBuffInfo()
        {
            SingletonBase<UIManager>.Instance.Activate<UIPopupHotTimeEvent>();
        }

        public void UpdateData()
        {
            Init();

            CheckBuff();
        }

        private void CheckBuff()
        {
            // The flag is cleared first, so any path that finds no live event leaves the buff
            // reported as inactive.
            m_isActivateBuff = false;

            // With no event data the method returns before touching m_objTarget, which keeps its
            // previous visibility.
            if (GlobalBase<UserDataManager>.Instance.UsersEvent == null)
            {
                return;
            }

            // For ALL, the loop stops at the first event that has not yet ended, and no labels are
            // written.
            if (EHotTimeEventType.ALL == m_buffType)
            {
                foreach (var pair in GlobalBase<UserDataManager>.Instance.UsersEvent.HotTimeEvent)
                {
                    HotTimeEventData data = pair.Value;

                    m_isActivateBuff = m_isActivateBuff || (data.EndTime > GlobalBase<TimeManager>.Instance.ServerTime);

                    if (IsActivateBuff)
                    {
                        break;
                    }
                }
            }
            else
            {
                // A type that is absent from the table leaves the flag false and the labels
                // unchanged, and m_objTarget is then hidden below.
                if (GlobalBase<UserDataManager>.Instance.UsersEvent.HotTimeEvent.ContainsKey(m_buffType))
                {
                    HotTimeEventData data = GlobalBase<UserDataManager>.Instance.UsersEvent.HotTimeEvent[m_buffType];

                    m_isActivateBuff = (data.EndTime > GlobalBase<TimeManager>.Instance.ServerTime);

                    if (null != this.m_lblBuff)
                    {
                        // Value is divided by 100 before formatting, so 150 becomes 1.5.
                        float fValue = (float)data.Value / 100;
                        m_lblBuff.text = string.Format(GlobalFunction.GetString(10000089), fValue);
                    }

                    if (null != this.m_lblRemainTime)
                    {
                        // Remaining seconds are truncated to an int before formatting; for an
                        // event that has ended, the difference is zero or negative.
                        string value = UITool.ConvertTimeText((int)(data.EndTime - GlobalBase<TimeManager>.Instance.ServerTime));
                        m_lblRemainTime.text = string.Format(GlobalFunction.GetString(10050010), value);
                    }

                    if (null != this.m_lblExplain)
                    {
                        m_lblExplain.text = GetBuffExplain( data.Value );
                    }
                }
            }

            if (null != m_objTarget)
            {
                m_objTarget.SetActive(IsActivateBuff);
            }
        }

        /// <summary>
        /// Maps the three listed values to icon sprites, for example 150 to "icon_Event_Buff_x15";
        /// any other value gives an empty name.
        /// </summary>
        private string GetBuffIconSpriteName(int value)
        {
            switch (value)
            {
                case 130:
                    {
                        return "icon_Event_Buff_x13";
                    }
                case 150:
                    {
                        return "icon_Event_Buff_x15";
                    }
                case 200:
                    {
                        return "icon_Event_Buff_x2";
                    }
            }

            return string.Empty;
        }

        /// <summary>
        /// Only PVE and PVP have description strings, and they receive value minus 100, so 150
        /// formats as 50. Other types return an empty string.
        /// </summary>
        private string GetBuffExplain(int value)
        {
            int idx = 0;

            switch (this.m_buffType)
            {
            case EHotTimeEventType.PVE:
                {
                    idx = 10000064;
                }
                break;
            case EHotTimeEventType.PVP:
                {
                    idx = 10000065;
                }
                break;
            }

            if( idx != 0 )
            {
                return string.Format(GlobalFunction.GetString(idx), value - 100);
            }

            return string.Empty;
        }
    }
}
