/*
 * Declares an empty class with only a parameterless constructor; it holds no state and does
 * nothing.
 */
namespace UIClan.Lab
{
	public class UIResearchInfo
	{

		public UIResearchInfo()
		{
        }
	}
}
