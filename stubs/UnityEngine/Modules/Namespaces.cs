// Unity namespaces that src/ imports without using any of their types: one holder type each, so the `using` lines resolve.
namespace UnityEngine.UI
{
	// Stand-in for uGUI's Text: the game draws its UI with NGUI and never uses it.
	public class Text : Behaviour
	{
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();
}

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler
	{
	}
}

namespace UnityEngine.Assertions
{
	public class AssertionException : System.Exception
	{
		public AssertionException(string message) : base(message)
		{
		}
	}
}
