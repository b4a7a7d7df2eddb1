using System;

[Serializable]
public class SFXData
{
    /// <summary>
    /// Both strings default to empty, not null, when the object is constructed.
    /// </summary>
    public String audioClipName = String.Empty;	// 오디오 파일 이름

    public String cappedID = String.Empty;
}
