// Part of the console host that plays the phone for the Lucy core: plain stand-ins for the phone's own services
// (HTTP, push notifications, photo and contact pickers, dialer, app store and settings links).
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Braritra.Shared.Notifications;
using Braritra.Shared.Rest.Services;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Services.Contacts;
using Lucy.Core.Common.Services.Misc;
using Lucy.Core.Common.Services.Notifications;
using Lucy.Core.Services.Misc;
using Xamarin.Essentials;

namespace Lucy.Host
{
    public class HttpMessageHandlerFactory : IHttpMessageHandlerFactory
    {
        private readonly MainThread _mainThread;

        public HttpMessageHandlerFactory(MainThread mainThread)
        {
            _mainThread = mainThread;
        }

        public HttpMessageHandler CreateHttpMessageHandler()
        {
            return new NetworkHandler(_mainThread) { InnerHandler = new HttpClientHandler() };
        }
    }

    /// <summary>
    /// The phone's network as played by the `offline`/`online` commands: without network no request leaves the phone,
    /// nor does one of an app that has ended. The requests in flight count as the app's work.
    /// </summary>
    public class NetworkHandler : DelegatingHandler
    {
        private readonly MainThread _mainThread;

        public NetworkHandler(MainThread mainThread)
        {
            _mainThread = mainThread;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (Connectivity.NetworkAccess == NetworkAccess.None || _mainThread.IsStopped)
            {
                throw new HttpRequestException("No network");
            }

            _mainThread.Begin();
            try
            {
                return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                _mainThread.End();
            }
        }
    }

    /// <summary>
    /// The phone's push registration: registers this device's push channel with the Lucy service for the types asked.
    /// </summary>
    public class HostNotificationManager : INotificationManager
    {
        private readonly INotificationSubscriber _subscriber;
        private string _pushChannel = $"host-{Guid.NewGuid():N}";

        public HostNotificationManager(INotificationSubscriber subscriber)
        {
            _subscriber = subscriber;
        }

        public bool IsRegistered { get; private set; }

        public async Task<bool> RegisterAsync(NotificationType[] notificationTypes)
        {
            var templates = notificationTypes.Select(t => new NotificationTemplate<NotificationType> { Type = t }).ToArray();
            var result = await _subscriber.RegisterForNotificationsAsync(_pushChannel, NotificationPlatform.Fcm, templates, CancellationToken.None);
            IsRegistered = result.IsSuccessful;
            return result.IsSuccessful ? true : throw result.Error;
        }

        public async Task UnregisterAsync()
        {
            await _subscriber.UnregisterFromAllNotificationsAsync(_pushChannel, CancellationToken.None);
            IsRegistered = false;
        }

        public Task<bool> CheckUINotificationsAllowedAsync()
        {
            return Task.FromResult(true);
        }

        public void SetPushChannel(string pushChannel)
        {
            _pushChannel = pushChannel;
        }
    }

    /// <summary>
    /// The photo picker: reads the path of a photo file.
    /// </summary>
    public class HostPhotoService : IPhotoService
    {
        private readonly HostConsole _console;

        public HostPhotoService(HostConsole console)
        {
            _console = console;
        }

        public async Task<byte[]> GetPhotoAsync()
        {
            var path = (await _console.AskAsync("[photo] path of a photo file (empty to cancel):"))?.Trim();
            return string.IsNullOrEmpty(path) ? null : File.ReadAllBytes(path);
        }
    }

    /// <summary>
    /// The contact picker: reads the contact's phone number or e-mail address.
    /// </summary>
    public class HostContactPickerService : IContactPickerService
    {
        private readonly HostConsole _console;

        public HostContactPickerService(HostConsole console)
        {
            _console = console;
        }

        public Task<string> GetNumberFromContacts()
        {
            return _console.AskAsync("[contacts] the contact's phone number (empty to cancel):");
        }

        public Task<string> GetEmailFromContacts()
        {
            return _console.AskAsync("[contacts] the contact's e-mail address (empty to cancel):");
        }
    }

    public class HostPhoneAppService : IPhoneAppService
    {
        private readonly HostConsole _console;

        public HostPhoneAppService(HostConsole console)
        {
            _console = console;
        }

        public void OpenDialerWithNumber(string phoneNumber)
        {
            // Only prints the number; unlike the phone, no dialer opens with it filled in.
            _console.Out.WriteLine($"[dialer] {phoneNumber}");
        }
    }

    public class HostDeepLinkHandler : IDeepLinkHandler
    {
        private readonly HostConsole _console;

        public HostDeepLinkHandler(HostConsole console)
        {
            _console = console;
        }

        public void OpenStore()
        {
            // Prints a line in place of opening the app store page, as the phone would.
            _console.Out.WriteLine("[store] the app store page of Lucy");
        }

        public void OpenAppNotificationSettings()
        {
            // Prints a line; unlike the phone, no settings screen opens.
            _console.Out.WriteLine("[settings] the phone's notification settings for Lucy");
        }
    }
}
