namespace VelviBex.AddModule
{
    /// <summary>
    /// The pages of the add-module window, in the order of the TabItems in AddModuleView.xaml, so
    /// a value is the tab index of its page.
    /// </summary>
    public enum AddDevicePage
    {
        choseZwirAction = 0,
        gatewaysInProject,
        modulesForProtocol,
        ZwirDeviceList,
        updateGatewayUSB,
        updateModuleMulticast,
        working,
        error
    }
}
