/*
 * Persistable singleton holding one boolean flag, is_disp, which starts true.
 */
using UnityEngine;

namespace Jalriren.Core
{
    public class DispDropItemNum : SavableSingleton<DispDropItemNum>
    {
        public bool is_disp = true;

        public DispDropItemNum()
        {
        }

    }
}
