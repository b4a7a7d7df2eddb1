/*
 * Tracks an obscured budget made of a set cost plus destroyed amounts, measured against used
 * amounts, and latches an overuse flag once use exceeds what is available.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;

[Serializable]
public class Memo
{
    private ObscuredInt destroyAmount;
    private ObscuredInt useAmount;
    private ObscuredInt cost;
    private ObscuredBool isOverused = false;

    public int a { get { return (int)destroyAmount; } }
    public int b { get { return (int)useAmount; } }
    public int c { get { return (int)cost; } }

    public bool Check()
    {
        return isOverused;
    }

    // 소멸
    public void Add_Destroy(int _a)
    {
        destroyAmount += _a;
    }

    // 소비
    public void Add_Use(int _b)
    {
        useAmount += _b;

        // The flag latches: later destroy additions do not clear it; only Clear does, and Clear
        // keeps the cost. Example: cost 10, destroyed 2 and used 13 gives 13 > 12, so the flag is
        // set and Get_Remain returns -1.
        if (!isOverused && cost + destroyAmount < useAmount)
            isOverused = true;
    }

    public void Set_Cost(int _c)
    {
        cost = _c;
    }

    public int Get_Remain()
    {
        return cost + destroyAmount - useAmount;
    }

    public void Clear()
    {
        destroyAmount = 0;
        useAmount = 0;
        isOverused = false;
    }
}
