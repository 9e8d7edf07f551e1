/*
 * Gathers application-wide constants: ribbon scheme, visual tags, type numbers and class ids,
 * visual ids and z-order priorities, memory vector sizes, display font limits and file-system
 * names. Nearly all are compile-time consts. RFMStartObjectId and RoomWallsColor are the only
 * static fields, and only RFMStartObjectId can be changed by configuration, through the static
 * constructor.
 */
using System;
using System.Windows.Media;
using Divelements.SandRibbon;

namespace VelviBex.Utils
{
    public static class Consts
    {

        public const RibbonColorScheme RibbonScheme = Divelements.SandRibbon.RibbonColorScheme.Blue;

        public const string VisualTagSpecialDoNotUpdateScale = "VisualTagSpecialDoNotUpdateScale";
        public const string VisualTagSpecialEditableOnScreen = "EditableOnScreenVisual";
        public const string VisualTagSpecialSchematicImage = "VisualTagSpecialSchematicImage";

        public const int MaxFloorCount = 16;

        /// <summary>
        /// Starts at 6; the static constructor may replace it with a configured value.
        /// </summary>
        public static int RFMStartObjectId = 6;

        /// <summary>
        /// Reads the RFMStartObjectId key from the application's appSettings as an Int32. A missing
        /// key, a value that cannot be converted or any other failure lands in the catch, which
        /// restores 6. It runs once, on first access to a static field such as RFMStartObjectId or
        /// RoomWallsColor. Reading const members does not trigger it, because their values are
        /// compiled into the callers.
        /// </summary>
        static Consts()
        {
            try
            {
                
                System.Configuration.AppSettingsReader appSettings = new System.Configuration.AppSettingsReader();

                int value = (int)appSettings.GetValue("RFMStartObjectId",typeof(Int32));

                RFMStartObjectId = value;

            }
            catch (Exception)
            {
                RFMStartObjectId = 6;
            }
        }

        /// <summary>
        /// Same value as the internal base scale in DisplayTransformProjection, which multiplies it
        /// by its Scale to get the real scale.
        /// </summary>
        public const double ConstBaseScale = 0.125;

        /// <summary>
        /// RFMVEMinTypeNumber to RFMVEMaxTypeNumber spans 4 to 255; RFMVEWithBatteryMaxTypeNumber,
        /// 127, lies inside that range.
        /// </summary>
        public const int RFMVEMaxTypeNumber = 255;

        public const int RFMVEMinTypeNumber = 4;

        public const int StandardVEMinTypeNumber = 512;

        public const int RFMVEWithBatteryMaxTypeNumber = 127;

        public const int MinTouchPanelClass = 708;

        public const int MaxTouchPanelClass = 760;

        public const int RFMConnectionStatusRamCellIndex = 0;

        public const int RFMConnectionStatus_NoConnection = 0;

        public const int RFMBatteryLevelRamCellIndex = 1;

        public const int RFMBatteryLevel_LowThreshold = 26;

        public const int RFMVEMaxObjectIdNumber = 255;

        /// <summary>
        /// The max objects count.
        /// </summary>
        public const int MaxObjectsCount = 2048;

        public const int FloorRAMSize = 8;

        public const int RoomRAMSize = 8;

        public const int MaxCommandLength = 2048;

        /// <summary>
        /// The floor, room and property type numbers that follow run from 256 to 261, just above
        /// RFMVEMaxTypeNumber and below StandardVEMinTypeNumber.
        /// </summary>
        public const int FloorTypeNumber = 256;

        public const int RoomTypeNumber = 257;

        public const int MemCellInVEPropertiesTypeNumber = 258;

        public const int UserSettingsDisplayVEPropertiesTypeNumber = 259;

        public const int VEDescriptionDisplayVEPropertiesTypeNumber = 260;

        public const int MobileDisplayPropertiesTypeNumber = 261;

        public const int EditableRoomVisualId = 0xFF01;

        public const int ConnectionCreationLineVisualId = 0xFF02;

        public const int MemCellsConnectionVisualIdBase = 0xAA0000;

        public const int MemCellsConnectionMaximumObjects = 0x3F400;

        public const int SelectedVEVisualId = 0xCC0000;

        public const int RoomDisplayZOrderPriority = 6;

        public const int EditableRoomDisplayZOrderPriority = 7;

        public const int MobileDisplayPropertiesDisplayZOrderPriority = 8;

        public const int SelectedVEDisplayZOrderPriority = 9;

        public const int VEDisplayZOrderPriority = 10;

        public const int MemCellsConnectionDisplayZOrderPriority = 20;

        public const int ConnectionCreationLineDisplayZOrderPriority = 25;

        public const int SchematicImageDisplayZOrderPriority = 100;

        /// <summary>
        /// With the header included, each vector spans 1024 + 65536 = 66560 in total.
        /// </summary>
        public const int ROMVectorHeaderSize = 1024;

        public const int RAMVectorHeaderSize = 1024;

        /// <summary>
        /// 	The ROM vector size without its header.
        /// </summary>
        public const int ROMVectorSize = 65536;

        /// <summary>
        /// 	The RAM vector size without its header.
        /// </summary>
        public const int RAMVectorSize = 65536;

        public const double RoomWallsThickness = 15;

        /// <summary>
        /// Brushes.Gray is a frozen shared brush, so it cannot be modified through this field.
        /// </summary>
        public static readonly Brush RoomWallsColor = Brushes.Gray;

        public const int SchematicImageVisualIdBase = 0xEE0000;

        public const int TagRFMNotRegistered = 0;

        public const int StandardPcbPackSize = 512;

        /// <summary>
        /// The default of 12 lies within the 8 to 24 range set by the next two constants.
        /// </summary>
        public const int DisplayDefaultFontSize = 12;

        public const int DisplayMinFontSize = 8;

        public const int DisplayMaxFontSize = 24;

        public const int FirstNonStandardHeaderRomCellIndex = 9;


        //
        // This describes the different types of HomerFile file opening.
        //
        public const byte HomerFileSystem_FileStart = 0;
        public const byte HomerFileSystem_FileAppend = 1;
        public const byte HomerFileSystem_FileEnd = 2;

        /// <summary>
        /// All five file names are four characters long.
        /// </summary>
        public const string HomerFileSystem_ProjectILFileName = "prjx";
        public const string HomerFileSystem_RomIndexTableFileName = "roib";
        public const string HomerFileSystem_RamIndexTableFileName = "raib";
        public const string HomerFileSystem_RomVectorFileName = "romb";
        public const string HomerFileSystem_RamVectorMaskTableFileName = "mskb";

        /// <summary>
        /// Gets the size of the header.
        /// </summary>
        /// <value>The size of the header.</value>
        public const int HomerFileSystem_HeaderSize = 12;

        public const string FLOOR_SYSTEM_ID = "34a7c5GHL2wA65CC";

        public const int SYSTEM_ELEMENT_CLASS_ID = 512;

        public const int ZWIR_USB_GATEWAY_CLASS_ID = 11;
        public const int ZWIR_ETH_GATEWAY_CLASS_ID = 12;
        public const string ZWIR_ZMD_INTERFACE_PREFIX = "zmd";

        public const int HOMER_USB_GATEWAY_CLASS_ID = 752;
        public const int ENOCEAN_USB_GATEWAY_CLASS_ID = 600;


    }
}
