/*
 * Builds notification descriptors for the tray. NotificationDescriptor is an immutable value that
 * carries an id, text, kind, mode and display time. NotificationMessages groups static factory
 * methods by kind into SuccessNotifies, Errors, Hints and Warnings. Each factory pairs a fixed id
 * constant with localized text from NotificationDescriptor_Res and the caller's display time, so
 * callers choose only how long a message shows. Every factory here uses NotifyMode.Stack. The
 * texts sit in static fields, so each nested class reads its resource strings once, when that
 * class is first initialized, and returns that stored text from then on.
 */
using System;
using System.Collections.Generic;

using VelviBex.Resources.Strings;

namespace VelviBex.Model
{
    /// <summary>
    /// Structure containing the notification descriptor.
    /// </summary>
    public struct NotificationDescriptor
    {
        /// <summary>
        /// All five fields are readonly and set only by the constructor, so a descriptor cannot
        /// change after it is created. default(NotificationDescriptor) has a null id and message,
        /// enum values of zero and a zero display time.
        /// </summary>
        private readonly string fMessageId;
        public string MessageId { get { return fMessageId; } }

        private readonly string fMessage;
        public string Message { get { return fMessage; } }

        private readonly NotifyTypes fType;
        public NotifyTypes Type { get { return fType; } }

        private readonly NotifyMode fMode;
        public NotifyMode Mode { get { return fMode; } }

        private readonly TimeSpan fDisplayTime;
        public TimeSpan DisplayTime { get { return fDisplayTime; } }

        /// <summary>
        /// Stores each argument as given, with no checks. A null id or message, or a zero or
        /// negative display time, passes through unchanged.
        /// </summary>
        public NotificationDescriptor(string messageId, string message,
            NotifyTypes type, NotifyMode mode, TimeSpan displayTime)
        {
            fMessageId = messageId;
            fMessage = message;
            fType = type;
            fMode = mode;
            fDisplayTime = displayTime;
        }
    }

    /// <summary>
    /// The class contains messages to be displayed in notify tray.
    /// </summary>
    public static class NotificationMessages
    {
        /// <summary>
        /// Factories for confirmations of completed actions; all three return
        /// NotifyTypes.SuccessNotify.
        /// </summary>
        public static class SuccessNotifies
        {
            /// <summary>
            /// Ids are fixed per message kind, so repeated calls to one factory yield descriptors
            /// with equal MessageId. No two factories in the file share an id, and each group
            /// prefixes its ids with its own tag.
            /// </summary>
            private const string SuccessfullyDroppedId = "SuccessNotify_DroppedId";
            private const string SuccessfullyConnectedId = "SuccessNotify_SuccessfullyConnectedId";
            private const string SuccessfullyDeletedConnectionId = "SuccessNotify_SuccessfullyDeletedConnectionId";

            /// <summary>
            /// Static field initializers run when SuccessNotifies is first used, so this text
            /// reflects the resource lookup at that moment, not at each call.
            /// </summary>
            private static string SuccessfullyDroppedMsg = NotificationDescriptor_Res.SuccessfullyDroppedIntoTheRoom_Message;
            /// <summary>
            /// Returns a new descriptor on each call; displayTime is passed through unchanged.
            /// </summary>
            public static NotificationDescriptor SuccessfullyDropped(TimeSpan displayTime)
            {
                return new NotificationDescriptor(SuccessfullyDroppedId,
                    SuccessfullyDroppedMsg, NotifyTypes.SuccessNotify,
                    NotifyMode.Stack, displayTime);
            }

            private static string SuccessfullyConnectedMsg = NotificationDescriptor_Res.SuccessfullyConnectedTwoElements_Message;
            /// <summary>
            /// Follows the same pattern as SuccessfullyDropped; only the id and the text differ.
            /// </summary>
            public static NotificationDescriptor SuccessfullyConnected(TimeSpan displayTime)
            {
                return new NotificationDescriptor(SuccessfullyConnectedId,
                    SuccessfullyConnectedMsg, NotifyTypes.SuccessNotify,
                    NotifyMode.Stack, displayTime);
            }

            private static string SuccessfullyDeletedConnectionMsg = NotificationDescriptor_Res.SuccessfullyDeletedTheConnection_Message;
            public static NotificationDescriptor SuccessfullyDeletedConnection(TimeSpan displayTime)
            {
                return new NotificationDescriptor(SuccessfullyDeletedConnectionId,
                    SuccessfullyDeletedConnectionMsg,
                    NotifyTypes.SuccessNotify, NotifyMode.Stack, displayTime);
            }

        }

        /// <summary>
        /// Factories for failed operations; both return NotifyTypes.Error with stacking mode.
        /// </summary>
        public static class Errors
        {
            private const string UnsucessfullyDroppedId = "Errors_DroppedId";
            private const string ConnectedToInvalidElementId = "Errors_ConnectedToInvalidElementId";

            /// <summary>
            /// Unsuccessfully dropped message.
            /// </summary>
            private static string UnsucessfullyDroppedMsg = NotificationDescriptor_Res.DropIsInvalidNoObjectsAdded_Message;
            /// <summary>
            /// Its id, Errors_DroppedId, differs from the SuccessNotifies drop id, so a drop's
            /// success and failure descriptors carry different ids.
            /// </summary>
            public static NotificationDescriptor UnsuccessfullyDropped(TimeSpan displayTime)
            {
                return new NotificationDescriptor(UnsucessfullyDroppedId,
                    UnsucessfullyDroppedMsg, NotifyTypes.Error,
                    NotifyMode.Stack, displayTime);
            }

            private static string ConnectedToInvalidElementMsg = NotificationDescriptor_Res.ConnectionTargetIsInvalid_Message;
            public static NotificationDescriptor
                ConnectedToInvalidElement(TimeSpan displayTime)
            {
                return new NotificationDescriptor(ConnectedToInvalidElementId,
                    ConnectedToInvalidElementMsg,
                    NotifyTypes.Error, NotifyMode.Stack, displayTime);
            }
        }

        /// <summary>
        /// Factories for guidance during drag, drop, connection and room creation. Their
        /// descriptors carry NotifyTypes.Hint, except DropNotAllowedHere, which uses
        /// NotifyTypes.Warning.
        /// </summary>
        public static class Hints
        {
            /// <summary>
            /// Eight id constants, one for each factory below, each prefixed with Hint_.
            /// </summary>
            private const string DragToMainCanvasId = "Hint_DragToMainCanvasId";
            private const string DropNotAllowedHereId = "Hint_DropNotAllowedHereId";
            private const string DropAllowedHereId = "Hint_DropAllowedHereId";
            private const string OnOutputId = "Hint_OnOutputId";
            private const string OnInputId = "Hint_OnInputId";
            private const string OnInputConnectedReadyToDeleteId = "Hint_OnInputConnectedReadyToDeleteId";
            private const string CreatingRoomId = "Hint_CreatingRoomId";
            private const string DropIntoMobileCellId = "Hint_DropIntoMobileCellId";

            /// <summary>
            /// Like every message field in this file, this is a static string that is not readonly,
            /// and its factory reads it at call time.
            /// </summary>
            private static string DragToMainCanvasMsg = NotificationDescriptor_Res.DragToTheMainCanvas_Message;
            public static NotificationDescriptor DragToMainCanvas(TimeSpan displayTime)
            {
                return new NotificationDescriptor(DragToMainCanvasId,
                    DragToMainCanvasMsg,
                    NotifyTypes.Hint, NotifyMode.Stack, displayTime);
            }

            private static string DropNotAllowedHereMsg = NotificationDescriptor_Res.DropElementFailMsg;
            public static NotificationDescriptor DropNotAllowedHere(TimeSpan displayTime)
            {
                return new NotificationDescriptor(DropNotAllowedHereId,
                    DropNotAllowedHereMsg, NotifyTypes.Warning, 
                    NotifyMode.Stack, displayTime);
            }

            private static string DropAllowedHereMsg = NotificationDescriptor_Res.ReleaseDropHereToAddElementToThisFloorRoom_Message;
            public static NotificationDescriptor DropAllowedHere(TimeSpan displayTime)
            {
                return new NotificationDescriptor(DropAllowedHereId,
                    DropAllowedHereMsg,
                    NotifyTypes.Hint, NotifyMode.Stack, displayTime);
            }

            private static string OnOutputMsg = NotificationDescriptor_Res.ClickHereAndDragToConnectThisOutputToInput_Message;
            public static NotificationDescriptor OnOutput(TimeSpan displayTime)
            {
                return new NotificationDescriptor(OnOutputId,
                    OnOutputMsg, NotifyTypes.Hint,
                    NotifyMode.Stack, displayTime);
            }

            private static string OnInputMsg = NotificationDescriptor_Res.ClickHereAndDragToConnectThisOutputToInput_Message;
            public static NotificationDescriptor OnInput(TimeSpan displayTime)
            {
                return new NotificationDescriptor(OnInputId,
                    OnInputMsg, NotifyTypes.Hint, 
                    NotifyMode.Stack, displayTime);
            }

            private static string OnInputConnectedReadyToDeleteMsg = NotificationDescriptor_Res.PressDeleteKeyToRemoveThisConnectionClickAndDragToReconnectToDifferentInput_Message;
            public static NotificationDescriptor OnInputConnectedReadyToDelete(TimeSpan displayTime)
            {
                return new NotificationDescriptor(OnInputConnectedReadyToDeleteId,
                    OnInputConnectedReadyToDeleteMsg,
                    NotifyTypes.Hint, 
                    NotifyMode.Stack, displayTime);
            }

            private static string CreatingRoomMsg = NotificationDescriptor_Res.CreatingRoomHint_Message;
            public static NotificationDescriptor CreatingRoom(TimeSpan displayTime)
            {
                return new NotificationDescriptor(CreatingRoomId,
                    CreatingRoomMsg, NotifyTypes.Hint,
                    NotifyMode.Stack, displayTime);
            }

            private static string DropIntoMobileCellMsg = NotificationDescriptor_Res.DropIntoMobileCellHint_Message;
            /// <summary>
            /// The last of the hint factories; like the others, it builds a fresh descriptor from a
            /// fixed id and the stored text.
            /// </summary>
            public static NotificationDescriptor DropIntoMobileCell(TimeSpan displayTime)
            {
                return new NotificationDescriptor(DropIntoMobileCellId,
                    DropIntoMobileCellMsg,
                    NotifyTypes.Hint, NotifyMode.Stack, displayTime);
            }
        }

        /// <summary>
        /// Holds a single warning factory, which returns NotifyTypes.Warning with stacking mode.
        /// </summary>
        public static class Warnings
        {
            private const string DropAllowedOnlyInsideFloorId = "Warning_DropAllowedOnlyInsideFloorId";

            private static string DropAllowedOnlyInsideFloorMsg = NotificationDescriptor_Res.DropAllowedOnlyInsideFloor_Message;
            public static NotificationDescriptor DropAllowedOnlyInsideFloor(TimeSpan displayTime)
            {
                // Built the same way as every other factory: fixed id, stored text, fixed kind and
                // mode, and the caller's display time.
                return new NotificationDescriptor(DropAllowedOnlyInsideFloorId,
                    DropAllowedOnlyInsideFloorMsg,
                    NotifyTypes.Warning, NotifyMode.Stack, displayTime);
            }
        }

    }

}
