/*
 * Serializable container that holds four separate bytes, b1 through b4.
 */
using System;

namespace CodeStage.AntiCheat.Common
{
	[Serializable]
	public struct ACTkByte4
	{
		public byte b1, b2, b3, b4;
	}
}
