/// <summary>
/// Holds effect timing values; each stays 0 until assigned.
/// </summary>
public class BuildingTimer
{
    public double get_time = 0;					// 획득 이펙트 발생하기위한 틱(Tick)
    public double output_up_start_time = 0;		// 생산기의 자원 업적 이펙트 비주얼 표시 시작 타이머
    public double output_up_end_time = 0;		// 생산기의 자원 업적 이펙트 비주얼 표시 종료
    public double status_end_time = 0;			// 상태 변경 이펙트 비주얼 표시 종료 타이머
}
