/*
 * Holds one tower chest: id, drop time and a sealed duration in seconds.
 */
using UnityEngine;

namespace Jalriren.VO{
  public class TowerChestVO {

    public int id;
    public System.DateTime dropped_at;
    public int sealed_seconds;

    public TowerChestVO() {
    }
  }
}
