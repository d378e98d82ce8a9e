/*
 * Supplies the host-side pieces the tests need. Presenter records every error and choice it is
 * shown and answers choices with a preset value. ConfigDialog opens a ConfigSessionProxy on a
 * controller handle, builds four model proxies on that session and registers them with one
 * DirtyStateAggregator. It then starts the session and runs the thread's dispatcher queue. Work
 * the models queue runs only when Pump is called, which is why tests pump after each change.
 * Dispose releases the models before shutting down and disposing the session, and StatusDialog
 * uses the same order for its summary model.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Threading;
using FenlevioAutomation.RSLogix5000;
using Logix5000.DataLog.ViewModel;
using Logix5000.DataLog.ViewModel.Model;
using Logix5000DataLogInterop;

/// <summary>The host's presenters: they record what they were shown and answer as the test says.</summary>
internal sealed class Presenter : IErrorPresenter, IChoicePresenter, IRetryPresenter
{
    /// <summary>
    /// Each entry is the message with " #" and the help topic appended; the style is dropped, so
    /// tests compare one string.
    /// </summary>
    public readonly List<string> Errors = new List<string>();
    public readonly List<Choice> Choices = new List<Choice>();
    /// <summary>
    /// Returned unchanged by every PresentChoice call; it stays null until a test sets it.
    /// </summary>
    public string Answer;

    public void ReportError(string message, MessageStyle style, string helpTopic)
    {
        this.Errors.Add(message + " #" + helpTopic);
    }

    public string PresentChoice(Choice choice)
    {
        this.Choices.Add(choice);
        return this.Answer;
    }
}

internal sealed class SyncParameters : ISyncEroaCommandParams
{
    public bool SynchronizationSucceeded { get; set; }
}

/// <summary>A configuration dialog joined as the host joins it, over a session on the stand-in host.</summary>
internal sealed class ConfigDialog : IDisposable
{
    /// <summary>
    /// CurrentDispatcher reuses a context already installed on the thread, so every dialog built on
    /// one thread shares one queue and one Pump runs work for all of them.
    /// </summary>
    public readonly QueueSynchronizationContext Dispatcher = ConfigDialog.CurrentDispatcher();
    public readonly Presenter Presenter = new Presenter();
    public readonly ConfigSessionProxy Session;
    public readonly DataLogModelProxy DataLog;
    public readonly ProjectModelProxy Project;
    public readonly DataLogTriggersModelProxy Triggers;
    public readonly DataLogStorageModelProxy Storage;
    public readonly Committer Committer;
    public readonly DirtyStateAggregator Aggregator = new DirtyStateAggregator();
    /// <summary>
    /// The retry command does nothing, so a retry offered during a test has no effect.
    /// </summary>
    public readonly RetryParameters Retry = new RetryParameters(new RelayCommand(o => { }), new SyncParameters());

    public ConfigDialog(StandInController controller, string logName, bool create)
    {
        this.Session = new ConfigSessionProxy(controller.Handle);
        this.DataLog = new DataLogModelProxy(this.Session);
        this.Project = new ProjectModelProxy(this.Session);
        this.Triggers = new DataLogTriggersModelProxy(this.Session);
        this.Storage = new DataLogStorageModelProxy(this.Session);
        this.Committer = new Committer(this.Session);
        // All four models report to the one aggregator that the pages and GetIsAnythingDirty read.
        foreach (IModel model in new IModel[] { this.DataLog, this.Project, this.Triggers, this.Storage })
        {
            this.Aggregator.AddModel(model);
        }

        // The create flag chooses between opening log logName and making a new one. Pumping runs
        // the work the startup queued before the constructor returns, because tests read the
        // models straight away.
        this.Session.Startup(logName, create);
        this.Pump();
    }

    /// <summary>The dispatcher of this thread, installed on first use.</summary>
    public static QueueSynchronizationContext CurrentDispatcher()
    {
        // If the current context is missing or of another type, a new queue context is installed.
        return SynchronizationContext.Current as QueueSynchronizationContext ?? QueueSynchronizationContext.Install();
    }

    public static StandInController NewController()
    {
        // The controller name "Ctl" is what the "::Ctl." tag prefixes in CreateLog and the tests
        // refer to.
        var controller = new StandInController("Ctl", 100000, 10000) { IsOnline = true };
        controller.AddTag("Level", "REAL", 4, "Tank level");
        controller.AddTag("Speed", "DINT", 4, "Pump speed");
        controller.AddTag("\\Mixer.Motor", "BOOL", 1, "Mixer motor");
        return controller;
    }

    /// <summary>Commits a new log of that name with the given tags to the controller.</summary>
    public static void CreateLog(StandInController controller, string name, params string[] tags)
    {
        using (var dialog = new ConfigDialog(controller, name, true))
        {
            foreach (string tag in tags)
            {
                // Tags are given in fully qualified form under controller Ctl, e.g. "Level"
                // becomes "::Ctl.Level". A pump after each add lets it settle before the next one.
                dialog.DataLog.AddTag("::Ctl." + tag);
                dialog.Pump();
            }

            // Handled stays false when the commit fails, so a failed setup stops here instead of
            // surfacing later as a confusing assertion.
            if (!dialog.Commit().Handled)
            {
                throw new InvalidOperationException("The log was not saved.");
            }
        }
    }

    public DataItemContext NewScope()
    {
        // The context is rooted at the project's controller, which the tests expect to read as
        // "::Ctl".
        return new DataItemContext(this.Project, Tag.Prefix + this.Project.ControllerName);
    }

    public TagsViewModel NewTagsPage()
    {
        return new TagsViewModel(this.DataLog, this.Project, this.NewScope(), this.Presenter, this.Committer, this.Aggregator, this.Retry);
    }

    public CommitCommandExecuteParameter Commit()
    {
        // The committer writes its outcome (Handled, Error) into this parameter; Execute(null)
        // throws, so a parameter is always passed.
        var parameter = new CommitCommandExecuteParameter();
        this.Committer.Commit.Execute(parameter);
        this.Pump();
        return parameter;
    }

    public void Pump()
    {
        this.Dispatcher.RunPending();
    }

    public void Dispose()
    {
        // The models are disposed while the session is still up; the session is shut down and
        // disposed only after them.
        foreach (IDisposable model in new IDisposable[] { this.DataLog, this.Project, this.Triggers, this.Storage })
        {
            model.Dispose();
        }

        this.Session.Shutdown();
        this.Session.Dispose();
    }
}

/// <summary>A status session with the summary model, as the summary page joins it.</summary>
internal sealed class StatusDialog : IDisposable
{
    public readonly QueueSynchronizationContext Dispatcher = ConfigDialog.CurrentDispatcher();
    public readonly Presenter Presenter = new Presenter();
    public readonly StatusSessionProxy Session;
    public readonly DataLoggingSummaryModelProxy Summary;

    public StatusDialog(StandInController controller)
    {
        this.Session = new StatusSessionProxy(controller.Handle);
        this.Summary = new DataLoggingSummaryModelProxy(this.Session);
        this.Session.Startup();
        this.Dispatcher.RunPending();
    }

    public void Dispose()
    {
        this.Summary.Dispose();
        this.Session.Shutdown();
        this.Session.Dispose();
    }
}
