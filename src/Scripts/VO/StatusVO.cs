/*
 * Holds a unit's combat parameters as ints: HP, MP, physical and magical offence and defence,
 * mind, agility, double_ratio and eight attribute resistances. Two static methods combine two
 * instances field by field into a new object. One gives the change from the first instance to the
 * second, and the other gives their total, so the inputs stay unmodified. A field added later
 * carries over only if it is also added to both methods by hand.
 */
using System;

namespace Jalriren.VO {
	[Serializable]
	public class StatusVO {
		public int hp;
		public int mp;
		public int physical_offence;
		public int physical_defence;
		public int magical_offence;
		public int magical_defence;
        public int mind;
		public int agility;
		public int double_ratio;
		/// <summary>
		/// The resistance fields use the same attribute number suffixes as the offense and defense
		/// fields of PassiveAbilityVO.
		/// </summary>
		public int resistance_attr1;
		public int resistance_attr2;
		public int resistance_attr3;
		public int resistance_attr10;
		public int resistance_attr11;
		public int resistance_attr12;
		public int resistance_attr20;
		public int resistance_attr21;

        /// <summary>
        /// Returns vo2 minus vo1 for each of the 17 fields; hp 100 in vo1 and 130 in vo2 gives +30,
        /// and a drop gives a negative value.
        /// </summary>
        public static StatusVO GetDiffStatusVO(StatusVO vo1, StatusVO vo2) {
            // A null argument throws as soon as its fields are read.
            StatusVO tmpVO = new StatusVO ();
            tmpVO.hp = vo2.hp - vo1.hp;
            tmpVO.mp = vo2.mp - vo1.mp;
            tmpVO.physical_offence = vo2.physical_offence - vo1.physical_offence;
            tmpVO.physical_defence = vo2.physical_defence - vo1.physical_defence;
            tmpVO.magical_offence = vo2.magical_offence - vo1.magical_offence;
            tmpVO.magical_defence = vo2.magical_defence - vo1.magical_defence;
            tmpVO.agility = vo2.agility - vo1.agility;
            tmpVO.mind = vo2.mind - vo1.mind;
            tmpVO.double_ratio = vo2.double_ratio - vo1.double_ratio;
            tmpVO.resistance_attr1 = vo2.resistance_attr1 - vo1.resistance_attr1;
            tmpVO.resistance_attr2 = vo2.resistance_attr2 - vo1.resistance_attr2;
            tmpVO.resistance_attr3 = vo2.resistance_attr3 - vo1.resistance_attr3;
            tmpVO.resistance_attr10 = vo2.resistance_attr10 - vo1.resistance_attr10;
            tmpVO.resistance_attr11 = vo2.resistance_attr11 - vo1.resistance_attr11;
            tmpVO.resistance_attr12 = vo2.resistance_attr12 - vo1.resistance_attr12;
            tmpVO.resistance_attr20 = vo2.resistance_attr20 - vo1.resistance_attr20;
            tmpVO.resistance_attr21 = vo2.resistance_attr21 - vo1.resistance_attr21;
            return tmpVO;
        }
        /// <summary>
        /// Adds all 17 fields of both inputs; hp 100 and 30 give 130, and argument order does not
        /// change the result.
        /// </summary>
        public static StatusVO GetSumStatusVO(StatusVO vo1, StatusVO vo2)
        {
            StatusVO tmpVO = new StatusVO();
            tmpVO.hp = vo2.hp + vo1.hp;
            tmpVO.mp = vo2.mp + vo1.mp;
            tmpVO.physical_offence = vo2.physical_offence + vo1.physical_offence;
            tmpVO.physical_defence = vo2.physical_defence + vo1.physical_defence;
            tmpVO.magical_offence = vo2.magical_offence + vo1.magical_offence;
            tmpVO.magical_defence = vo2.magical_defence + vo1.magical_defence;
            tmpVO.agility = vo2.agility + vo1.agility;
            tmpVO.mind = vo2.mind + vo1.mind;
            tmpVO.double_ratio = vo2.double_ratio + vo1.double_ratio;
            tmpVO.resistance_attr1 = vo2.resistance_attr1 + vo1.resistance_attr1;
            tmpVO.resistance_attr2 = vo2.resistance_attr2 + vo1.resistance_attr2;
            tmpVO.resistance_attr3 = vo2.resistance_attr3 + vo1.resistance_attr3;
            tmpVO.resistance_attr10 = vo2.resistance_attr10 + vo1.resistance_attr10;
            tmpVO.resistance_attr11 = vo2.resistance_attr11 + vo1.resistance_attr11;
            tmpVO.resistance_attr12 = vo2.resistance_attr12 + vo1.resistance_attr12;
            tmpVO.resistance_attr20 = vo2.resistance_attr20 + vo1.resistance_attr20;
            tmpVO.resistance_attr21 = vo2.resistance_attr21 + vo1.resistance_attr21;
            return tmpVO;
        }
    }
}
