/*
 * Holds client-wide state: the current mode code, a battle effect type, three volume levels and a
 * battle restart flag.
 */
using Jalriren.Core;
using Jalriren.Proxy;

namespace Jalriren.Core
{
public class AppMain
{
	/// <summary>
	/// Meant to hold one of the MODE_ constants, though setMode accepts any int.
	/// </summary>
	public int mode;

	public int battle_effect_type;

	/// <summary>
	/// All three volumes start at 80.
	/// </summary>
	public int main_volume = 80;
	public int se_volume = 80;
	public int bgm_volume = 80;

	public bool battleCanRestartApiCalled;

	public const int MODE_NONE = 0;

	/// <summary>
	/// Codes are grouped by tens per phase, from character making through opening, player making
	/// and init to the field at 100.
	/// </summary>
	public const int MODE_CHAR_MAKE_INIT = 10;
	public const int MODE_CHAR_MAKE_LOOP = 11;

	public const int MODE_OPENING_INIT = 20;
	public const int MODE_OPENING_INIT_WAIT = 21;
	public const int MODE_OPENING_LOOP = 22;

	public const int MODE_PLAYER_MAKE_INIT = 30;
	public const int MODE_PLAYER_MAKE_LOOP = 31;
	
	public const int MODE_INIT_FAYE_START = 40;
	public const int MODE_INIT_START = 41;
	public const int MODE_INIT_WAIT = 42;
	public const int MODE_DATA_INIT_WAIT = 43;
	public const int MODE_LOOP = 44;

	public const int MODE_FIELD_INIT = 100;
	public const int MODE_FIELD_LOOP = 101;


	public void setMode(int a_mode)
	{
		this.mode = a_mode;
	}
	
}
}
