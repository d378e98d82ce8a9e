/*
 * Tests the storage page and the MDI view model on one log: reserved storage and its limit error,
 * clearing values, enabling through a commit prompt, resetting values, and the errors shown
 * offline. The dialog's presenter serves as both prompt and error sink. Tests set its Answer
 * before each command and count its Choices and Errors afterwards.
 */
using System.Linq;
using Logix5000.DataLog.ViewModel;
using Xunit;

public class StorageAndMdiTests
{
    [Fact]
    public void StoragePageShowsUseAndClearsAfterYes()
    {
        var controller = ConfigDialog.NewController();
        ConfigDialog.CreateLog(controller, "A", "Level");
        using (var dialog = new ConfigDialog(controller, "A", false))
        using (var page = new StorageViewModel(dialog.DataLog, dialog.Project, dialog.Triggers, dialog.Storage, dialog.Presenter, dialog.Presenter, dialog.Committer, dialog.Aggregator))
        {
            // The default capture reserves 0.4, while a 100000-sample capture needs more than the
            // controller has left.
            Assert.Equal(0.4, page.ReservedStorage, 6);
            page.CaptureSizeQuantity = 100000;
            dialog.Pump();
            Assert.Equal(ErrorLevel.Error, page.ReservedStorageErrorLevel);
            Assert.Equal("The data log reserves more storage than the controller has left.`Reduce the capture size or count.", page.ReservedStorageErrorMessage);
            // At 200 samples the page reports a reservation of 0.8, twice the default's 0.4, and
            // the error clears.
            page.CaptureSizeQuantity = 200;
            page.CaptureType = QueueType.Linear;
            dialog.Pump();
            Assert.Equal(200, page.CaptureSizeInSamples);
            Assert.Equal(0.8, page.ReservedStorage, 6);
            Assert.Equal(ErrorLevel.NoError, page.ReservedStorageErrorLevel);
            Assert.Equal("* Storage", page.DisplayName);
            Assert.True(dialog.Commit().Handled);

            // Enable and Disable on the data log return null on success. While the log is enabled,
            // Clear is unavailable, and usage reads 0.5 of both the reservation and the latest
            // capture.
            Assert.Null(dialog.DataLog.Enable());
            dialog.Pump();
            Assert.False(page.Clear.CanExecute(null));
            Assert.Equal(0.5, page.UsedOfReserved, 6);
            Assert.Equal(0.5, page.UsedOfLatestCapture, 6);
            Assert.Null(dialog.DataLog.Disable());
            dialog.Pump();
            Assert.True(page.Clear.CanExecute(null));

            // Clear asks first: No leaves the data and Yes clears it. Each answer counts as one
            // choice, and neither adds an error.
            dialog.Presenter.Answer = "No";
            page.Clear.Execute(null);
            dialog.Pump();
            Assert.Equal(0.5, page.UsedOfReserved, 6);
            dialog.Presenter.Answer = "Yes";
            page.Clear.Execute(null);
            dialog.Pump();
            Assert.Equal(0, page.UsedOfReserved);
            Assert.Equal(2, dialog.Presenter.Choices.Count);
            Assert.Empty(dialog.Presenter.Errors);

            // Offline, Clear fails with the offline message, its help text and help topic 81216.
            controller.IsOnline = false;
            page.Clear.Execute(null);
            Assert.Equal("Could not clear values\nThe controller is offline.\n\nGo online with the controller first. #81216", dialog.Presenter.Errors.Single());
        }
    }

    [Fact]
    public void ToggleEnabledAsksToCommitWhenSomethingIsDirty()
    {
        var controller = ConfigDialog.NewController();
        ConfigDialog.CreateLog(controller, "A", "Level");
        using (var dialog = new ConfigDialog(controller, "A", false))
        using (var mdi = new LogixMdiViewModel(dialog.DataLog, dialog.Project, dialog.Storage, dialog.Presenter, dialog.Presenter, dialog.Committer, dialog.Aggregator))
        {
            // Reserved storage starts at 0.4 and allotted capacity at 0.04.
            Assert.Equal(0.4, mdi.ReservedStorage, 6);
            Assert.Equal(0.04, mdi.AllottedCapacity, 6);
            // An uncommitted description makes the toggle prompt before it enables.
            dialog.DataLog.Description = "Changed";
            dialog.Pump();

            // Cancel leaves the log disabled.
            dialog.Presenter.Answer = "Cancel";
            mdi.ToggleEnabled.Execute(null);
            dialog.Pump();
            Assert.False(mdi.IsEnabled);

            // No enables the log without committing, so the edit stays dirty.
            dialog.Presenter.Answer = "No";
            mdi.ToggleEnabled.Execute(null);
            dialog.Pump();
            Assert.True(mdi.IsEnabled);
            Assert.Equal(DataLogState.CollectingSamples, mdi.State);
            Assert.True(dialog.Aggregator.GetIsAnythingDirty());

            // Disabling does not prompt: after three toggles only two choices were recorded.
            mdi.ToggleEnabled.Execute(null);
            dialog.Pump();
            Assert.False(mdi.IsEnabled);
            Assert.Equal(2, dialog.Presenter.Choices.Count);

            // Yes commits, then enables, leaving nothing dirty.
            dialog.Presenter.Answer = "Yes";
            mdi.ToggleEnabled.Execute(null);
            dialog.Pump();
            Assert.True(mdi.IsEnabled);
            Assert.False(dialog.Aggregator.GetIsAnythingDirty());
            Assert.Empty(dialog.Presenter.Errors);

            // Microseconds make the expected allotted capacity 40000, a million times the earlier
            // 0.04. It is flagged because the log would collect faster than the controller can.
            dialog.DataLog.SamplePeriodUnit = PeriodUnit.Microseconds;
            dialog.Pump();
            Assert.Equal(40000.0, mdi.AllottedCapacity, 6);
            Assert.Equal(ErrorLevel.Error, mdi.AllottedCapacityErrorLevel);
            Assert.StartsWith("The data log collects faster than the controller can.", mdi.AllottedCapacityErrorMessage);
        }
    }

    [Fact]
    public void ResetAsksFirstAndReportsARefusal()
    {
        var controller = ConfigDialog.NewController();
        ConfigDialog.CreateLog(controller, "A", "Level");
        using (var dialog = new ConfigDialog(controller, "A", false))
        using (var mdi = new LogixMdiViewModel(dialog.DataLog, dialog.Project, dialog.Storage, dialog.Presenter, dialog.Presenter, dialog.Committer, dialog.Aggregator))
        {
            // A committed capture size of 50 makes Reset available.
            dialog.Storage.CaptureSizeQuantity = 50;
            dialog.Pump();
            Assert.True(dialog.Commit().Handled);
            Assert.True(mdi.Reset.CanExecute(null));

            // No keeps 50, while Yes resets the size to 100 and leaves nothing dirty.
            dialog.Presenter.Answer = "No";
            mdi.Reset.Execute(null);
            dialog.Pump();
            Assert.Equal(50, dialog.Storage.CaptureSizeQuantity);
            dialog.Presenter.Answer = "Yes";
            mdi.Reset.Execute(null);
            dialog.Pump();
            Assert.Equal(100, dialog.Storage.CaptureSizeQuantity);
            Assert.False(dialog.Aggregator.GetIsAnythingDirty());

            // Offline, Reset reports the same offline message and topic as Clear.
            controller.IsOnline = false;
            mdi.Reset.Execute(null);
            Assert.Equal("Could not reset values\nThe controller is offline.\n\nGo online with the controller first. #81216", dialog.Presenter.Errors.Single());
        }
    }
}
