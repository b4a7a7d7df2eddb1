using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Scale defaults to 1, so entries without a scale keep their size.
/// </summary>
public class ObstacleData
{
	public int		idx		= 0;				// 설치물 IDX
    public int      pos_x   = 0;                // X 위치
    public int      pos_z   = 0;                // Z 위치
    public double   scale   = 1d;               // 스케일
}
