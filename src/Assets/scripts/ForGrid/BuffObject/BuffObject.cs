using UnityEngine;

// 버프 정보 (버프 인덱스, 레벨, 버프를 건 대상)
public class BuffObject
{
    public int[] buffIndexes;
    public int buffLevel;
    public Transform bufferTransform;

    /// <summary>
    /// Keeps the given array by reference, so later changes by the caller show here.
    /// </summary>
    public BuffObject(int[] buffIndexes, int buffLevel, Transform bufferTransform)
    {
        this.buffIndexes = buffIndexes;
        this.buffLevel = buffLevel;
        this.bufferTransform = bufferTransform;
    }
}
