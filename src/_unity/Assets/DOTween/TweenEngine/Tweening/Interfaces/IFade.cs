/*
 * Requires a float property named Range that can be both read and written.
 */
using System;


public interface IFade
{
	float Range
	{
		get;
		set;
	}
}
