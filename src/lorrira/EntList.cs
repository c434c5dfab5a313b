/*
 * An ordered list of entities. Count and GetCount give the same size, the indexer throws outside 0
 * to Count-1, and Add stores the reference it is given, without a copy.
 */
using System.Collections.Generic;

namespace lorrira
{
    public class EntList
    {
        private List<Entity> m_List = new List<Entity>();

        public Entity this[int index]
        {
            get { return m_List[index]; }
        }

        public int Count
        {
            get { return m_List.Count; }
        }

        public int GetCount()
        {
            return m_List.Count;
        }

        public void Add(ref Entity pEnt)
        {
            m_List.Add(pEnt);
        }
    }
}
