/*
 * Holds one unit's hp and mp inside a tower. ConvertFromUnitVO starts both at the unit's maxima
 * and leaves id at 0.
 */
using UnityEngine;

namespace Jalriren.VO{
  public class TowerUnitVO {

    public int id;
    
    public int unit_id;

    public int hp;

    public int mp;


    public TowerUnitVO() {
    }


    public static TowerUnitVO ConvertFromUnitVO( UnitVO vo ){
      var tovo = new TowerUnitVO();
      tovo.unit_id = vo.id;
      tovo.hp = vo.max_hp;
      tovo.mp = vo.max_mp;
      return tovo;
    }
  }
}
