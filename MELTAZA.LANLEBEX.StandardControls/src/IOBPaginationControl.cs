namespace MELTAZA.LANLEBEX.StandardControls
{
    /// <summary>
    /// A control whose steps a pagination control shows: Steps of them, Step the current one
    /// (1-based, 0 for none).
    /// </summary>
    public interface IOBPaginationControl
    {
        int Steps { get; }
        int Step { get; set; }
    }

    /// <summary>
    /// As IOBPaginationControl, for a control some of whose steps are left out of the pagination:
    /// only those shown are counted.
    /// </summary>
    public interface IOBPaginationControlHideable
    {
        int PaginatedSteps { get; }
        int PaginatedStep { get; }
    }
}
