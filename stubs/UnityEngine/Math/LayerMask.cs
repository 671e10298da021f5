// Stand-in for Unity's LayerMask (engine not on these machines): a bit mask of layers that converts
// to and from int, as the inspector value the scripts pass to Physics.Raycast.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask)
        {
            return mask.value;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask m;
            m.value = intVal;
            return m;
        }
    }
}
