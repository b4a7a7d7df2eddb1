// Small working version of UniClipboard written for this project: the clipboard is a string in memory.
public class UniClipboard
{
	private static string s_text = "";

	public static void SetText(string str)
	{
		s_text = str;
	}

	public static string GetText()
	{
		return s_text;
	}
}
