/*
 * Opens text in the device browser when it parses as an absolute URI, and otherwise hands it to an
 * optional fallback callback. Only exceptions thrown before OpenAsync returns its task are caught
 * here.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Lucy.Core.Common.Utilities
{
    public static class BrowserHelper
    {
        public static Task TryOpenBrowser(string content, Func<string, Task> fallback = null, BrowserLaunchMode browserLaunchMode = BrowserLaunchMode.SystemPreferred)
        {
            if (Uri.TryCreate(content, UriKind.Absolute, out var parsedUri))
            {
                
                try
                {
                    return Browser.OpenAsync(parsedUri, browserLaunchMode);
                }
                catch (Exception)
                {
                    // A failed external launch is retried once in system-preferred mode, while a
                    // failure in any other mode falls through to the fallback.
                    if (browserLaunchMode == BrowserLaunchMode.External)
                    {
                        return Browser.OpenAsync(parsedUri, BrowserLaunchMode.SystemPreferred);
                    }
                }
            }

            // With no fallback, the call completes without doing anything.
            return fallback == null ? Task.CompletedTask : fallback(content);    
        }
    }
}
