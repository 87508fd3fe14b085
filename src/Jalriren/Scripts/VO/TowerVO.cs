/*
 * Holds tower state: units with their current hp, chests, the revive time and the current area. It
 * answers death checks by unit_id and looks up the latest region master in App.core tables.
 */
using UnityEngine;
using System.Collections.Generic;

using UniLinq;
using System;

namespace Jalriren.VO{

  public class TowerVO{

    public List<TowerUnitVO> units = new List<TowerUnitVO>();

    public List<TowerChestVO> chests = new List<TowerChestVO>();
    public DateTime last_revived_at;
    public int current_area_code;
    public int tower_code;

    public TowerVO() {
    }

    public bool isIncludeDeadUnit( List<int> ids ){
      // Returns true when at least one listed id matches a unit whose hp is at or below zero. Ids
      // that are not in units are ignored.
      return units.Where(a=>ids.Contains(a.unit_id)).Count(a=>a.hp<=0) > 0;
    }

    public bool isDeadUnit( int unit_id ){
      var unit = units.FirstOrDefault(a=>a.unit_id == unit_id);
      if( unit == null ) return false;
      return unit.hp <= 0;
    }

    public RegionMasterVO LatestRegionMaster(){
      // Takes areas of region_kind 3 up to current_area_code, and the highest region_code among
      // them selects the region master. If there are none, it falls back to the last kind 3 region
      // in enumeration order, which is null if no such region exists.
      var currentAreaMaster = Core.App.core.areaMasterDic.Values.Where(vo=>vo.region_kind == 3 && vo.code <= current_area_code);
      RegionMasterVO lastRegionMaster = null;
      if( currentAreaMaster.Any() ){
        var lastRegionCode = currentAreaMaster.Max(vo=>vo.region_code);

        lastRegionMaster = Core.App.core.regionMasterDic[lastRegionCode];
      }
      if( lastRegionMaster == null ){
        lastRegionMaster = Core.App.core.regionMasterDic.Values.Where(vo => vo.kind == 3).LastOrDefault();
      }
      return lastRegionMaster;
    }
  }
}
