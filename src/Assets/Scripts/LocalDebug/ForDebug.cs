/*
 * At start, and only in development builds, turns on every direct child of this object; other
 * builds leave the children unchanged.
 */
using UnityEngine;
using Jalriren.Core;

namespace Jalriren.LocalDebug
{
    public class ForDebug : MonoBehaviour {

        void Start () {
            if (App.Instance.IsDevelopmentBuild) {
                foreach (Transform child in transform) {
                    child.gameObject.SetActive(true);
                }
            }
        }
    }
}
