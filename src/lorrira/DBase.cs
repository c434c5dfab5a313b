/*
 * Gathers one drawing's tool, layer and pen managers, symbol definitions and model entity list as
 * public fields, each made new by the constructor. GetCount and GetSymEntList only pass the call
 * on to the entity list and the symbol definitions.
 */
namespace lorrira
{
    /// <summary>
    /// The drawing database: settings, layers, pens, symbol definitions and the model-space entities.
    /// </summary>
    public class DBase
    {
        public ToolMgr m_ToolMgr;
        public LayerMgr m_LayerMgr;
        public SymDefs m_SymDefs;
        public EntList m_EntList;
        public PenMgr m_PenMgr;

        public DBase()
        {
            m_ToolMgr = new ToolMgr();
            m_LayerMgr = new LayerMgr();
            m_SymDefs = new SymDefs();
            m_EntList = new EntList();
            m_PenMgr = new PenMgr();
        }

        public int GetCount()
        {
            return m_EntList.GetCount();
        }

        public void GetSymDefs(out SymDefs pSymDefs)
        {
            pSymDefs = m_SymDefs;
        }

        public bool GetSymEntList(out EntList EL, string name)
        {
            return m_SymDefs.GetDef(out EL, name);
        }
    }
}
