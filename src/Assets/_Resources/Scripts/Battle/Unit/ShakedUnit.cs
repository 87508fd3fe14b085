/*
 * Jitters this object around its local origin in a short burst after StartShake, then pins it back
 * to the origin.
 */
using System;

using UnityEngine;

namespace Jalriren.Battle.Unit
{
  public class ShakedUnit : MonoBehaviour
  {
    private const float SHAKE_START_TIME = 0.2f;
    private const float SHAKE_INVERVAL   = 0.04f;
    private const int   SHAKE_START_COUNT = 5;
    private const float SHAKE_RANGE = 0.25f;

    private float _shakedTime;
    private int   _shakedCount;

    // ------------------------------------------------------------------------
    public void StartShake()
    {
      _shakedTime = SHAKE_START_TIME;
      _shakedCount = SHAKE_START_COUNT;
    }

    // ------------------------------------------------------------------------
    void Update()
    {
      if (_shakedTime <= 0f)
      {
        _shakedTime = 0f;
        // While idle this runs every frame, holding the object at its parent's origin and
        // overwriting any other local movement.
        transform.localPosition = new Vector3(0, 0, 0);
      }
      else
      {
        // A new random offset is taken each time the remaining time falls to count * 0.04. The
        // five jumps therefore land about 0.04 s apart, at 0.2, 0.16, 0.12, 0.08 and 0.04 s
        // remaining.
        if (_shakedCount * SHAKE_INVERVAL >= _shakedTime)
        {
          var x = UnityEngine.Random.Range(-SHAKE_RANGE, SHAKE_RANGE);
          var y = UnityEngine.Random.Range(-SHAKE_RANGE, SHAKE_RANGE);
          transform.localPosition = new Vector3(x, y, 0);
          _shakedCount--;
        }
        _shakedTime -= Time.deltaTime;
      }
    }
  } // end ShakedUnit
} // namespace Jalriren.Battle.Unit
