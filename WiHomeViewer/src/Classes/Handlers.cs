using System;
using CefSharp;

namespace WiHomeViewer.Classes
{
    /// <summary>
    /// Browser request handler: a navigation is cancelled when the validation returns true
    /// (the validation has then passed the address to the system browser itself)
    /// </summary>
    public class RequestHandler : IRequestHandler
    {
        private readonly Func<string, bool> validateRequest;

        public RequestHandler(Func<string, bool> validateRequest)
        {
            this.validateRequest = validateRequest;
        }

        public bool OnBeforeBrowse(string url)
        {
            return validateRequest(url);
        }
    }

    /// <summary>
    /// Browser life span handler: a pop-up is cancelled when the validation of its address
    /// returns true
    /// </summary>
    public class LifeSpanHandler : ILifeSpanHandler
    {
        private readonly Func<string, bool> validateRequest;

        public LifeSpanHandler(Func<string, bool> validateRequest)
        {
            this.validateRequest = validateRequest;
        }

        public bool OnBeforePopup(string sourceUrl, string targetUrl)
        {
            return validateRequest(targetUrl);
        }
    }

    /// <summary>
    /// Browser load handler: a page that cannot be loaded calls the error action, which deals
    /// with the error
    /// </summary>
    public class LoadHandler : ILoadHandler
    {
        private readonly Action loadError;

        public LoadHandler(Action loadError)
        {
            this.loadError = loadError;
        }

        public bool OnLoadError(string url, string errorText)
        {
            loadError();
            return true;
        }
    }
}
