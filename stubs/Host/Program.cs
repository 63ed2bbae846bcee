// The console host that plays the phone for the Lucy core (Android can't run here): it starts the app as the
// Android head does and shows each screen as text; the user types the commands that the phone's taps would give.
using System;
using System.Threading.Tasks;
using Braritra.Shared.Logging;
using Serilog;

namespace Lucy.Host
{
    public static class Program
    {
        public static async Task Main()
        {
            Log.Logger = new LoggerConfiguration()
                .MinimumLevel.Information()
                .WriteTo.File(LogHelper.GetLogFilePath(), rollingInterval: RollingInterval.Day, retainedFileCountLimit: 31)
                .CreateLogger();

            var host = new HostApp(Console.Out);
            Console.WriteLine($"Lucy on the console. Commands: {HostApp.Help}");

            Task running = host.StartAsync();
            Task<string> reading = null;
            while (true)
            {
                // Show the screen once the app has settled (a command that opens a screen for a result runs on until that screen closes).
                await Task.WhenAny(host.MainThread.SettledAsync(), host.Console.QuestionAsked);
                if (running is Task<bool> { IsCompletedSuccessfully: true, Result: false })
                {
                    break;
                }

                var changed = host.Presenter.Changed;
                if (!host.Console.IsWaitingForAnswer)
                {
                    if (running.IsCompleted)
                    {
                        await Report(running);
                        running = Task.CompletedTask;
                    }

                    Console.Write(await host.MainThread.InvokeAsync(() => host.Presenter.Describe(host.Presenter.Top)));
                    Console.Write("> ");
                }

                reading ??= Task.Run(Console.In.ReadLine);
                if (await Task.WhenAny(reading, changed) == changed)
                {
                    // The app changed the screen by itself (a sign-in at the start): show the screen it settles on.
                    continue;
                }

                var line = await reading;
                reading = null;
                if (line == null)
                {
                    break;
                }

                if (host.Console.IsWaitingForAnswer)
                {
                    host.Console.Answer(line);
                    continue;
                }

                running = host.ExecuteAsync(line);
            }

            Log.CloseAndFlush();
        }

        private static async Task Report(Task task)
        {
            try
            {
                await task;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[error] {ex.GetType().Name}: {ex.Message}");
            }
        }
    }
}
