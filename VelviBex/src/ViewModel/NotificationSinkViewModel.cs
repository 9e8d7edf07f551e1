/*
 * Keeps a list of timed notifications received through the mediator and exposes one of them as
 * CurrentNotification for display. Incoming descriptors arrive through MessageNotification and are
 * added, replaced or removed by MessageId. A one-second DispatcherTimer counts down each entry's
 * DisplayTime and drops entries that reach zero. After each tick, and after each new descriptor is
 * added, the entry with the highest Type value is chosen, or an empty descriptor if none remain.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using VelviBex.Mediator;
using VelviBex.Model;

namespace VelviBex.ViewModel
{
    public class NotificationSinkViewModel: ViewModelBase
    {
        #region private
        NotificationDescriptor fCurrentNotification;
        DispatcherTimer        fTimer;
        List<NotificationDescriptor> fNotifications;
        #endregion

        public NotificationSinkViewModel()
        {
            Notifications = new List<NotificationDescriptor>(0);
            // Subscribes to the one message this class handles; MessageNotification below
            // dispatches on that name.
            Mediator.Mediator.Register(this, new String[] { "NotificationDescriptorSend" });
            Timer = new DispatcherTimer();
            Timer.Tick += new EventHandler(this.Timer_Tick);
            Timer.Interval = TimeSpan.FromSeconds(1);
            Timer.Start();
        }

        public override void MessageNotification(string message, object args)
        {
            switch (message)
            {
                case "NotificationDescriptorSend":
                    ProcessNotificationDescriptor((NotificationDescriptor)args);
                    break;
            }
        }

        #region public
        public NotificationDescriptor CurrentNotification
        {
            get { return fCurrentNotification; }
            private set { fCurrentNotification = value; }
        }
        #endregion

        #region private
        DispatcherTimer Timer
        {
            get { return fTimer; }
            set { fTimer = value; }
        }
        void Timer_Tick(object sender, EventArgs e)
        {
            // Walks backwards so that RemoveAt doesn't shift entries not yet visited.
            for (int i = Notifications.Count - 1; i >= 0; i--)
            {
                // A descriptor with 3 seconds left becomes 2, 1, then 0 over three ticks and is
                // removed on the fourth.
                if (Notifications[i].DisplayTime.TotalSeconds == 0)
                    Notifications.RemoveAt(i);
                else
                {
                    // The entry is replaced by a new descriptor with one second less rather than
                    // changed in place.
                    Notifications[i] = new NotificationDescriptor(Notifications[i].MessageId, Notifications[i].Message, Notifications[i].Type, Notifications[i].Mode, Notifications[i].DisplayTime - TimeSpan.FromSeconds(1));
                }
            }
            SelectCurrentNotification();
        }

        List<NotificationDescriptor> Notifications
        {
            get { return fNotifications; }
            set { fNotifications = value; }
        }
        
        void ProcessNotificationDescriptor(NotificationDescriptor descriptor)
        {
            for (int i = 0; i < Notifications.Count; i++)
            {
                // A matching MessageId updates the existing entry: a zero DisplayTime removes it,
                // and any other value replaces it at the same position. This path returns before
                // SelectCurrentNotification, so CurrentNotification changes only at the next tick.
                if (Notifications[i].MessageId.Equals(descriptor.MessageId))
                {
                    if(descriptor.DisplayTime.TotalSeconds==0)
                        Notifications.RemoveAt(i);
                    else
                    Notifications[i] = descriptor;
                    return;
                }
            }
            // A new descriptor without a positive display time is not stored.
            if (descriptor.DisplayTime.TotalSeconds > 0)
            {
                Notifications.Add(descriptor);
            }
            SelectCurrentNotification();
        }

        void SelectCurrentNotification()
        {
            // If the list is empty, -1 remains, no entry matches below, and the fallback is used.
            int notifyType = -1;
            foreach (NotificationDescriptor notification in Notifications)
            {
                if ((int)notification.Type > notifyType)
                    notifyType = (int)notification.Type;
            }
            // Searches from the end, so among entries of the highest type the last in the list
            // wins: with types 1, 2, 2 the third entry is chosen.
            for (int i = Notifications.Count - 1; i >= 0; i--)
            {
                if ((int)Notifications[i].Type == notifyType)
                {
                    CurrentNotification = Notifications[i];
                    OnPropertyChanged("CurrentNotification");
                    return;
                }
            }
            // Empty placeholder with zero display time, announced as a change so bound views can
            // clear their display.
            CurrentNotification = new NotificationDescriptor("", "", NotifyTypes.Notify, NotifyMode.Popup, TimeSpan.Zero);
            OnPropertyChanged("CurrentNotification");
        }
        #endregion
    }
}
