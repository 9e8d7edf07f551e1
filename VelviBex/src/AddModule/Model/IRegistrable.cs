using WELLERO.Model;

namespace VelviBex.AddModule.Model
{
    /// <summary>
    /// What a wizard model tells of its work: the action it runs and, once it has finished, the
    /// device it produced and where that device belongs.
    /// </summary>
    public interface IRegistrable
    {
        AddModuleActions Action { get; set; }

        /// <summary>
        /// True when the device belongs on the system floor (an Ethernet gateway) rather than on
        /// a floor the user chooses.
        /// </summary>
        bool ToSystemFloor { get; set; }

        VEInVDProperties VeInVD { get; }

        void Init();
    }
}
