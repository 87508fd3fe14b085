using System;
using UnityEngine;

/// <summary>
/// Type of shake to perform
/// </summary>
[Flags] public enum GoShakeType {
	/// <summary>
	/// The values are distinct powers of two so they can be combined, for example Position | Eulers
	/// == 5.
	/// </summary>
	Position = 1,
	Scale = 2,
	Eulers = 4
}
