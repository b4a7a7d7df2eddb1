using UnityEngine;
using System.Runtime;

using CodeStage.AdvancedFPSCounter.Labels;

namespace CodeStage.AdvancedFPSCounter
{
	/// <summary>
	/// Defines possible Advanced FPS Counter operation modes.
	/// </summary>
	/// <seealso cref="AFPSCounterOperationMode"/>
	public enum OperationMode : byte
	{
		// Does not create needed components in the game
		Disabled,
		// Creates needed components only if build is a Release build (for hidden measuring like in the massive MMO titles)
		Background,
		// Creates needed components all the time (for debugging)
		Normal
	}

	/// <summary>
	/// Same members in the same order as OperationMode, so byte values 0 to 2 correspond one to
	/// one.
	/// </summary>
	public enum AFPSCounterOperationMode : byte
	{
		/// <summary>Does not create needed components in the game</summary>
		Disabled,
		/// <summary>Creates needed components only if build is a Release build (for hidden measuring like in the massive MMO titles)</summary>
		Background,
		/// <summary>Creates needed components all the time (for debugging)</summary>
		Normal
	}

	/// <summary>
	/// Byte-backed; Normal is 0 and so the default level.
	/// </summary>
	public enum FPSLevel : byte
	{
		Normal,
		Warning,
		Critical
	}
}


namespace CodeStage.AdvancedFPSCounter.Labels
{
	/// <summary>
	/// Center anchors take 4 and 5 after the four corners; values are fixed explicitly.
	/// </summary>
	public enum LabelAnchor : byte
	{
		UpperLeft = 0,
		UpperRight = 1,
		LowerLeft = 2,
		LowerRight = 3,
		UpperCenter = 4,
		LowerCenter = 5
	}
}
