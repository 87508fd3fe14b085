/*
 * Holds the 3D placement body of a garden object. Its footprint-scaled trigger collider tracks
 * overlapping buildings to decide whether the current spot is free, and RoundPos snaps it to the
 * tile grid. It links both ways with a GardenBuilding, whose VO supplies the footprint that
 * RoundPos reads, so gb2d must be set before snapping. Execute pushes the world position to the 2D
 * chip.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using Jalriren.VO;
using Jalriren.Util;

namespace Scenes.Garden
{
    public class GardenBuilding3d : GardenObject3d
    {
        GardenBuilding _gb2d;
        GardenObjectVO _gardenObjectVO;
        Vector3 _dragStartPos = Vector3.zero;

        List<Collider> _currentColliderList = new List<Collider>();

        public GardenBuilding gb2d
        {
            get { return _gb2d; }
            set { _gb2d = value; }
        }

        public GardenObjectVO gardenObjectVO { get { return _gardenObjectVO; } }

        public void Initialize (GardenObjectVO gardenObjectVO)
        {
            _gardenObjectVO = gardenObjectVO;

            // Carpets move their box collider and obstacle one unit down in local space.
            if (_gardenObjectVO.type == GardenObjectVO.TYPE.CARPET)
            {
                GetComponent<BoxCollider>().center = new Vector3(0, -1, 0);
                GetComponent<NavMeshObstacle>().center = new Vector3(0, -1, 0);
            }

            Initialize ("Building", gardenObjectVO.pos_3d, Quaternion.identity);
        }

        /// <summary>
        /// Scales x and z to the footprint, so the trigger collider spans the occupied tiles.
        /// </summary>
        public void SetCollision(GardenObjectVO gardenObjectVO)
        {
            transform.localScale = new Vector3(gardenObjectVO.collision.x, 1, gardenObjectVO.collision.y);
        }

        public override void Execute ()
        {
            _gb2d.UpdatePosture(gameObject.transform);
        }
            
        public void SetDragStartPos()
        {
            _dragStartPos = transform.position;
        }

        public void ApplyDragStartPos()
        {
            transform.position = _dragStartPos;
        }

        public bool AbleToSet()
        {
            return _currentColliderList.Count == 0;
        }
            
        /// <summary>
        /// Snaps to whole units and adds 0.5 on any axis with an even footprint, so the footprint
        /// edges fall on grid lines. On a 2-wide footprint, x = 3.4 becomes 3.39, then 3, then 3.5.
        /// The 0.01 pull-back keeps an already snapped 3.5 at 3.5 instead of pushing it to 4.5.
        /// </summary>
        public Vector3 RoundPos()
        {
            var pos = transform.localPosition - new Vector3(0.01f, 0, 0.01f);
            var roundedPos = new Vector3(pos.x.RoundToMultiNumber(1), pos.y, pos.z.RoundToMultiNumber(1));

            var xFix = 0.0f;
            if (Mathf.RoundToInt(_gb2d.gardenObjectVO.collision.x) % 2 == 0)
            {
                xFix = 0.5f;
            }

            var zFix = 0.0f;
            if (Mathf.RoundToInt(_gb2d.gardenObjectVO.collision.y) % 2 == 0)
            {
                zFix = 0.5f;
            }

            var posFixed = new Vector3(roundedPos.x + xFix, roundedPos.y, roundedPos.z + zFix);
            transform.localPosition = posFixed;
            return posFixed;
        }

        /// <summary>
        /// Counts a tagged collider as blocking only if it has no GardenBuilding3d or has one of
        /// the same type, so objects of different types may overlap. AbleToSet needs this list
        /// empty.
        /// </summary>
        void OnTriggerEnter(Collider other)
        {
            if (other.tag == "GardenBuilding")
            {
                if (!_currentColliderList.Contains(other))
                {
                    var othergb3d = other.GetComponent<GardenBuilding3d>();
                    if (othergb3d != null)
                    {
                        if (othergb3d.gardenObjectVO.type == _gardenObjectVO.type)
                        {
                            _currentColliderList.Add(other);
                        }
                    }
                    else
                    {
                        _currentColliderList.Add(other);
                    }
                }
            }
        }

        /// <summary>
        /// Removes any counted collider on exit, whatever its type.
        /// </summary>
        void OnTriggerExit(Collider other)
        {
            if (other.tag == "GardenBuilding")
            {
                if (_currentColliderList.Contains(other))
                {
                    _currentColliderList.Remove(other);
                }
            }
        }

        void OnTriggerStay(Collider other)
        {
            if (other.tag == "GardenBuilding")
            {
                
            }
        }
    }
}
