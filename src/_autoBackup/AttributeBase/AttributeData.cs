/*
 * Holds a unit's stat values. Each stat keeps a base (org), a current value (now), a flat bonus
 * (fix) and a percent bonus (pct), plus a floor (min) set at construction. NowValue returns (now +
 * fix) * (1 + pct), and NowReverseValue returns (now - fix) * (1 - pct). Both results are raised
 * to min, and the integer kinds floor them first. Init sets the base and current value to one
 * number and zeroes both bonuses.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[System.Serializable]
public abstract class AttributeData<T>
{
    protected AttributeData()
    {
    }

    protected T min;

    protected T org;
    protected T now;
    protected T fix;

    /// <summary>
    /// Stored as a fraction: 0.1 adds 10%.
    /// </summary>
    protected ObscuredFloat pct;

    public T OrgValue { get { return org; } }
    public T FixValue { get { return fix; } set { fix = value; } }
    public float PctValue { get { return pct; } set { pct = value; } }

    public abstract T NowValue { get; set; }
    public abstract T NowReverseValue { get; set; }
    public abstract ObscuredFloat NowRate { get; }

    public abstract void Init(T value);
}

/// <summary>
/// 체력 속성
/// </summary>
[System.Serializable]
public class AttributeDataHP : AttributeData<ObscuredInt>
{
    public AttributeDataHP(ObscuredInt min)
    {
        this.min = min;
    }

    public override ObscuredInt NowValue
    {
        get
        {
            // Example: now 100, fix 20 and pct 0.1 give floor(132.0) = 132; a result below min
            // returns min.
            ObscuredInt value = Mathf.FloorToInt((now + fix) * (1f + pct));

            if (value < min)
                return min;

            return value;
        }
        set
        {
			// Setting a value below now lowers now and drops the bonus; setting one at or above it
			// keeps now and stores the gap in fix. With now 100, setting 80 gives now 80 and fix
			// 0, and setting 120 gives fix 20, so NowValue reads 120 when pct is 0.
			ObscuredInt v = value;
            if (v < now)
            {
                now = v;
                fix = 0;
            }
            else
            {
                v = v - now;
                fix = v;
            }
        }
    }

    /// <summary>
    /// HP 게이지 계산용
    /// </summary>
    public ObscuredInt RealHP { get {return now;} }

    public override ObscuredInt NowReverseValue
    {
        get
        {
            ObscuredInt value = Mathf.FloorToInt((now - fix) * (1f - pct));

            if (value < min)
                return min;

            return value;
        }
        set
        {
            now = value;
        }
    }

    public override ObscuredFloat NowRate
    {
        get 
        {
            // A zero base returns 0 instead of dividing by zero; otherwise, e.g., a NowValue of 50
            // over an OrgValue of 200 gives 0.25.
            if ((int)OrgValue == 0f)
                return 0f;

            return (float)(int)NowValue / (int)OrgValue;            
        }
    }

    public override void Init(ObscuredInt value)
    {
        // AttributeBase.Reset calls this with 0 for every stat; afterwards NowValue equals the
        // value until bonuses are set.
        org = now = value;
        fix = 0;
        pct = 0f;
    }
}

/// <summary>
/// int형 속성
/// </summary>
[System.Serializable]
public class AttributeDataInt : AttributeData<ObscuredInt>
{
    public AttributeDataInt(ObscuredInt min)
    {
        this.min = min;
    }

    public override ObscuredInt NowValue
    {
        get
        {
            ObscuredInt value = Mathf.FloorToInt((now + fix) * (1f + pct));

            if (value < min)
                return min;

            return value;
        }
        set
        {
            now = value;
        }
    }

    public override ObscuredInt NowReverseValue
    {
        get
        {
            ObscuredInt value = Mathf.FloorToInt((now - fix) * (1f - pct));

            if (value < min)
                return min;

            return value;
        }
        set
        {
            now = value;
        }
    }

    public override ObscuredFloat NowRate
    {
        get
        {
            if ((int)OrgValue == 0f)
                return 0f;

			float value = NowValue / (float)OrgValue;

			return value;
		}
    }

    public override void Init(ObscuredInt value)
    {
        org = now = value;
        fix = 0;
        pct = 0f;
    }
}

/// <summary>
/// float형 속성
/// </summary>
[System.Serializable]
public class AttributeDataFloat : AttributeData<ObscuredFloat>
{
    public AttributeDataFloat(ObscuredFloat min)
    {
        this.min = min;
    }

    public override ObscuredFloat NowValue
    {
        get
        {
            float value = (now + fix) * (1f + pct);

            if (value < min)
            {
                return min;
            }

            return value;
        }
        set
        {
            now = value;
        }
    }

    public override ObscuredFloat NowReverseValue
    {
        get
        {
            float value = (now - fix) * (1f - pct);

            if (value < min)
            {
                return min;
            }
            return value;
        }
        set
        {
            now = value;
        }
    }

    public override ObscuredFloat NowRate
    {
        get { return NowValue / (float)OrgValue; }
    }

    public override void Init(ObscuredFloat value)
    {
        org = now = value;
        fix = 0f;
        pct = 0f;
    }
}
