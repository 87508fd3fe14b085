/*
 * Holds tutorial progress as a current step and its step list, with fixed unit, region, party size
 * and key ring name constants.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Jalriren.VO{
  public class TutorialVO{

    public const int TUTORIAL_UNIT_CODE = 606;
    public const int TUTORIAL_REGION_CODE = 2;
    public const int TUTORIAL_PARTY_NUM = 3;
    public static string TUTORIAL_KEYRING_NAME = "KeyRingListItemTutorial";

    public int current_step;
    public List<StepVO> stepVOs;

    public TutorialVO() {
    }

  }
}
