using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Plain data holder; numbers default to 0 and prefab to null.
/// </summary>
public class MapData
{
	public int		size_x;		// 맵 X 사이즈
	public int		size_z;		// 맵 Z 사이즈
	public float	length;		// 맵 일의 단위 
	public string	prefab;		// 맵 메쉬 프리팹 파일 명(파일 명만 기입)
}
