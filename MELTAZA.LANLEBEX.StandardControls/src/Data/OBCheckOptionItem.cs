namespace MELTAZA.LANLEBEX.StandardControls.Data
{
    /// <summary>
    /// One option of an OBListMenu: its text and its place in the list.
    /// </summary>
    public class OBCheckOptionItem
    {
        public string Text { get; set; }

        public int Index { get; set; }
    }
}
