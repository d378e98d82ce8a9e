/*
 * Drives the status dialog's summary view model over a controller from ConfigDialog.NewController.
 * It covers enabling and disabling logs through the host, totals and limit checks over all logs,
 * colors, navigation requests, changes made by other sessions, and the online state. Host changes
 * are checked after status.Dispatcher.RunPending.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Logix5000.DataLog.ViewModel;
using Xunit;

public class StatusAndSummaryTests
{
    [Fact]
    public void StatusEnablesAndDisablesThroughTheHost()
    {
        var controller = ConfigDialog.NewController();
        ConfigDialog.CreateLog(controller, "A", "Level");
        using (var status = new StatusDialog(controller))
        using (var summary = new SummaryViewModel(status.Summary, status.Presenter))
        {
            var log = summary.LogSummaries.Single();
            var changed = new List<string>();
            log.PropertyChanged += (s, e) => changed.Add("log." + e.PropertyName);
            summary.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            int requests = 0;
            log.NavigationToConfigurationRequested += (s, e) => requests++;

            // Enable goes through the host. After the dispatcher runs, the row, the summary's
            // enabled count and the storage figure all raise change notices.
            log.Enable.Execute(null);
            status.Dispatcher.RunPending();
            Assert.True(log.IsEnabled);
            Assert.Equal(DataLogState.CollectingSamples, log.State);
            Assert.Equal(1, summary.EnabledLogCount);
            Assert.Contains("log.IsEnabled", changed);
            Assert.Contains("log.State", changed);
            Assert.Contains("EnabledLogCount", changed);
            Assert.Contains("log.StorageUsedOfTotal", changed);

            log.Disable.Execute(null);
            status.Dispatcher.RunPending();
            Assert.False(log.IsEnabled);
            // Toggle flips the log from disabled back to enabled.
            log.ToggleEnableState.Execute(null);
            status.Dispatcher.RunPending();
            Assert.True(log.IsEnabled);

            // OpenConfiguration opens nothing itself; it raises NavigationToConfigurationRequested
            // once.
            log.OpenConfiguration.Execute(null);
            Assert.Equal(1, requests);

            // Offline, Disable fails at once and the presenter gets the formatted error, with no
            // dispatcher run needed.
            controller.IsOnline = false;
            log.Disable.Execute(null);
            Assert.StartsWith("Could not disable Data Log\nThe controller is offline.", status.Presenter.Errors.Single());
        }
    }

    [Fact]
    public void SummaryTotalsTheLogsAndFlagsWhatIsOverTheLimits()
    {
        var controller = ConfigDialog.NewController();
        ConfigDialog.CreateLog(controller, "A", "Level", "Speed");
        ConfigDialog.CreateLog(controller, "B", "Level");
        // A small capacity makes the two logs' reservation too large.
        controller.StorageCapacity = 1000;
        using (var status = new StatusDialog(controller))
        using (var summary = new SummaryViewModel(status.Summary, status.Presenter))
        {
            Assert.Equal(2, summary.ConfiguredLogCount);
            // Three tags over two logs reserve 120, and 120 / 1000 = 0.12 of the capacity. The
            // summary flags this as an error while the rate stays within its limit.
            Assert.Equal(120.0, summary.ReservedStorage, 6);
            Assert.Equal(0.12, summary.AllottedCapacity, 6);
            Assert.Equal(ErrorLevel.Error, summary.AvailableStorageErrorLevel);
            Assert.Equal("The data logs reserve more storage than the controller has.`Reduce the capture size or count.", summary.AvailableStorageErrorMessage);
            Assert.Equal(ErrorLevel.NoError, summary.AvailableRateErrorLevel);

            // Colors are taken from the palette in list order, starting at index 1.
            var colors = summary.LogSummaries.Select(s => ((SolidColorBrush)s.ColorBrush).Color).ToList();
            Assert.Equal(summary.CustomColorPalette[1], colors[0]);
            Assert.Equal(summary.CustomColorPalette[2], colors[1]);

            var requests = new List<DataLogNavigationRequestEventArgs>();
            summary.DataLogNavigationRequest += (s, e) => requests.Add(e);
            // Navigation from the selected row goes out as a summary-level request that names the
            // log and asks for its properties.
            summary.SelectedLogSummary = summary.LogSummaries[1];
            summary.SelectedLogSummary.OpenConfiguration.Execute(null);
            Assert.Equal("B", requests.Single().Name);
            Assert.Equal(DataLogNavigationRequestType.Properties, requests.Single().RequestType);

            // These changes are made outside this summary: a larger capacity, a new log C, B
            // renamed to B2 through a config dialog, and A enabled through a second status
            // session.
            controller.StorageCapacity = 100000;
            ConfigDialog.CreateLog(controller, "C", "Level");
            using (var rename = new ConfigDialog(controller, "B", false))
            {
                rename.DataLog.Name = "B2";
                rename.Commit();
            }

            using (var other = new StatusDialog(controller))
            using (var otherSummary = new SummaryViewModel(other.Summary, other.Presenter))
            {
                otherSummary.LogSummaries.Single(s => s.Name == "A").Enable.Execute(null);
            }

            // One dispatcher run brings all of them in, including the offline state.
            controller.IsOnline = false;
            status.Dispatcher.RunPending();
            Assert.Equal(3, summary.ConfiguredLogCount);
            // The order A, C, B2 is not by name.
            Assert.Equal(new[] { "A", "C", "B2" }, summary.LogSummaries.Select(s => s.Name));
            Assert.Equal(1, summary.EnabledLogCount);
            Assert.True(summary.LogSummaries[0].IsEnabled);
            Assert.False(summary.IsOnline);
        }
    }

    [Fact]
    public void EstimateIsValidWhileOnline()
    {
        var controller = ConfigDialog.NewController();
        ConfigDialog.CreateLog(controller, "A", "Level");
        // With rate limit 0 and the controller offline, the estimate is not valid; going online
        // makes it valid.
        controller.RateLimit = 0;
        controller.IsOnline = false;
        using (var status = new StatusDialog(controller))
        using (var summary = new SummaryViewModel(status.Summary, status.Presenter))
        {
            Assert.False(summary.IsValidEstimate);
            controller.IsOnline = true;
            status.Dispatcher.RunPending();
            Assert.True(summary.IsOnline);
            Assert.True(summary.IsValidEstimate);
        }
    }
}
