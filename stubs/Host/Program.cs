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

            var changed = host.Presenter.Changed;
            var running = host.StartAsync();
            while (true)
            {
                // A command that opens a screen for a result runs on until that screen closes: show the screen once it settles.
                if (await Task.WhenAny(running, host.Console.QuestionAsked, changed) == changed)
                {
                    await Task.WhenAny(running, host.Console.QuestionAsked, Task.Delay(1500));
                }

                if (!host.Console.IsWaitingForAnswer)
                {
                    if (running.IsCompleted)
                    {
                        await Report(running);
                    }

                    Console.Write(host.Presenter.Describe(host.Presenter.Top));
                    Console.Write("> ");
                }

                var line = await Console.In.ReadLineAsync();
                if (line == null)
                {
                    break;
                }

                changed = host.Presenter.Changed;
                if (host.Console.IsWaitingForAnswer)
                {
                    host.Console.Answer(line);
                    continue;
                }

                var command = host.ExecuteAsync(line);
                if (command.IsCompletedSuccessfully && !command.Result)
                {
                    break;
                }

                running = command;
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
