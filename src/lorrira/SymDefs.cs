/*
 * Symbol definitions are held in three parallel lists that NewDef appends to together, so an index
 * from IndexOf picks out the name, base point and entity list of one definition. Names match
 * exactly and with case, and with a repeated name the first one made is found.
 */
using System.Collections.Generic;

namespace lorrira
{
    /// <summary>
    /// The symbol (block) definitions by name, each a base point and its own entity list, kept in
    /// the order they were made.
    /// </summary>
    public class SymDefs
    {
        private List<string> m_Names = new List<string>();
        private List<Point2D> m_BasePoints = new List<Point2D>();
        private List<EntList> m_EntLists = new List<EntList>();

        public int Count
        {
            get { return m_Names.Count; }
        }

        public int IndexOf(string name)
        {
            return m_Names.IndexOf(name);
        }

        public void NewDef(string name, Point2D dpBase)
        {
            m_Names.Add(name);
            m_BasePoints.Add(new Point2D(dpBase));
            m_EntLists.Add(new EntList());
        }

        public bool HasDef(string name)
        {
            return IndexOf(name) >= 0;
        }

        public bool GetDef(out EntList EL, string name)
        {
            int i = IndexOf(name);
            // IndexOf gives -1 for an unknown name, so EL is null and the result false.
            EL = (i >= 0) ? m_EntLists[i] : null;
            return i >= 0;
        }

        public Point2D GetBasePoint(int index)
        {
            // An index outside 0 to Count - 1 throws.
            return m_BasePoints[index];
        }

        public void GetDefName(int index, out string name)
        {
            name = m_Names[index];
        }
    }
}
