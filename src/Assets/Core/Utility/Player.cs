/*
 * Holds a saved player ID, which starts at zero.
 */
namespace Jalriren.Core
{
    public class PlayerID: SavableSingleton<PlayerID>
    {
        public int playerID = default(int);
    }
}
