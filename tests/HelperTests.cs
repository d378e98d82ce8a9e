/*
 * Unit checks for the helper types. They cover Tag parsing and formatting across controller and
 * program scopes, and a DataItemContext that follows a project session as it starts. They also
 * check which changes make DirtyStateAggregator raise, that Committer prefers a provider's error
 * to the save message, and how ErrorInfo builds its help string. The last two check
 * StateSelector's choice between sufficient and necessary conditions and
 * OneWayCollectionSynchronizer's mirroring. Tests that need a live project first save log "A",
 * then reopen it through ConfigDialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Logix5000.DataLog.ViewModel;
using Logix5000.DataLog.ViewModel.Internal;
using Xunit;

public class HelperTests
{
    /// <summary>
    /// Each row gives the typed text, the default scope, and the expected scope and name. A leading
    /// backslash names a program, so "\Prog.Tag" becomes scope "::Ctl\Prog." with name "Tag". A
    /// leading dot goes to the controller even from a program default, and "::Other." keeps its own
    /// controller. The scope always ends in a dot, so scope plus name is the fully qualified
    /// string.
    /// </summary>
    [Theory]
    [InlineData("Level", "::Ctl.", "::Ctl.", "Level")]
    [InlineData("Level.Member", "::Ctl\\Prog", "::Ctl\\Prog.", "Level.Member")]
    [InlineData("\\Prog.Tag", "::Ctl.", "::Ctl\\Prog.", "Tag")]
    [InlineData(".Tag", "::Ctl\\Prog.", "::Ctl.", "Tag")]
    [InlineData("::Other.Tag", "::Ctl.", "::Other.", "Tag")]
    public void TagParsesTheFormsAUserTypes(string typed, string defaultScope, string scope, string name)
    {
        Tag tag = Tag.FromUserString(typed, "Ctl", defaultScope);
        Assert.Equal(scope, tag.Scope);
        Assert.Equal(name, tag.Name);
        Assert.Equal(scope + name, tag.ToFullyQualifiedString());
    }

    [Fact]
    public void TagFormatsAndComparesNames()
    {
        Tag program = Tag.FromFullyQualifiedString("::Ctl\\Prog.Tag");
        // The contextual form is "\Prog.Tag" for a program tag and ".Tag" for a controller tag.
        // The trimmed scope drops only the controller name that is passed in, so "::Other\Prog"
        // keeps "Other".
        Assert.Equal("\\Prog.Tag", program.ToContextualString());
        Assert.Equal("Prog", program.GetTrimmedScopeString("Ctl"));
        Assert.Equal("Other\\Prog", Tag.FromFullyQualifiedString("::Other\\Prog.Tag").GetTrimmedScopeString("Ctl"));
        Assert.Equal(".Tag", Tag.FromFullyQualifiedString("::Ctl.Tag").ToContextualString());
        // Equivalence ignores case in the controller, program and tag parts alike.
        Assert.True(Tag.IsEquivalent(program, Tag.FromFullyQualifiedString("::ctl\\prog.TAG")));
        // Text without "::" parses with an empty scope, and null parses with an empty name;
        // FromUserString rejects null instead.
        Assert.Equal(string.Empty, Tag.FromFullyQualifiedString("NoScope").Scope);
        Assert.Equal(string.Empty, Tag.FromFullyQualifiedString(null).Name);
        Assert.Throws<ArgumentNullException>(() => Tag.FromUserString(null, "Ctl", "::Ctl."));
    }

    [Fact]
    public void DataItemContextFollowsTheProject()
    {
        var controller = ConfigDialog.NewController();
        ConfigDialog.CreateLog(controller, "A");
        using (var dialog = new ConfigDialog(controller, "A", false))
        {
            // The session is shut down before the project proxy is built, so the context starts
            // with an empty Root and its filling can be watched after the restart.
            dialog.Session.Shutdown();
            var project = new Logix5000.DataLog.ViewModel.Model.ProjectModelProxy(dialog.Session);
            var context = new DataItemContext(project);
            var changed = new List<string>();
            context.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            Assert.Equal(string.Empty, context.Root);
            dialog.Session.Startup("A", false);
            dialog.Pump();
            Assert.Equal("::Ctl", context.Root);
            Assert.Equal(controller.PackageUuid, context.PackageUuid);
            // Sorting puts Root first and the rest alphabetically, so only which names were raised
            // is checked, not the order in which they came.
            Assert.Equal(new[] { "Root", "DatabaseUuid", "PackageUuid" }, changed.OrderBy(n => n != "Root").ThenBy(n => n));
            context.Scope = "::Ctl\\Prog.";
            Assert.Equal("Scope", changed.Last());
            Assert.Throws<ArgumentNullException>(() => new DataItemContext(project, null));
            // Eight contexts are made with no strong references. At least one must be collected,
            // so the project may not keep every context alive.
            var dropped = Enumerable.Range(0, 8).Select(i => new WeakReference(new DataItemContext(project))).ToList();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Assert.Contains(dropped, r => !r.IsAlive);
            project.Dispose();
        }
    }

    [Fact]
    public void DirtyStateAggregatorTellsDirtyChangesOnly()
    {
        var controller = ConfigDialog.NewController();
        ConfigDialog.CreateLog(controller, "A");
        using (var dialog = new ConfigDialog(controller, "A", false))
        {
            int raised = 0;
            dialog.Aggregator.DirtyStateChanged += (s, e) => raised++;
            dialog.DataLog.AddTag("::Ctl.Level");
            dialog.Pump();
            // Only the DataLog's Tags property is dirty. Excluding exactly that pair leaves
            // nothing dirty, while excluding Storage's Tags still sees it.
            Assert.True(dialog.Aggregator.GetIsAnythingDirty());
            Assert.False(dialog.Aggregator.GetIsAnythingDirtyExcluding(dialog.DataLog.InstanceId, "Tags"));
            Assert.True(dialog.Aggregator.GetIsAnythingDirtyExcluding(dialog.Storage.InstanceId, "Tags"));
            Assert.Equal(1, raised);
            dialog.DataLog.EnableOnDownload = true;
            dialog.Pump();
            // EnableOnDownload adds a second dirty property, which raises the event again even
            // though something was already dirty.
            Assert.True(dialog.Aggregator.GetIsAnythingDirtyExcluding(dialog.DataLog.InstanceId, "Tags"));
            Assert.Equal(2, raised);
            // Enable returns null and changes IsEnabled without dirtying anything, so the count
            // stays at 2.
            Assert.Null(dialog.DataLog.Enable());
            dialog.Pump();
            Assert.True(dialog.DataLog.IsEnabled);
            Assert.Equal(2, raised);
        }
    }

    [Fact]
    public void CommitterTakesAProvidersErrorBeforeTheSaveText()
    {
        // An empty name on a new log fails the commit. With no providers set, the error carries
        // only the save message and an empty PropertyName.
        using (var dialog = new ConfigDialog(ConfigDialog.NewController(), string.Empty, true))
        {
            var result = dialog.Commit();
            Assert.Equal("The data log name must have 1 to 40 characters.", result.Error.ErrorMessage);
            Assert.Equal(string.Empty, result.Error.PropertyName);

            // Once providers are set, the DataLog's own error is used. Storage comes first in the
            // list but does not supply it, and the error gains PropertyName "Name" and the
            // DataLog's SourceId.
            dialog.Committer.ErrorProviders = new IErrorInfoProvider[] { dialog.Storage, dialog.DataLog };
            result = dialog.Commit();
            Assert.False(result.Handled);
            Assert.Equal("Name", result.Error.PropertyName);
            Assert.Equal(dialog.DataLog.InstanceId, result.Error.SourceId);
            Assert.Throws<ArgumentException>(() => dialog.Committer.Commit.Execute(null));
        }
    }

    [Fact]
    public void ErrorInfoTextJoinsMessageAndHelp()
    {
        var error = new ErrorInfo("Name", "Bad", "Fix it", "19579", ErrorLevel.Warning);
        // Message and help are joined by a backquote. A NoError severity gives an empty string,
        // and a null help still leaves the backquote.
        Assert.Equal("Bad`Fix it", error.ToErrorHelpString());
        Assert.False(error.IsClear);
        // The copy has its own Severity, so clearing it leaves the original's text unchanged, as
        // the next asserts check.
        var copy = new ErrorInfo(error) { Severity = ErrorLevel.NoError };
        Assert.Equal(string.Empty, copy.ToErrorHelpString());
        Assert.Equal("Bad`Fix it", error.ToErrorHelpString());
        Assert.Equal("Bad`", ErrorInfo.ToErrorHelpString("Bad", null));
    }

    private sealed class Source : INotifyPropertyChanged
    {
        private int value;

        public event PropertyChangedEventHandler PropertyChanged;

        public int Value
        {
            get { return this.value; }
            // PropertyChanged is raised on every set, even when the value does not change.
            set { this.value = value; this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Value")); }
        }
    }

    [Fact]
    public void StateSelectorPrefersSufficientConditions()
    {
        var source = new Source();
        var selector = new StateSelector<ConfigurationInterfaceState, int>();
        var states = new List<ConfigurationInterfaceState>();
        selector.PropertyChanged += (s, e) => states.Add(selector.State);
        // Every condition reads dependency 1, the current source.Value.
        selector.AddDependency(selector.CreateDependency(1, source, "Value", () => source.Value));
        selector.AddNecessaryCondition(ConfigurationInterfaceState.StartTrigger, selector.CreateCondition(1, v => (int)v > 0));
        selector.AddNecessaryCondition(ConfigurationInterfaceState.StartTrigger, selector.CreateCondition(1, v => (int)v < 10));
        selector.AddSufficientCondition(ConfigurationInterfaceState.SingleShot, selector.CreateCondition(1, v => (int)v == 5));

        // Tracing the sets: 3 meets both necessary conditions, giving StartTrigger. For 5 the
        // sufficient condition wins over the necessary ones, giving SingleShot. 20 fails "< 10"
        // and matches nothing, giving Unknown.
        source.Value = 3;
        source.Value = 5;
        source.Value = 20;
        Assert.Equal(new[] { ConfigurationInterfaceState.StartTrigger, ConfigurationInterfaceState.SingleShot, ConfigurationInterfaceState.Unknown }, states.ToArray());
        // After Dispose, source changes no longer reach the selector, so State stays Unknown.
        selector.Dispose();
        source.Value = 3;
        Assert.Equal(ConfigurationInterfaceState.Unknown, selector.State);
    }

    [Fact]
    public void SynchronizerMirrorsAddsRemovesAndMoves()
    {
        var models = new ObservableCollection<int> { 1, 2 };
        var views = new ObservableCollection<string>();
        var synchronizer = new OneWayCollectionSynchronizer<int, string>(new ReadOnlyObservableCollection<int>(models), views, m => "v" + m);
        // Starting copies the existing items, so the views hold v1 and v2 before any change.
        synchronizer.StartSynchronizing();
        Assert.Equal(new[] { "v1", "v2" }, views.ToArray());
        // Tracing the models: [1,2,3], then [0,1,2,3], moving 0 to the end gives [1,2,3,0],
        // removing index 1 gives [1,3,0], and replacing gives [7,3,0].
        models.Add(3);
        models.Insert(0, 0);
        models.Move(0, 3);
        models.RemoveAt(1);
        models[0] = 7;
        Assert.Equal(new[] { "v7", "v3", "v0" }, views.ToArray());
        // Once stopped, Clear is no longer mirrored and all three views remain.
        synchronizer.StopSynchronizing();
        models.Clear();
        Assert.Equal(3, views.Count);
    }
}
