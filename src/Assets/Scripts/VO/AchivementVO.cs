/*
 * Holds integer-keyed tallies of damage taken, damage given and healing, each paired with a
 * matching count dictionary.
 */
using System.Collections.Generic;

namespace Jalriren.VO
{
    //
    // AchievementVO
    //
        
    public class AchievementVO
    {
        public Dictionary<int, int> takeDamages;
        public Dictionary<int, int> takeDamagesCount;
        public Dictionary<int, int> giveDamages;
        public Dictionary<int, int> giveDamagesCount;
        public Dictionary<int, int> heal;
        public Dictionary<int, int> healCount;
    }
}
