namespace lorrira
{
    public class ToolMgr
    {
        // typed numbers use '.' as the decimal separator unless this is turned off
        public bool m_DecimalSeparatorPeriod = true;
    }
}
