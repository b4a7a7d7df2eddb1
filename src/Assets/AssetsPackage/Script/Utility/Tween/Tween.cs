using UnityEngine;

namespace AnimationOrTween
{
	/// <summary>
	/// Direction that tweening should play when the corresponding collider or trigger is hit.
	/// </summary>

	public enum Direction
	{
		/// <summary>
		/// Negating Forward's integer value gives Reverse; Toggle is 0 and so the default.
		/// </summary>
		Reverse = -1,
		Toggle = 0,
		/// <summary>
		/// Forward is 1, the same integer as DisableAfterForward.
		/// </summary>
		Forward = 1,
	}

	/// <summary>
	/// Flags used to determine what will happen if the game object is disabled in the middle of a tween process.
	/// </summary>

	public enum DisableCondition
	{
		/// <summary>
		/// DoNotDisable follows -1, so it is 0 (the default) and DisableAfterForward is 1.
		/// </summary>
		DisableAfterReverse = -1,
		DoNotDisable,
		DisableAfterForward,
	}

	/// <summary>
	/// Flags specifying what to do with the game object that was just enabled.
	/// </summary>

	public enum EnableCondition
	{
		/// <summary>
		/// Do nothing, just leave it enabled.
		/// </summary>
		DoNothing = 0,

		/// <summary>
		/// Enable the game object and play all the tweens on it. This is the default option.
		/// </summary>
		EnableThenPlay = 1,

		/// <summary>
		/// Manually keep track of the game object's active state. Enables tweens to work with disabled widgets.
		/// If you use this option then you need to call the ResetToBeginning, PlayForward, or PlayReverse
		/// when this happens, a good example being a window or something that pops up when you click a button.
		/// </summary>
		IgnoreDisabledState = 2,
	}
}
