/*
 * Subtype of SEData that lets jingle data be cast and built separately.
 */
using Jalriren.Sound;
using UnityEngine;

namespace Jalriren.Sound {
    public class JingleData : SEData { }
}
