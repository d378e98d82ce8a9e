/*
 * Covers the dialog session around one data log: saving a new log, failing a save with an empty
 * name, and listing committed logs in a status session. It also covers starting a session again
 * after shutdown while another dialog commits a change.
 */
using System.Linq;
using Logix5000.DataLog.ViewModel;
using Logix5000.DataLog.ViewModel.Model;
using Logix5000DataLogInterop;
using Xunit;

public class SessionTests
{
    [Fact]
    public void NewLogSavedFromTheGeneralPageIsNoLongerDirty()
    {
        // Log1 is not created beforehand; opened with true, it gets a nonzero Uid of its own,
        // distinct from the storage model's.
        using (var dialog = new ConfigDialog(ConfigDialog.NewController(), "Log1", true))
        using (var general = new GeneralViewModel(dialog.DataLog, dialog.Project, dialog.Committer, dialog.Aggregator))
        {
            Assert.NotEqual(0u, dialog.DataLog.Uid);
            Assert.NotEqual(dialog.DataLog.Uid, dialog.Storage.Uid);
            Assert.Equal("Log1", general.Name);
            Assert.Equal("Ctl", dialog.Project.ControllerName);

            general.Name = "Tank";
            // The edit is not dirty until the pump, after which the page shows its star.
            Assert.False(general.IsDirty);
            dialog.Pump();
            Assert.Equal("* General", general.DisplayName);

            // The commit clears the star, and the aggregator then reports nothing dirty.
            Assert.True(dialog.Commit().Handled);
            Assert.Equal("General", general.DisplayName);
            Assert.False(dialog.Aggregator.GetIsAnythingDirty());
        }
    }

    [Fact]
    public void SaveWithAnEmptyNameFailsWithTheHostsMessage()
    {
        using (var dialog = new ConfigDialog(ConfigDialog.NewController(), "Log1", true))
        {
            dialog.DataLog.Name = string.Empty;
            dialog.Pump();
            // The commit is not handled, and its error carries the host's message, help text and
            // help topic as separate fields.
            var result = dialog.Commit();
            Assert.False(result.Handled);
            Assert.Equal("The data log name must have 1 to 40 characters.", result.Error.ErrorMessage);
            Assert.Equal("Enter another name.", result.Error.HelpMessage);
            Assert.Equal("19579", result.Error.HelpTopic);
        }
    }

    [Fact]
    public void StatusSessionListsTheCommittedLogs()
    {
        var controller = ConfigDialog.NewController();
        ConfigDialog.CreateLog(controller, "A", "Level", "Speed");
        ConfigDialog.CreateLog(controller, "B", "Level");
        using (var status = new StatusDialog(controller))
        using (var summary = new SummaryViewModel(status.Summary, status.Presenter))
        {
            // Both committed logs are listed by name, and neither is enabled yet.
            Assert.Equal(new[] { "A", "B" }, summary.LogSummaries.Select(s => s.Name));
            Assert.Equal(2, summary.ConfiguredLogCount);
            Assert.Equal(0, summary.EnabledLogCount);
            Assert.Equal(12, summary.CollectionRate);
        }
    }

    [Fact]
    public void SessionStartsAgainAfterShutdown()
    {
        var controller = ConfigDialog.NewController();
        ConfigDialog.CreateLog(controller, "A");
        using (var first = new ConfigDialog(controller, "A", false))
        {
            // While the first session is shut down, a second dialog commits a new description.
            first.Session.Shutdown();
            using (var second = new ConfigDialog(controller, "A", false))
            {
                second.DataLog.Description = "Changed";
                second.Pump();
                Assert.True(second.Commit().Handled);
            }

            // After the restart the old value stays until the pump brings in the committed change.
            first.Session.Startup("A", false);
            Assert.Equal(string.Empty, first.DataLog.Description);
            first.Pump();
            Assert.Equal("Changed", first.DataLog.Description);
        }
    }
}
