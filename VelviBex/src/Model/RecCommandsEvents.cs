namespace VelviBex.Model
{
    /// <summary>
    /// The replies from the board that ConToPcb.WaitForEvent can wait for. Each one is set by
    /// ConToPcb when the matching command arrives.
    /// </summary>
    public enum RecCommandsEvents
    {
        Echo,
        MainEnteredBootloader,
        ComEnteredBootloader,
        FirmwareBlockProgrammed,
        FirmwareProgrammingStarted,
        MainInfo,
        MainName,
        GeoPositionGet,
        GeoPositionSet,
        ProjectInfo,
        RunScript,
        ConnectRequest,
        ConnectAuthKey,
        ChangeConnectionAuthKeyRet,
        GetFlashInfo,
        BlockWriteFinish,
        HomerFileSystemBlockWriteFinish,
        BlockReadFinish,
        HomerFileSystemBlockReadFinish,
        SetNetDevice,
        RamForIdRead,
        GetComInfo,
        GetRouterInfo,
        NetworkInterfacesReport,
        ZwirGatewayInclusionStatus,
        ZwirModuleInclusionStatus,
        ZwirGatewayReport,
        ZwirModulesReport,
        EnOceanInclusionStatus,
        GetProtocolsInfo,
        GetGatewaysInfo
    }
}
