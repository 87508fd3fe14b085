/*
 * Holds the outcome of a level-up for one unit: previous experience values, experience and merit
 * points added, times leveled, and newly learned abilities.
 */
using System.Collections.Generic;

namespace Jalriren.VO {
    public class LevelUpResultUnitVO {
        public UnitVO unitVO;
        public int levelup_times;
        public int exp_old;
        public int exp_next_old;
        public int merit_exp_old;
        public int add_exp;
        public int add_merit_point;
        public List<ActiveAbilityVO> learnedActiveAbilityVOs;
        public List<PassiveAbilityVO> learnedPassiveAbilityVOs;
        public List<PassiveAbilityVO> learnedHeroinePassiveAbilityVOs;
    }
}
