namespace VelviBex.Canvas
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class HCMainCanvas_Res {
    
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal HCMainCanvas_Res() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("VelviBex.Canvas.HCMainCanvas_Res", typeof(HCMainCanvas_Res).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display user settings cell.
        /// </summary>
        internal static string AddDisplayMemCellViewModels_DisplayRAMCells {
            get {
                return ResourceManager.GetString("AddDisplayMemCellViewModels_DisplayRAMCells", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display installer settings cell.
        /// </summary>
        internal static string AddDisplayMemCellViewModels_DisplayROMCells {
            get {
                return ResourceManager.GetString("AddDisplayMemCellViewModels_DisplayROMCells", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Confirm mobile grid delete.
        /// </summary>
        internal static string ConfirmMobileGridDelete_Message {
            get {
                return ResourceManager.GetString("ConfirmMobileGridDelete_Message", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Confirm room delete.
        /// </summary>
        internal static string ConfirmRoomDelete_Message {
            get {
                return ResourceManager.GetString("ConfirmRoomDelete_Message", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Configure.
        /// </summary>
        internal static string CreateMenuItem_Configure {
            get {
                return ResourceManager.GetString("CreateMenuItem_Configure", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Configure cell.
        /// </summary>
        internal static string CreateMenuItem_ConfigureMobileCell {
            get {
                return ResourceManager.GetString("CreateMenuItem_ConfigureMobileCell", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete.
        /// </summary>
        internal static string CreateMenuItem_Delete {
            get {
                return ResourceManager.GetString("CreateMenuItem_Delete", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Installer settings.
        /// </summary>
        internal static string CreateMenuItem_InstallerSettings {
            get {
                return ResourceManager.GetString("CreateMenuItem_InstallerSettings", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Register.
        /// </summary>
        internal static string CreateMenuItem_Register {
            get {
                return ResourceManager.GetString("CreateMenuItem_Register", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Set ID.
        /// </summary>
        internal static string CreateMenuItem_Set {
            get {
                return ResourceManager.GetString("CreateMenuItem_Set", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show info.
        /// </summary>
        internal static string CreateMenuItem_ShowInfo {
            get {
                return ResourceManager.GetString("CreateMenuItem_ShowInfo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unregister.
        /// </summary>
        internal static string CreateMenuItem_Unregister {
            get {
                return ResourceManager.GetString("CreateMenuItem_Unregister", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to User settings.
        /// </summary>
        internal static string CreateMenuItem_UserSettings {
            get {
                return ResourceManager.GetString("CreateMenuItem_UserSettings", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to User settings display.
        /// </summary>
        internal static string CreateMenuItem_UserSettingsDisplay {
            get {
                return ResourceManager.GetString("CreateMenuItem_UserSettingsDisplay", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description display.
        /// </summary>
        internal static string CreateMenuItem_VEDescriptionDisplay {
            get {
                return ResourceManager.GetString("CreateMenuItem_VEDescriptionDisplay", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Enter the room name:.
        /// </summary>
        internal static string Dialog_EnterRoomName_Message {
            get {
                return ResourceManager.GetString("Dialog_EnterRoomName_Message", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Room name.
        /// </summary>
        internal static string Dialog_RoomName_Caption {
            get {
                return ResourceManager.GetString("Dialog_RoomName_Caption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The canvas already holds a visual representation with this id..
        /// </summary>
        internal static string Exception_HCMainCanvasAlreadyIsIVisualRepresentationWithSuchId {
            get {
                return ResourceManager.GetString("Exception_HCMainCanvasAlreadyIsIVisualRepresentationWithSuchId", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The canvas holds no visual representation with the id of the moved element..
        /// </summary>
        internal static string Exception_HCMainCanvasMovedStateNoSuchVisualRepresentationId {
            get {
                return ResourceManager.GetString("Exception_HCMainCanvasMovedStateNoSuchVisualRepresentationId", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The visual on screen cannot be transformed..
        /// </summary>
        internal static string Exception_HCMainCanvasOnScreenVisualNotTransformable {
            get {
                return ResourceManager.GetString("Exception_HCMainCanvasOnScreenVisualNotTransformable", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Preset.
        /// </summary>
        internal static string Header_Preset {
            get {
                return ResourceManager.GetString("Header_Preset", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The selected mobile grid will be deleted. Continue?.
        /// </summary>
        internal static string Question_SelectedMobileGridWillBeDeleted {
            get {
                return ResourceManager.GetString("Question_SelectedMobileGridWillBeDeleted", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The selected room will be deleted. Continue?.
        /// </summary>
        internal static string Question_SelectedRoomWillBeDeleted {
            get {
                return ResourceManager.GetString("Question_SelectedRoomWillBeDeleted", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Room .
        /// </summary>
        internal static string roomName_Room1 {
            get {
                return ResourceManager.GetString("roomName_Room1", resourceCulture);
            }
        }
    }
}
