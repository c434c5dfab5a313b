using System;
using System.Collections.Generic;

namespace lorrira
{
    /// <summary>
    /// The layer names by index.
    /// </summary>
    public class LayerMgr
    {
        private Dictionary<int, string> m_Names = new Dictionary<int, string>();

        public void AddLayer(int index, string name)
        {
            m_Names[index] = name;
        }

        /// <summary>
        /// True with the index of the layer of that name (matched without regard to case, as
        /// drawing layer names are), else false.
        /// </summary>
        public bool Find(ref int index, string name)
        {
            foreach (KeyValuePair<int, string> layer in m_Names)
            {
                if (string.Equals(layer.Value, name, StringComparison.OrdinalIgnoreCase))
                {
                    index = layer.Key;
                    return true;
                }
            }
            return false;
        }
    }
}
