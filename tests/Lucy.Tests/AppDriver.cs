using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using LucyApi;
using Lucy.Host;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using MvvmCross.ViewModels;
using Xamarin.Essentials;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Lucy.Tests
{
    /// <summary>
    /// The app as the program builds it (the host's setup), talking to the API replacement started in this process.
    /// </summary>
    public sealed class AppDriver
    {
        /// <summary>
        /// One API server for the whole test run, started on the first StartAsync and shared by
        /// every test, so a test that changes the store's data restores it in a finally block.
        /// </summary>
        private static readonly Lazy<WebApplication> Server = new Lazy<WebApplication>(StartServer);
        private static int _users;
        /// <summary>
        /// The one app that runs now; this needs the tests to run one at a time, as the assembly
        /// attribute above sets.
        /// </summary>
        private static AppDriver _current;

        private readonly StringWriter _output;

        private AppDriver(HostApp host, StringWriter output, string dataFolder)
        {
            Host = host;
            _output = output;
            DataFolder = dataFolder;
        }

        public static LucyStore Store => Server.Value.Services.GetRequiredService<LucyStore>();

        public HostApp Host { get; }

        public string DataFolder { get; }

        public string Output => _output.ToString();

        public IMvxViewModel Top => Host.Presenter.Top;

        /// <summary>
        /// Starts the app with a fresh data folder, or with the folder of an earlier start.
        /// </summary>
        public static async Task<AppDriver> StartAsync(string dataFolder = null)
        {
            // Starting the server sets LUCY_API_URL, which has to be in place before the HostApp
            // below is built.
            _ = Server.Value;
            if (_current != null)
            {
                // The app of the earlier start ends once it has finished what it was doing, as a phone's app is closed.
                await _current.SettledAsync();
                // Apps share the console, the environment and Connectivity, so the earlier one is
                // stopped before anything of the new one is set.
                _current.Host.Stop();
            }

            Connectivity.SetNetworkAccess(NetworkAccess.Internet);
            // One phone runs one app: the apps of earlier tests stop listening to the network.
            typeof(Connectivity).GetField(nameof(Connectivity.ConnectivityChanged), BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // Passing the folder of an earlier start is how a test reopens the app with its saved
            // preferences and session.
            dataFolder ??= Path.Combine(Path.GetTempPath(), "lucy-tests", Guid.NewGuid().ToString("N"));
            // Preferences and SecureStorage read this variable on every call, so all storage from
            // here on goes to this folder.
            Environment.SetEnvironmentVariable("LUCY_DATA", dataFolder);

            var output = new StringWriter();
            // What the phone opens (browser, map, dialer) is printed too.
            Console.SetOut(output);
            var driver = new AppDriver(new HostApp(output), output, dataFolder);
            _current = driver;
            await driver.Host.StartAsync();
            return driver;
        }

        /// <summary>
        /// An account that the service holds, as made through its sign-up.
        /// </summary>
        public static (string Email, string Password) NewAccount(string name = "Anna Jansen", string country = "NL")
        {
            // The counter and a new Guid keep emails distinct within a run and across runs against
            // the same store.
            var email = $"user{Interlocked.Increment(ref _users)}.{Guid.NewGuid():N}@example.com";
            Store.CreateUser(email, name, "Sunflower42!", country);
            return (email, "Sunflower42!");
        }

        /// <summary>
        /// From the first start: onboarding, welcome, sign in, the tabs.
        /// </summary>
        public static async Task<AppDriver> SignedInAsync((string Email, string Password) account)
        {
            var app = await StartAsync();
            await app.Do("do DoneCommand");
            // The welcome screen checks the app version first (the phone shows it loading).
            var welcome = await app.Screen<Lucy.Core.ViewModels.WelcomeViewModel>();
            await Until(() => !welcome.IsLoading);
            await app.Do("do SignInCommand");
            await app.Do($"set Email {account.Email}");
            await app.Do($"set Password {account.Password}");
            await app.Do("do SignIn");
            await app.Screen<Lucy.Core.ViewModels.Home.HomeViewModel>();
            // Four tabs mean Home has finished its setup, not only that it is on top.
            await Until(() => app.Host.Presenter.Tabs.Count == 4, app.Output);
            await app.SettledAsync();
            return app;
        }

        /// <summary>
        /// Waits until the app has finished what the steps started: nothing left for its main thread, no request in flight.
        /// </summary>
        public async Task SettledAsync()
        {
            var settled = Host.MainThread.SettledAsync();
            // Fails after 10 seconds instead of hanging, and prints everything the app wrote.
            Assert.True(await Task.WhenAny(settled, Task.Delay(10000)) == settled, $"The app did not settle in 10 seconds.\n{Output}");
        }

        public Task Do(string line)
        {
            return Host.ExecuteAsync(line);
        }

        public void Answer(params string[] answers)
        {
            Host.Console.AnswerAhead(answers);
        }

        /// <summary>
        /// Waits until the screen the user looks at is a <typeparamref name="T"/>.
        /// </summary>
        public async Task<T> Screen<T>() where T : class, IMvxViewModel
        {
            await Until(() => Top is T, Output);
            return (T)Top;
        }

        /// <summary>
        /// Waits until the condition holds, read on the app's main thread as the phone's screen is.
        /// </summary>
        public static async Task Until(Func<bool> condition, string screen = null)
        {
            // 200 tries 50 ms apart give the 10 seconds named in the message below.
            for (var i = 0; i < 200 && !await Holds(condition); i++)
            {
                await Task.Delay(50);
            }

            // This last read catches nothing, so a condition that still throws fails the test with
            // that exception.
            Assert.True(await _current.Host.MainThread.InvokeAsync(condition), $"The app did not get there in 10 seconds.\n{screen}");
        }

        /// <summary>
        /// Whether the condition holds; a screen that is not there yet (a list still empty) does not.
        /// </summary>
        private static Task<bool> Holds(Func<bool> condition)
        {
            return _current.Host.MainThread.InvokeAsync(() =>
            {
                try
                {
                    return condition();
                }
                catch (Exception)
                {
                    return false;
                }
            });
        }

        private static WebApplication StartServer()
        {
            var app = LucyApiServer.Create(new[] { "--urls", "http://127.0.0.1:0", "--LogRequests", "false" });
            app.StartAsync().GetAwaiter().GetResult();
            var url = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            Environment.SetEnvironmentVariable("LUCY_API_URL", url);
            return app;
        }
    }
}
