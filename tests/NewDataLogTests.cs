/*
 * Drives the new-data-log view model against a controller that already has a log named Taken. It
 * checks that a duplicate name is flagged and refused with a formatted presenter error, and that a
 * zero period is flagged. It then checks that a successful commit writes the open-configuration
 * choice to the user's registry, which the test puts back afterwards.
 */
using System.Collections.Generic;
using System.Windows.Threading;
using Logix5000.DataLog.ViewModel;
using Logix5000.DataLog.ViewModel.Model;
using Xunit;

public class NewDataLogTests
{
    [Fact]
    public void NewLogIsCreatedAndTheSettingIsKept()
    {
        var dispatcher = ConfigDialog.CurrentDispatcher();
        var presenter = new Presenter();
        var registry = new DataLogRegistry();
        // The current registry value is kept so the finally block can restore it, because the
        // commit below writes to the real setting.
        bool setting = registry.ReadOpenConfigOnCreate();
        var controller = ConfigDialog.NewController();
        ConfigDialog.CreateLog(controller, "Taken");
        using (var session = new ConfigSessionProxy(controller.Handle))
        using (var model = new DataLogModelProxy(session))
        using (var newLog = new NewDataLogViewModel(model, presenter, new Committer(session)))
        {
            var changed = new List<string>();
            newLog.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            Assert.Equal(setting, newLog.OpenConfigurationOnClose);
            session.Startup("Taken", true);
            // Pending dispatcher work is run before checking what Startup changed on the view
            // model.
            dispatcher.RunPending();
            Assert.Equal("Taken", newLog.Name);
            Assert.Contains("Name", changed);
            // The backquote separates the message from its help text.
            Assert.Equal("A data log with this name already exists.`Enter another name.", newLog["Name"]);
            Assert.Equal(newLog["Name"], newLog.Error);

            // Committing with the duplicate name sends one error to the presenter. It holds a
            // title, the message, a blank line, the help text and help topic 19579, built from the
            // backquote-split text.
            newLog.Commit.Execute(null);
            Assert.Equal(new[] { "Could not create Data Log\nA data log with this name already exists.\n\nEnter another name. #19579" }, presenter.Errors);

            newLog.Name = "Fresh";
            newLog.Period = 0;
            newLog.PeriodUnit = PeriodUnit.Milliseconds;
            dispatcher.RunPending();
            // With the name Fresh the name error is gone, while a zero period is flagged.
            Assert.Equal(string.Empty, newLog["Name"]);
            Assert.StartsWith("The sample period must be greater than 0.", newLog["Period"]);
            newLog.Period = 250;
            newLog.OpenConfigurationOnClose = !setting;
            var parameter = new CommitCommandExecuteParameter();
            try
            {
                // The valid commit is handled and writes the flipped choice to the registry; the
                // presenter still holds only the earlier error.
                newLog.Commit.Execute(parameter);
                Assert.True(parameter.Handled);
                Assert.Equal(!setting, registry.ReadOpenConfigOnCreate());
            }
            finally
            {
                registry.WriteOpenConfigOnCreate(setting);
            }

            Assert.Single(presenter.Errors);
        }
    }
}
