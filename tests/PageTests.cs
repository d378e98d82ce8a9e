/*
 * Exercises the configuration pages built over one ConfigDialog: the general page, the data
 * collection page, the tags page with its rows, and the add-tag row. Each test edits a page and
 * calls dialog.Pump so the edits reach the data log. It then checks the log, the page's derived
 * flags and texts, its validation messages and its starred display name. Some tests finish by
 * committing, to show the star and the dirty state clear.
 */
using System.Collections.Generic;
using System.Linq;
using Logix5000.DataLog.ViewModel;
using Xunit;

public class PageTests
{
    [Fact]
    public void GeneralPageEditsTheLogAndFollowsItsLocales()
    {
        var controller = ConfigDialog.NewController();
        ConfigDialog.CreateLog(controller, "A");
        using (var dialog = new ConfigDialog(controller, "A", false))
        using (var general = new GeneralViewModel(dialog.DataLog, dialog.Project, dialog.Committer, dialog.Aggregator))
        {
            // A fresh log has one language, en-US, whose translation is the empty description.
            Assert.Equal("en-US", general.CurrentLanguage);
            Assert.Equal(new DataLogRegistry().ReadEnableTranslationViewer(), general.TranslationViewerEnabled);
            Assert.Equal(string.Empty, general.Languages.Single().Translation);

            general.Description = "Tank data";
            general.CollectionType = DataCollectionType.Periodic;
            general.EnableOnDownload = true;
            general.CollectDataOnlyInRunMode = true;
            // The empty name is set last; the other edits still reach the data log, and the page
            // reports the name error on its own.
            general.Name = string.Empty;
            dialog.Pump();
            var language = general.Languages.Single();
            Assert.Equal("en-US", language.Name);
            Assert.Equal("Tank data", language.Translation);
            Assert.True(language.IsDefault);
            Assert.Equal(DataCollectionType.Periodic, dialog.DataLog.DataCollectionType);
            Assert.True(dialog.DataLog.EnableOnDownload && dialog.DataLog.CollectDataOnlyInRunMode);
            // The star in the display name marks unsaved edits on this page.
            Assert.Equal("* General", general.DisplayName);
            Assert.Equal("The data log name must have 1 to 40 characters.`Enter another name.", general["Name"]);
            Assert.Equal("Name", general.GetErrorInfo(ErrorLevel.Error).PropertyName);
        }
    }

    [Fact]
    public void DataCollectionPageFollowsTheCollectionType()
    {
        var controller = ConfigDialog.NewController();
        ConfigDialog.CreateLog(controller, "A", "Level");
        using (var dialog = new ConfigDialog(controller, "A", false))
        using (var page = new DataCollectionViewModel(dialog.DataLog, dialog.Project, dialog.Triggers, dialog.Storage, dialog.NewScope(), dialog.Presenter, dialog.Committer, dialog.Aggregator, dialog.Retry))
        {
            var changed = new List<string>();
            page.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            // With the default collection type there is no presampling, and None is the only start
            // trigger offered.
            Assert.False(page.IsPresamplingEnabled);
            Assert.Equal(TriggerType.None, page.StartTriggerTypes.Single().Item1);

            // Single shot is set on the data log itself, and the page has to follow it after the
            // pump.
            dialog.DataLog.DataCollectionType = DataCollectionType.SingleShot;
            page.StartTriggerType = TriggerType.BooleanExpression;
            page.PresamplingQuantity = 10;
            page.PostsamplingQuantity = 5;
            dialog.Pump();
            Assert.Equal(ConfigurationInterfaceState.SingleShot, page.InterfaceState);
            Assert.True(page.IsPresamplingEnabled && page.IsPostsamplingEnabled && page.IsMaxCapturesCountConfigurable);
            // In single shot None drops out of the offered start triggers, and the list raises a
            // change notice.
            Assert.DoesNotContain(TriggerType.None, page.StartTriggerTypes.Select(p => p.Item1));
            Assert.Contains("StartTriggerTypes", changed);
            // The expected texts imply a one-second period at this point: 10 samples span 10
            // seconds and 5 samples span 5 seconds.
            Assert.EndsWith("10 samples over 10 seconds are collected before the trigger.", page.PresamplingText);
            Assert.EndsWith("5 samples over 5 seconds are collected after the trigger.", page.PostsamplingText);
            page.Period = 50;
            page.PeriodUnit = PeriodUnit.Milliseconds;
            page.PresamplingQuantity = 20;
            page.PostsamplingQuantity = 2;
            page.PostsamplingUnit = PeriodUnit.Seconds;
            dialog.Pump();
            // With a 50 ms period, 20 presamples cover 20 × 50 = 1000 ms.
            Assert.EndsWith("20 samples over 1000 milliseconds are collected before the trigger.", page.PresamplingText);
            // Postsampling is given as 2 seconds, so it becomes 2000 / 50 = 40 samples, reported
            // in the period's unit.
            Assert.EndsWith("40 samples over 2000 milliseconds are collected after the trigger.", page.PostsamplingText);
            Assert.Equal("* Collection", page.DisplayName);

            dialog.DataLog.DataCollectionType = DataCollectionType.Periodic;
            page.StopTriggerType = TriggerType.None;
            dialog.Pump();
            // Periodic with no stop trigger shows only the start-trigger state, and both
            // postsampling and the capture count are switched off.
            Assert.Equal(ConfigurationInterfaceState.StartTrigger, page.InterfaceState);
            Assert.False(page.IsPostsamplingEnabled || page.IsMaxCapturesCountConfigurable);
            page.StopTriggerType = TriggerType.BooleanExpression;
            dialog.Pump();
            Assert.Equal(ConfigurationInterfaceState.StartStopTrigger, page.InterfaceState);

            // While the user is editing, the typed expression stays on the page and is not written
            // to the trigger model. It is passed on once editing ends.
            page.IsUserEditingStartTrigger = true;
            page.StartTriggerExpression = "Level > 5";
            dialog.Pump();
            Assert.Equal(string.Empty, dialog.Triggers.StartTriggerExpression);
            Assert.Equal("Level > 5", page.StartTriggerExpression);
            page.IsUserEditingStartTrigger = false;
            dialog.Pump();
            Assert.Equal("Level > 5", dialog.Triggers.StartTriggerExpression);

            // A negative period is refused like zero, and the error info names the data log's
            // SamplePeriodQuantity rather than the page's Period.
            page.Period = -1;
            dialog.Pump();
            Assert.StartsWith("The sample period must be greater than 0.", page["Period"]);
            Assert.Equal("SamplePeriodQuantity", page.GetErrorInfo(ErrorLevel.Error).PropertyName);
            page.Period = 1;
            dialog.Pump();
            // Once the period is valid, the commit succeeds and clears the page's dirty flag.
            Assert.True(dialog.Commit().Handled);
            Assert.False(page.IsDirty);
        }
    }

    [Fact]
    public void TagsAreAddedSortedFlaggedRenamedAndRemoved()
    {
        var controller = ConfigDialog.NewController();
        ConfigDialog.CreateLog(controller, "A");
        using (var dialog = new ConfigDialog(controller, "A", false))
        using (var page = dialog.NewTagsPage())
        {
            // Adding is disabled while TagToAdd is empty.
            Assert.False(page.AddTag.CanExecute(null));
            // The names go in out of order, and Nope, which the controller lacks, is still added.
            foreach (string name in new[] { "Speed", "Level", "Nope" })
            {
                page.TagToAdd = name;
                page.AddTag.Execute(new AddTagCommandParameter());
                dialog.Pump();
            }

            // Rows are sorted by name and shown fully qualified under ::Ctl.
            Assert.Equal(new[] { "::Ctl.Level", "::Ctl.Nope", "::Ctl.Speed" }, page.Tags.Select(t => t.ToFullyQualifiedString()));
            Assert.Equal(8, page.SampleSetSize);
            var again = new AddTagCommandParameter();
            // Only the second value is executed. The lower-case level is taken as the Level
            // already listed, so nothing is added.
            page.TagToAdd = "\\Ctl.level";
            page.TagToAdd = "::Ctl.level";
            page.AddTag.Execute(again);
            Assert.True(again.AlreadyExists);

            // Index 1 is Nope in the sorted order; as an unknown tag it carries an error and is
            // the first row reporting one.
            var unknown = page.Tags[1];
            Assert.Equal(ErrorLevel.Error, unknown.Severity);
            Assert.Equal("The controller has no tag ::Ctl.Nope.`Enter the name of a tag of the controller.", unknown.ErrorHelpMessage);
            Assert.Same(unknown, page.Tags.First(t => t.GetErrorInfo(ErrorLevel.Error) != null));
            // Renaming inside a BeginEdit/EndEdit pair to a path under another program clears the
            // error, and the data log stores the name qualified with the controller.
            unknown.BeginEdit();
            unknown.Name = "\\Mixer.Motor";
            unknown.EndEdit();
            dialog.Pump();
            Assert.Equal(ErrorLevel.NoError, unknown.Severity);
            Assert.Equal(string.Empty, unknown.ErrorHelpMessage);
            Assert.Equal("::Ctl\\Mixer.Motor", dialog.DataLog.Tags.Single(t => t.Uid == unknown.Uid).Name);
            // The sample set size depends on the tags themselves, not just their count. The rename
            // keeps three tags yet moves it from 8 to 9, and removing Speed leaves 5.
            Assert.Equal(9, page.SampleSetSize);

            page.SelectedTag = page.Tags.Single(t => t.Name == "Speed");
            page.RemoveTag.Execute(null);
            dialog.Pump();
            Assert.Equal(2, page.Tags.Count);
            Assert.Equal(5, page.SampleSetSize);
            Assert.Equal("* Tags", page.DisplayName);
            Assert.True(dialog.Commit().Handled);
            // The commit clears the star.
            Assert.Equal("Tags", page.DisplayName);
        }
    }

    [Fact]
    public void TagEditThatEndsWhereItBeganLeavesNothingDirty()
    {
        var controller = ConfigDialog.NewController();
        ConfigDialog.CreateLog(controller, "A", "Level");
        using (var dialog = new ConfigDialog(controller, "A", false))
        using (var page = dialog.NewTagsPage())
        {
            // Changing the name and changing it back within one edit leaves the row and the page
            // clean, with no star.
            var row = page.Tags.Single();
            row.BeginEdit();
            row.Name = "Speed";
            row.Name = "Level";
            row.EndEdit();
            dialog.Pump();
            Assert.False(row.IsDirty);
            Assert.False(page.IsDirty);
            Assert.Equal("Tags", page.DisplayName);

            // CancelEdit restores the name the row had at BeginEdit.
            row.BeginEdit();
            row.Name = "Speed";
            row.CancelEdit();
            Assert.Equal("Level", row.Name);
            Assert.False(row.IsDirty);
        }
    }

    [Fact]
    public void AddRowHandsItsTextToTheTagsPageWhenTheEditEnds()
    {
        var controller = ConfigDialog.NewController();
        ConfigDialog.CreateLog(controller, "A");
        using (var dialog = new ConfigDialog(controller, "A", false))
        using (var page = dialog.NewTagsPage())
        {
            // The add row hands its text to the page only through EditCommitted, wired here as a
            // view would do it.
            var row = new AddTagModel();
            int canceled = 0;
            row.EditCanceled += (s, e) => canceled++;
            row.EditCommitted += (s, e) =>
            {
                page.TagToAdd = row.IdentityString;
                page.AddTag.Execute(new AddTagCommandParameter());
            };
            row.BeginEdit();
            row.IdentityString = "Level";
            // Cancel clears the typed text and raises EditCanceled once.
            row.CancelEdit();
            Assert.Equal(string.Empty, row.IdentityString);
            Assert.Equal(1, canceled);

            row.BeginEdit();
            row.IdentityString = "Speed";
            row.EndEdit();
            // A CancelEdit after EndEdit is not counted and does not undo the committed text. The
            // committed name has already been added as a tag.
            row.CancelEdit();
            dialog.Pump();
            Assert.Equal("Speed", row.IdentityString);
            Assert.Equal(1, canceled);
            Assert.Equal("::Ctl.Speed", page.Tags.Single().ToFullyQualifiedString());
        }
    }
}
