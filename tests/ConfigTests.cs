/*
 * Drives a whole configuration dialog the way the host builds it, with the general, data
 * collection and tags pages sharing one committer and aggregator. A zero sample period makes a
 * commit fail, and the test checks three results. The failed commit must select the page that owns
 * the error, and the presenter must show that error once. The summary command must raise a single
 * navigation request, and disposing the config view model must stop later model changes from
 * reaching the general page.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Logix5000.DataLog.ViewModel;
using Xunit;

public class ConfigTests
{
    [Fact]
    public void FailedCommitSelectsThePageThatOwnsTheError()
    {
        // Log "A" is saved with the Level tag first, so that the dialog opened on the next line
        // edits an existing log rather than creating one.
        var controller = ConfigDialog.NewController();
        ConfigDialog.CreateLog(controller, "A", "Level");
        using (var dialog = new ConfigDialog(controller, "A", false))
        {
            var general = new GeneralViewModel(dialog.DataLog, dialog.Project, dialog.Committer, dialog.Aggregator);
            var collection = new DataCollectionViewModel(dialog.DataLog, dialog.Project, dialog.Triggers, dialog.Storage, dialog.NewScope(), dialog.Presenter, dialog.Committer, dialog.Aggregator, dialog.Retry);
            var pages = new IConfigPageViewModel[] { general, collection, dialog.NewTagsPage() };
            // The committer looks up errors through these providers; the page selection checked
            // below depends on the error being traced to one of these pages.
            dialog.Committer.ErrorProviders = pages;
            var config = new ConfigViewModel(dialog.DataLog, dialog.Presenter, dialog.Committer, dialog.Aggregator);
            foreach (var page in pages)
            {
                config.AddPage(new ConfigPage(new UIElement(), page));
            }

            var requests = new List<DataLogNavigationRequestType>();
            config.DataLogNavigationRequest += (s, e) => requests.Add(e.RequestType);
            // On a freshly opened log nothing is dirty, so the first page is selected and Commit
            // cannot run.
            Assert.Same(config.Pages[0], config.SelectedPage);
            Assert.False(config.Commit.CanExecute(null));

            collection.Period = 0;
            // The period change only reaches the aggregator once the dispatcher is pumped, so
            // CanExecute would still be false without this.
            dialog.Pump();
            Assert.True(config.Commit.CanExecute(null));
            Assert.True(config.IsDirty);
            config.Commit.Execute(null);
            Assert.Same(config.Pages[1], config.SelectedPage);
            // The trailing " #19576" is the help topic that Presenter.ReportError appends to the
            // message.
            Assert.Equal("Could not modify Data Log\nThe sample period must be greater than 0.\n\nEnter a longer sample period. #19576", dialog.Presenter.Errors.Single());

            config.NavigateToSummary.Execute(null);
            Assert.Equal(DataLogNavigationRequestType.Summary, requests.Single());

            // The handler is attached before Dispose, so any notification the rename produced
            // would be counted; zero shows the page no longer follows the log.
            int generalChanges = 0;
            general.PropertyChanged += (s, e) => generalChanges++;
            config.Dispose();
            dialog.DataLog.Name = "B";
            dialog.Pump();
            Assert.Equal(0, generalChanges);
        }
    }
}
