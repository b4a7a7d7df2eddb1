using System;
using UnityEngine;

/// <summary>
/// Flags occupy bits 24 to 26, so they can be OR-ed together; None clears all.
/// </summary>
[Flags]
public enum tk2dTileFlags
{
	None = 0,
	// <summary>
	// To flip X coordinate, set this - FlipX && Rot90 also causes a flip in Y
	// </summary>  
	FlipX = 0x1000000,
	// <summary>
	// To flip Y coordinate, set this - FlipY && Rot90 also causes a flip in X
	// </summary>  
	FlipY = 0x2000000,
	// <summary>
	// Rotate 90 degrees
	// </summary>  
	Rot90 = 0x4000000,
}
