// log4net reads its configuration from the "log4net" section of VelviBex.dll.config (App.config)
// when the first logger is created.
[assembly: log4net.Config.XmlConfigurator]
