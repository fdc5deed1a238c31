/*
 * Flag set for end caps; ShowBoth (3) equals ShowLeft | ShowRight.
 */
using System;

namespace LanlaRo
{
	[Flags]
	public enum CapsPosition
	{
		ShowNone = 0,   // 00000000
		ShowLeft = 1,   // 00000001
		ShowStart = ShowLeft,
		ShowRight = 2,  // 00000010
		ShowBoth = 3
	}
}
