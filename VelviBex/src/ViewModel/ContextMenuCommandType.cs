namespace VelviBex.ViewModel
{
    /// <summary>
    /// Kinds of context menu entries; HCMainCanvas builds one menu part per kind, in the order the
    /// context menu view model added them.
    /// </summary>
    public enum ContextMenuCommandType
    {
        EditRAMCells,
        EditROMCells,
        DisplayRAMCells,
        DisplayROMCells,
        Presets,
        MemCellInVEProperties,
        GoToFloorMemCellsConnection,
        ProgramRFM,
        IncludeZWIR,
        IncludeEnOcean,
        Delete,
        UserSettingsDisplay,
        VEDescriptionDisplay,
        VEDescriptionDisplayConfigure,
        MobileDisplayConfigure
    }
}
