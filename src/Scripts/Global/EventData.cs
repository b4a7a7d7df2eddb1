/// <summary>
/// 컨트롤러 이벤트 (IController.AddEvent)
/// eventType : 컨트롤러의 EVENT_TYPE 값, -1 이면 이벤트 없음
/// </summary>
public class EventData
{
	public int eventType;
	public object[] args;
	public bool isProcessing;

	public EventData()
	{
		eventType = -1;
	}

	public EventData(int eventType, params object[] args)
	{
		this.eventType = eventType;
		this.args = args;
	}

	public void SetData(EventData eventData)
	{
		eventType = eventData.eventType;
		args = eventData.args;
	}
}
