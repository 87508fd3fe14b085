/*
 * Hands out pop-up offsets from six fixed slots around a unit, choosing at random among slots not
 * yet given out since the last reset. Awake must run before GetPosition so that the slot records
 * exist.
 */
using System;
using System.Linq;

using UnityEngine;

namespace Jalriren.Battle.Unit
{
  public class PopNumPositionizer : MonoBehaviour
  {
    /// <summary>
    /// index points into _positionMesh, and used marks a slot already handed out in the current
    /// round.
    /// </summary>
    private class Node
    {
      public int  index;
      public bool used;

      public Node(int idx)
      {
        this.index = idx;
      }
    } // end Node

    private Node[] _positionNodes;
    private readonly Vector3[] _positionMesh = new Vector3[]
    {
      new Vector3(-0.7f, 0.5f, 0f),
      new Vector3(0.7f,  0.5f, 0f),
      new Vector3(0.7f,  2.2f, 0f),
      new Vector3(-0.7f, 2.2f, 0f),
      new Vector3(1.1f,  1.35f, 0f),
      new Vector3(-1.1f, 1.35f, 0f),
    };

    // ------------------------------------------------------------------------
    void Awake()
    {
      _positionNodes = new Node[_positionMesh.Length];
      for (int i = 0 ; i < _positionNodes.Length ; i++)
      {
        _positionNodes[i] = new Node(i);
      }
    }

    // ------------------------------------------------------------------------
    public void GetPosition(out Vector3 dst)
    {
      var free_nodes = _positionNodes.Where(node => !node.used).ToArray();
      if (free_nodes.Length == 0)
      {
        // Once all six slots are used, every flag is cleared and the pick comes from all of them,
        // so the seventh call starts a new round and may repeat the sixth slot.
        Array.ForEach(_positionNodes, node => node.used = false);
        free_nodes = _positionNodes;
      }

      var node = free_nodes[UnityEngine.Random.Range(0, free_nodes.Length)];
      dst = _positionMesh[node.index];
      node.used = true;
    }
  } // end PopNumPositionizer
} // namespace Jalriren.Battle.Unit
