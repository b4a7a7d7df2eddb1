using LitJson;
/// <summary>
///  ConvertJsonExtension
/// JsonData 확장 메서드 : jsonData.To("key", ref value) 형태로 ConvertJson 을 호출
/// </summary>
public static class ConvertJsonExtension
{
	public static void To(this JsonData jsonData, string key, ref int refValue)
	{
		ConvertJson.To(jsonData, key, ref refValue);
	}
}
