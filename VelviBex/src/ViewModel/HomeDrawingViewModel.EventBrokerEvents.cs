/*
 * Relays requests from the drawing surface to any listener through a broker nested in the home
 * drawing view model. Each public Fire or Suggest method either builds an event-args object from
 * plain values (mouse position, tooltip text, ids, visual role, opacity) or forwards one the
 * caller already made, then hands it to a matching protected On method. That On method reads the
 * event's subscriber list once and, if it is not empty, invokes it with VM as sender, so listeners
 * see the view model rather than the broker as the source. The broker holds no state between
 * calls, and every call runs its handlers synchronously before returning.
 */
namespace VelviBex.ViewModel
{
    using System.Windows;
    using VelviBex;
    using VelviBex.Utils;
    using WELLERO;
    using WELLERO.Structural;
    using WELLERO.Structural.Covers;
    using WELLERO.Visuals;
    using WELLERO.Visuals.Controls;
    using WELLERO.Visuals.DisplayOnly;
    using WELLERO.VisualsExtension;
    using System;
    using PCBConnection;
    using ALDADEX.Communication;
    using ALDADEX.Communication.Messages;
using HWMU;

    public partial class HomeDrawingViewModel : ViewModelBase
    {
        #region Events Definitions
        public partial class EventBroker
        {
            /// <summary>
            /// The same raise pattern is repeated for every event in this class: read the delegate
            /// once, test it, and invoke it with VM as sender.
            /// </summary>
            protected void OnMouseMoveDuringCreatingConnection(MouseMoveDuringCreatingConnectionEventArgs ea)
            {
                // Copying the delegate into a local before testing it means that a subscriber
                // removing itself between the null check and the call cannot leave a null to be
                // invoked.
                var handler = MouseMoveDuringCreatingConnection;

                // With no subscribers nothing happens, and the args object built by the caller is
                // simply dropped.
                if (handler != null)
                {
                    // Handlers run in subscription order on the calling thread; if one throws,
                    // later handlers are skipped and the exception reaches whoever called the Fire
                    // or Suggest method.
                    handler(VM, ea);
                }
            }

            /// <summary>
            /// Permet de notifier le ViewModel que la position de la souris a changé pendant la création d'une connexion
            /// </summary>
            /// <param name="mousePos">La nouvelle position de la souris</param>
            public void FireMouseMoveDuringCreatingConnection(Point mousePos)
            {
                // A fresh args object is built on each call, so a handler keeping a reference to
                // it never sees a later mouse position overwrite it.
                OnMouseMoveDuringCreatingConnection(new MouseMoveDuringCreatingConnectionEventArgs()
                {
                    MousePos = mousePos
                });
            }

            public event EventHandler<ProgramRFMDialogSuggestedEventArgs> ProgramRFMDialogSuggested;

            protected void OnProgramRFMDialogSuggested(ProgramRFMDialogSuggestedEventArgs ea)
            {
                var handler = ProgramRFMDialogSuggested;
                if (handler != null)
                {
                    handler(VM, ea);
                }
            }

            /// <summary>
            /// The caller's own args instance is passed on unchanged, so any value a handler sets
            /// on it can be read by the caller once this returns.
            /// </summary>
            public void SuggestProgramRFMDialog(ProgramRFMDialogSuggestedEventArgs eventArgs)
            {
                OnProgramRFMDialogSuggested(eventArgs);
            }

            public event EventHandler<UnregisterDialogSuggestedEventArgs> UnregisterDialogSuggested;

            protected void OnUnregisterDialogSuggested(UnregisterDialogSuggestedEventArgs ea)
            {
                var handler = UnregisterDialogSuggested;
                if (handler != null)
                {
                    handler(VM, ea);
                }
            }


            /// <summary>
            /// A null argument is not checked and reaches the handlers as null.
            /// </summary>
            public void SuggestUnregisterDialog(UnregisterDialogSuggestedEventArgs eventArgs)
            {
                OnUnregisterDialogSuggested(eventArgs);
            }

            public event EventHandler<SetIdForRFMDialogSuggestedEventArgs> SetIdForRFMDialogSuggested;

            protected void OnSetIdForRFMDialogSuggested(SetIdForRFMDialogSuggestedEventArgs ea)
            {
                var handler = SetIdForRFMDialogSuggested;
                if (handler != null)
                {
                    handler(VM, ea);
                }
            }

            public void SuggestSetIdForRFMDialog(SetIdForRFMDialogSuggestedEventArgs eventArgs)
            {
                OnSetIdForRFMDialogSuggested(eventArgs);
            }

            public event EventHandler<ShowInfoDialogSuggestedEventArgs> ShowInfoDialogSuggested;

            protected void OnShowInfoDialogSuggested(ShowInfoDialogSuggestedEventArgs ea)
            {
                var handler = ShowInfoDialogSuggested;
                if (handler != null)
                {
                    handler(VM, ea);
                }
            }

            public void SuggestShowInfoDialog(ShowInfoDialogSuggestedEventArgs eventArgs)
            {
                OnShowInfoDialogSuggested(eventArgs);
            }

            public event EventHandler<DeleteDialogSuggestedEventArgs> DeleteDialogSuggested;

            /// <summary>
            /// Here the public method is declared before its On method; the order of declaration
            /// has no effect on behaviour.
            /// </summary>
            public void SuggestDeleteDialog(DeleteDialogSuggestedEventArgs eventArgs)
            {
                OnDeleteDialogSuggested(eventArgs);
            }

            protected void OnDeleteDialogSuggested(DeleteDialogSuggestedEventArgs ea)
            {
                var handler = DeleteDialogSuggested;
                if (handler != null)
                {
                    handler(VM, ea);
                }
            }

            public event EventHandler<SetRoomNameSuggestedEventArgs> SetRoomNameSuggested;

            protected void OnSetRoomNameSuggested(SetRoomNameSuggestedEventArgs ea)
            {
                var handler = SetRoomNameSuggested;
                if (handler != null)
                {
                    handler(VM, ea);
                }
            }

            public void SuggestSetRoomName(SetRoomNameSuggestedEventArgs eventArgs)
            {
                OnSetRoomNameSuggested(eventArgs);
            }

            public event EventHandler<RefreshIVisualElementEventArgs> RefreshIVisualElementsSuggested;

            protected void OnRefreshIVisualElementsSuggested(RefreshIVisualElementEventArgs ea)
            {
                var handler = RefreshIVisualElementsSuggested;
                if (handler != null)
                {
                    handler(VM, ea);
                }
            }

            /// <summary>
            /// Like the other Suggest methods, this only forwards the caller's args object and adds
            /// nothing to it.
            /// </summary>
            public void SuggestRefreshIVisualElements(RefreshIVisualElementEventArgs eventArgs)
            {
                OnRefreshIVisualElementsSuggested(eventArgs);
            }

            public event EventHandler<AskForRoomDeleteEventArgs> AskForRoomDelete;

            protected void OnAskForRoomDelete(AskForRoomDeleteEventArgs ea)
            {
                var handler = AskForRoomDelete;
                if (handler != null)
                {
                    handler(VM, ea);
                }
            }

            /// <summary>
            /// Follows the Suggest pattern under a Fire name: the caller builds the args object and
            /// this method only forwards it.
            /// </summary>
            public void FireAskForRoomDelete(AskForRoomDeleteEventArgs eventArgs)
            {
                OnAskForRoomDelete(eventArgs);
            }

            public event EventHandler<VETooltipSuggestedEventArgs> VETooltipSuggested;

            protected void OnVETooltipSuggested(VETooltipSuggestedEventArgs ea)
            {
                var handler = VETooltipSuggested;
                if (handler != null)
                {
                    handler(VM, ea);
                }
            }

            /// <summary>
            /// The tooltip text is not checked, so null or an empty string reaches handlers
            /// unchanged.
            /// </summary>
            public void FireVETooltipSuggested(string veTooltip)
            {
                OnVETooltipSuggested(new VETooltipSuggestedEventArgs()
                {
                    Tooltip = veTooltip
                });
            }

            public event EventHandler<VisualIdChangeRequestEventArgs> VisualIdChangeRequest;

            protected void OnVisualIdChangeRequest(VisualIdChangeRequestEventArgs ea)
            {
                var handler = VisualIdChangeRequest;
                if (handler != null)
                {
                    handler(VM, ea);
                }
            }

            /// <summary>
            /// The two ids are not compared, so for example oldId 3 and newId 3 still raise the
            /// event, with OldId and NewId both set to 3.
            /// </summary>
            public void FireVisualIdChangeRequest(int oldId, int newId)
            {
                OnVisualIdChangeRequest(new VisualIdChangeRequestEventArgs()
                {
                    OldId = oldId,
                    NewId = newId
                });
            }

            public event EventHandler<VisualsFilterChangedEventArgs> VisualsFilterChanged;

            protected void OnVisualsFilterChanged(VisualsFilterChangedEventArgs ea)
            {
                var handler = VisualsFilterChanged;
                if (handler != null)
                {
                    handler(VM, ea);
                }
            }

            /// <summary>
            /// Only the role is carried, and a new args object is created for each call.
            /// </summary>
            public void FireVisualsFilterChanged(VisualRole visRole)
            {
                OnVisualsFilterChanged(new VisualsFilterChangedEventArgs()
                {
                    VisualRole = visRole
                });
            }

            public event EventHandler<VisualsOpacityChangeRequestArgs> VisualsOpacityChangeRequest;

            protected void OnVisualsOpacityChangeRequest(VisualsOpacityChangeRequestArgs ea)
            {
                var handler = VisualsOpacityChangeRequest;
                if (handler != null)
                {
                    handler(VM, ea);
                }
            }

            /// <summary>
            /// The opacity is passed through without clamping, so for example 1.5 or -0.2 reaches
            /// handlers exactly as given.
            /// </summary>
            public void FireVisualsOpacityChangeRequest(VisualRole visRole, double newOpacity)
            {
                OnVisualsOpacityChangeRequest(new VisualsOpacityChangeRequestArgs()
                {
                    VisualRole = visRole,
                    NewOpacity = newOpacity
                });
            }

            public event EventHandler<AskForMobileGridDeleteEventArgs> AskForMobileGridDelete;

            protected void OnAskForMobileGridDelete(AskForMobileGridDeleteEventArgs ea)
            {
                var handler = AskForMobileGridDelete;
                if (handler != null)
                {
                    handler(VM, ea);
                }
            }

            /// <summary>
            /// Forwards the caller's args instance, the same way as FireAskForRoomDelete.
            /// </summary>
            public void FireAskForMobileGridDelete(AskForMobileGridDeleteEventArgs eventArgs)
            {
                OnAskForMobileGridDelete(eventArgs);
            }

            /// <summary>
            /// This event is declared like the others, but no On or Fire method sits beside it, so
            /// none of the methods above reach its subscribers.
            /// </summary>
            public event EventHandler<ChooseMobileGridPropertiesEventArgs> ChooseMobileGridProperties;

        }

        #endregion // Events Definitions
    }
}
