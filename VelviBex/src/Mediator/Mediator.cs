using System.Collections.Generic;
using VelviBex.Model;
using Utils.Collections;

namespace VelviBex.Mediator
{
    /// <summary>
    /// Static message hub: colleagues subscribe by message string, and publishers call
    /// NotifyColleagues with that same string, so the names must match exactly.
    /// </summary>
    public static class Mediator
    {
        #region --- Private Members ---

        /// <summary>
        /// One message may map to several colleagues; every access goes through a lock on this
        /// list.
        /// </summary>
        private static MultiDictionary<string, IColleague> internalList = new MultiDictionary<string, IColleague>();
     
        #endregion --- Private Members ---

        #region --- Public Members ---

        /// <summary>
        /// Register a colleague to receive messages. 
        /// </summary>
        /// <param name="colleague">The colleague to register</param>
        /// <param name="messages">Enumerates the messages that the colleague wants to receive</param>
        static public void Register(IColleague colleague, params string[] messages)
        {
            lock (internalList)
            {
                // An empty sequence registers nothing; a null one throws NullReferenceException in
                // the foreach.
                foreach (string message in messages)
                    internalList.AddValue(message, colleague);
            }
        }
        
        /// <summary>
        /// Send out messages to all colleagues registered to receive them
        /// </summary>
        /// <param name="message">The message identifier</param>
        /// <param name="args">Data associated with the message</param>
        static public void NotifyColleagues(string message, object args)
        {
            lock (internalList)            
            {
                // A message with no registered colleagues is dropped silently.
                if (internalList.ContainsKey(message))
                {
                    // Recipients are copied to an array first, so a handler that registers or
                    // unregisters on the same thread does not change the collection being looped
                    // over. The lock is reentrant for that thread.
                    IColleague[] recipients = internalList[message].ToArray();
                    // Handlers run synchronously on the caller's thread while the lock is held. An
                    // exception from one handler propagates to the caller and skips the remaining
                    // recipients.
                    foreach (IColleague colleague in recipients)
                        colleague.MessageNotification(message, args);
                }
            }
        }
        
        /// <summary>
        /// Removes the colleague from all messages it is registered for
        /// </summary>
        internal static void UnRegister(IColleague colleague)
        {
            lock (internalList)
            {
                List<string> containers = new List<string>();
                // Keys are gathered first and removed in a second loop, since removing inside this
                // foreach would change the collection under enumeration.
                foreach (KeyValuePair<string, List<IColleague>> kvp in internalList)
                {
                    if (kvp.Value.Contains(colleague))
                    {
                        containers.Add(kvp.Key);
                    }
                }

                foreach (string item in containers)
                {
                    internalList.RemoveValue(item, colleague);
                }
            }
        }
        #endregion --- Public Members ---

        #region --- Public Methods--  

        /// <summary>
        /// Sends a notification - meaning there is new notification descriptor is added
        /// </summary>
        /// <param name="nd">The new added notification descriptor</param>
        public static void NotificationMessageSend(NotificationDescriptor nd)
        {
            NotifyColleagues("NotificationDescriptorSend", nd);
        }

        /// <summary>
        ///  Sends message to the UI question-messages panel. Shows operations in progress. 
        /// </summary>
        /// <param name="displayText">Displayed message text</param>
        /// <param name="hiddenText">Message text shown on tooltip</param>
        /// <param name="messageType">Type of the message to be shown (warning, info, exception, this is for symbols visualization on UI)</param>
        public static void UIMessageSend(string displayText, string hiddenText, UIMessageTypes messageType)
        {
            UIMessage message = new UIMessage{DisplayText = displayText, HiddenText = hiddenText, MessageType = messageType};     

            NotifyColleagues("UIMessageSend", message);
        }

        /// <summary>
        /// Sends a message to UI-UIMediatorControl to show new context help content
        /// </summary>
        /// <param name="rootDir">Root directory containing all help directories and pictures</param>
        /// <param name="elementName">Directory with the exact needed context help content(depends of selected element)</param>
        public static void ContextHelpContentSend(string rootDir, string elementName)
        {
            // Both parts are checked before anything is sent, so a ContextHelpContent receiver
            // never gets a ContextHelpPath with a null or empty part.
            if (string.IsNullOrEmpty(rootDir))
                throw new System.ArgumentException("rootDir");

            if (string.IsNullOrEmpty(elementName))
                throw new System.ArgumentException("elementName");

            var chPath = new ContextHelpPath(){ RootDir = rootDir, ElementName = elementName };

            NotifyColleagues("ContextHelpContent", chPath);
        }

        /// <summary>        
        /// Clear the context help content panel (happens when we select unknown element)
        /// </summary>
        public static void ContextHelpNoContentSend()
        {
            // Same message as ContextHelpContentSend; receivers must treat null args as a request
            // to clear the panel.
            NotifyColleagues("ContextHelpContent", null);
        }
        #endregion --- Public Methods--  
    } 
    
    #region UIMessage Structure
    /// <summary>
    /// Structure used as container to transfer informations from CoreModel lib to UI-layer
    /// </summary>
    public class UIMessage
    {
        #region Private members
        private string displayText;
        private string hiddenText;      
        private UIMessageTypes messageType;
        #endregion Private members

        #region Public accessors

        /// <summary>
        /// Text to be displayed to the user
        /// </summary>
        public string DisplayText
        {
            get
            {
                return this.displayText;
            }
            set
            {
                this.displayText = value;
            }
        }

        /// <summary>
        /// Another Text connected with the displayed text
        /// </summary>
        public string HiddenText
        {
            get
            {
                return hiddenText;
            }
            set
            {
                hiddenText = value;
            }
        }

        /// <summary>
        /// Type of the current message
        /// </summary>
        public UIMessageTypes MessageType
        {
            get
            {
                return messageType;
            }
            set
            {
                messageType = value;
            }
        }
        #endregion Public accessors
    } 
    #endregion UIMessage Structure

    #region ContextHelpPath Structure
    /// <summary>
    /// Structure used as container to transfer informations from CoreModel lib to UI-layer
    /// </summary>
    public class ContextHelpPath
    {        
        #region Private members
        private string rootDir;
        private string elementName;
        #endregion Private Members

        #region Public Accessors
        /// <summary>
        /// The main dir with the needed context help elements
        /// </summary>
        public string RootDir
        {
            get
            {
                return rootDir;
            }
            set
            {
                rootDir = value;
            }
        }

        /// <summary>
        /// The directory with the needed context help content
        /// </summary>
        public string ElementName
        {
            get
            {
                return elementName;
            }
            set
            {
                elementName = value;
            }
        }
        #endregion Public Accessors
    }
    #endregion ContextHelpPath Structure
}
