/*
 * Holds one wall's hp, kind and required power, and builds its display name, attribute name and
 * description from kind.
 */
using System;

namespace Jalriren.VO{
  [Serializable]
  public class WallMasterVO {

    public const string WALL_NAME = "千引の岩：";

    public enum KIND{
      HP = 1,
      PHYSICAL,
      MAGICAL
    }
    public readonly string[] WALL_NAMES = new string[3]{"HP","物理攻撃","魔法攻撃"};
    public readonly string[] ATTRIBUTE_NAMES = new string[3]{"HP","物理攻撃力","魔法攻撃力"};


    public int hp;
    public int kind;
    public int required_power;

    public WallMasterVO() {
    }

    public string name{
      get {
        // kind is 1-based like KIND, so kind 2 (PHYSICAL) reads index 1 of each three-item name
        // array.
        return WALL_NAME + WALL_NAMES[kind-1];
      }
    }

    public string description{
      get {
        // Joins attribute_name and required_power into two lines of text.
        return "式姫の"+attribute_name+"を捧げることで破壊できる。"+"\n"+"ただし、各式姫からのダメージを"+required_power+"無効化する。";
      }
    }

    public string attribute_name{
      get {
        return ATTRIBUTE_NAMES[kind-1];
      }
    }


  }
}
