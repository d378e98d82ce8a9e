// The host's part, and no more: builds the library's view models over the stand-in host in stubs/ and sets
// them going, printing what a user would see.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using FenlevioAutomation.RSLogix5000;
using Logix5000.DataLog.ViewModel;
using Logix5000.DataLog.ViewModel.Model;
using Logix5000DataLogInterop;

/// <summary>
/// Serves as the error, choice and retry presenter for every view model in the run, and writes what
/// a user would be shown to the console instead of opening dialogs.
/// </summary>
internal sealed class ConsolePresenter : IErrorPresenter, IChoicePresenter, IRetryPresenter
{
    public void ReportError(string message, MessageStyle style, string helpTopic)
    {
        Console.WriteLine("[{0}] {1} (help {2})", style, message, helpTopic);
    }

    public string PresentChoice(Choice choice)
    {
        // Logs the question together with the option taken, so the console shows which answer was
        // used.
        Console.WriteLine("[choice] {0} -> {1}", choice.Message, choice.DefaultOption);
        // Always answers with the choice's default option, so a question from the library never
        // waits for input and the run goes on unattended.
        return choice.DefaultOption;
    }
}

/// <summary>
/// A plain holder handed to RetryParameters; nothing in this program sets or reads
/// SynchronizationSucceeded.
/// </summary>
internal sealed class SyncParameters : ISyncEroaCommandParams
{
    public bool SynchronizationSucceeded { get; set; }
}

internal static class Program
{
    /// <summary>
    /// Runs three sessions one after another on the same controller: create a log, configure it,
    /// then summarize all logs. Each session is shut down before the next one opens.
    /// </summary>
    private static void Main()
    {
        // 1. The host's dispatcher: one queue on this thread, run after each step.
        var dispatcher = QueueSynchronizationContext.Install();
        // One instance is passed wherever a presenter of any of the three kinds is needed.
        var presenter = new ConsolePresenter();

        // 2. A controller with a few tags, online.
        var controller = new StandInController("Line1", 1000000, 100000) { IsOnline = true };
        controller.AddTag("Tank_Level", "REAL", 4, "Level of the tank");
        controller.AddTag("Pump_Speed", "DINT", 4, "Speed of the pump");
        // The leading backslash makes this a program-scoped tag, unlike the two controller-scoped
        // tags above.
        controller.AddTag("\\Mixer.Motor_On", "BOOL", 1, "Mixer motor running");

        // 3. New data log.
        using (var session = new ConfigSessionProxy(controller.Handle))
        using (var dataLog = new DataLogModelProxy(session))
        {
            session.Startup("TankLog", true);
            // Runs everything Startup posted to this thread's context before the view model below
            // is built on the model.
            dispatcher.RunPending();
            var committer = new Committer(session);
            using (var newLog = new NewDataLogViewModel(dataLog, presenter, committer))
            {
                newLog.Name = "TankLog";
                newLog.Period = 500;
                newLog.PeriodUnit = PeriodUnit.Milliseconds;
                dispatcher.RunPending();
                var parameter = new CommitCommandExecuteParameter();
                // The parameter object is kept so that its Handled flag can be read back after the
                // commit.
                newLog.Commit.Execute(parameter);
                // Runs what the commit posted, so the values printed next are the ones after it.
                dispatcher.RunPending();
                Console.WriteLine("Created {0}: handled {1}, open configuration on close {2}", newLog.Name, parameter.Handled, newLog.OpenConfigurationOnClose);
            }

            session.Shutdown();
        }

        // 4. Configuration of that log.
        using (var session = new ConfigSessionProxy(controller.Handle))
        {
            // These four models are not in using blocks; they are disposed explicitly below,
            // before the session is shut down.
            var dataLog = new DataLogModelProxy(session);
            var project = new ProjectModelProxy(session);
            var triggers = new DataLogTriggersModelProxy(session);
            var storage = new DataLogStorageModelProxy(session);
            session.Startup("TankLog", false);
            dispatcher.RunPending();

            var committer = new Committer(session);
            var aggregator = new DirtyStateAggregator();
            // Every model of this session is registered with the one aggregator, which all pages
            // and the configuration view model share.
            foreach (IModel model in new IModel[] { dataLog, project, triggers, storage })
            {
                aggregator.AddModel(model);
            }

            // ControllerName is read only after the pending queue has run, so whatever the session
            // delivered at startup is in the project model by then.
            var scope = new DataItemContext(project, Tag.Prefix + project.ControllerName);
            // The retry command does nothing, so a retry offered during the run has no effect.
            var retry = new RetryParameters(new RelayCommand(o => { }), new SyncParameters());
            // Kept in its own variable because it is both one of the pages and the view model used
            // below to add tags.
            var tags = new TagsViewModel(dataLog, project, scope, presenter, committer, aggregator, retry);
            var pages = new IConfigPageViewModel[]
            {
                new GeneralViewModel(dataLog, project, committer, aggregator),
                new DataCollectionViewModel(dataLog, project, triggers, storage, scope, presenter, committer, aggregator, retry),
                tags,
                new StorageViewModel(dataLog, project, triggers, storage, presenter, presenter, committer, aggregator)
            };
            // Set before any commit runs, so the committer already has the pages when
            // config.Commit executes.
            committer.ErrorProviders = pages;
            using (var config = new ConfigViewModel(dataLog, presenter, committer, aggregator))
            {
                foreach (IConfigPageViewModel page in pages)
                {
                    // Each page gets a new, empty UIElement as its view, since a console run has
                    // no real one.
                    config.AddPage(new ConfigPage(new UIElement(), page));
                }

                foreach (string name in new[] { "Tank_Level", "\\Mixer.Motor_On" })
                {
                    // TagToAdd must be set before AddTag runs. Running the queue after each add
                    // means the second add starts after the first one's results have arrived.
                    tags.TagToAdd = name;
                    tags.AddTag.Execute(new AddTagCommandParameter());
                    dispatcher.RunPending();
                }

                // Printed before and after the commit so that the two lines can be compared.
                Console.WriteLine("Pages: {0}", string.Join(", ", config.Pages.Select(p => p.DisplayName)));
                config.Commit.Execute(new CommitCommandExecuteParameter());
                dispatcher.RunPending();
                Console.WriteLine("After commit: {0}", string.Join(", ", config.Pages.Select(p => p.DisplayName)));
                Console.WriteLine("Tags: {0}", string.Join(", ", tags.Tags.Select(t => t.ToString())));
            }

            // Disposes the models before Shutdown and before the using block disposes the session.
            foreach (IDisposable model in new IDisposable[] { dataLog, project, triggers, storage })
            {
                model.Dispose();
            }

            session.Shutdown();
        }

        // 5. Summary of all data logs.
        using (var session = new StatusSessionProxy(controller.Handle))
        using (var summaryModel = new DataLoggingSummaryModelProxy(session))
        {
            session.Startup();
            dispatcher.RunPending();
            // Built after the queue has run, so the counts below include the log committed in the
            // previous step.
            using (var summary = new SummaryViewModel(summaryModel, presenter))
            {
                Console.WriteLine("Configured data logs: {0}, enabled: {1}", summary.ConfiguredLogCount, summary.EnabledLogCount);
                foreach (IStatusViewModel log in summary.LogSummaries)
                {
                    Console.WriteLine("  {0}: {1}", log.Name, log.State);
                }
            }

            session.Shutdown();
        }
    }
}
