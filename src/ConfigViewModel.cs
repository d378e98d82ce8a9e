/*
 * Holds the ordered pages of one data log's configuration and the page currently shown, and
 * combines their dirty state, errors and help topic. Pages arrive through AddPage, the first one
 * becoming the selection, and are disposed with this object. Commit raises PreviewCommitted and
 * hands a parameter object to the committer's command. If that parameter comes back not handled,
 * it selects the page that claims the error and reports a composed message through the error
 * presenter. NavigateToSummary only raises a navigation request for listeners to act on.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using Logix5000.DataLog.ViewModel.Model;
using FenlevioAutomation.RSLogix5000;
using Logix5000.DataLog.ViewModel.Properties;

namespace Logix5000.DataLog.ViewModel
{
    public sealed class ConfigViewModel : ViewModelBase, IConfigViewModel
    {
        /// <summary>
        /// Pages stay in the order they were added, and error lookup and context search walk them
        /// in that order, so earlier pages win.
        /// </summary>
        private ObservableCollection<IConfigPage> pages = new ObservableCollection<IConfigPage>();
        private ReadOnlyObservableCollection<IConfigPage> pagesReadOnly;
        private IConfigPage selectedPage;
        private ICommittable committer;
        private IErrorPresenter errorPresenter;
        private IDataLogModel dataLogModel;
        private IDirtyStateAggregator dirtyAggregator;

        public ConfigViewModel(IDataLogModel dataLogModel,
                               IErrorPresenter errorPresenter,
                               ICommittable committer,
                               IDirtyStateAggregator dirtyAggregator)
        {
            if (dataLogModel == null)
            {
                throw new ArgumentNullException("dataLogModel");
            }
            if (errorPresenter == null)
            {
                throw new ArgumentNullException("errorPresenter");
            }
            if (committer == null)
            {
                throw new ArgumentNullException("committer");
            }
            if (dirtyAggregator == null)
            {
                throw new ArgumentNullException("dirtyAggregator");
            }

            this.dataLogModel = dataLogModel;
            this.committer = committer;
            this.errorPresenter = errorPresenter;
            this.dirtyAggregator = dirtyAggregator;

            InitializeCommands();
        }

        public event EventHandler<EventArgs> PreviewCommitted;

        public event EventHandler<DataLogNavigationRequestEventArgs> DataLogNavigationRequest;

        public ICommand Commit { get; private set; }

        public ICommand NavigateToSummary { get; private set; }

        public ReadOnlyObservableCollection<IConfigPage> Pages
        {
            // The first read creates the read-only wrapper over the live collection; later reads
            // reuse it.
            get { return this.pagesReadOnly ?? (this.pagesReadOnly = new ReadOnlyObservableCollection<IConfigPage>(this.pages)); }
        }

        public IConfigPage SelectedPage
        {
            get { return this.selectedPage; }
            set
            {
                // This is a reference comparison on the interface, so assigning the same page
                // again raises no change notification.
                if (this.selectedPage != value)
                {
                    this.selectedPage = value;
                    this.OnPropertyChanged(() => SelectedPage);
                }
            }
        }

        public string HelpTopic
        {
            get
            {
                // With no selection, or when the page has no topic, the empty string is returned,
                // so callers never get null.
                if (SelectedPage == null || SelectedPage.HelpTopic == null)
                {
                    return String.Empty;
                }
                return SelectedPage.HelpTopic;
            }
        }

        public bool IsDirty
        {
            // True as soon as one page reports dirty, and an empty page list is not dirty.
            // Commit's availability comes from the dirty aggregator instead of this property.
            get { return this.pages.Any(o => o.IsDirty); }
        }

        public void AddPage(IConfigPage page)
        {
            if (page == null)
            {
                throw new ArgumentNullException("page");
            }

            // The first page added becomes the selection. The selection is set before the page
            // joins the collection, so a SelectedPage listener runs while Pages does not yet hold
            // that page.
            if (SelectedPage == null)
            {
                SelectedPage = page;
            }

            this.pages.Add(page);
        }

        public ErrorInfo GetErrorInfo(ErrorLevel minSeverity)
        {
            // Returns the first page's error for the given minimum severity, so one error is
            // reported even when several pages have one. Null means no page returned one.
            foreach (var page in this.pages)
            {
                var err = page.GetErrorInfo(minSeverity);
                if (err != null)
                {
                    return err;
                }
            }

            return null;
        }

        public bool SetContext(ErrorInfo err)
        {
            foreach (var page in this.pages)
            {
                // Stops at the first page that accepts the error context and selects it. If no
                // page accepts, it returns false and leaves the selection unchanged.
                if (page.SetContext(err))
                {
                    SelectedPage = page;
                    return true;
                }
            }
            return false;
        }

        protected override void OnDispose()
        {
            // Pages added here are owned by this object and disposed in list order.
            foreach (var page in this.pages)
            {
                page.Dispose();
            }

            base.OnDispose();
        }

        private void PresentError(string generalErrorMessage, ErrorInfo error)
        {
            string message;
            // With general text G, error E and help H, the message is G, a newline, E, a blank
            // line and H. Without help text it is just G, a newline and E.
            if (String.IsNullOrEmpty(error.HelpMessage))
            {
                message = String.Format(CultureInfo.CurrentCulture, "{0}\n{1}", generalErrorMessage, error.ErrorMessage);
            }
            else
            {
                message = String.Format(CultureInfo.CurrentCulture, "{0}\n{1}\n\n{2}", generalErrorMessage, error.ErrorMessage, error.HelpMessage);
            }
            this.errorPresenter.ReportError(message, MessageStyle.Ok, error.HelpTopic);
        }

        private void ExecuteNavigateToSummary(object parameter)
        {
            this.OnDataLogNavigationRequested(new DataLogNavigationRequestEventArgs(String.Empty, DataLogNavigationRequestType.Summary));
        }
        
        private void ExecuteCommit(object parameter)
        {
            // A caller may pass its own parameter object to read the outcome afterwards, and
            // otherwise a fresh one is used. The committer's command reports back through this
            // same instance by setting Handled and Error.
            var commitCommandParameter = parameter as CommitCommandExecuteParameter ?? new CommitCommandExecuteParameter();
            // Raised before the committer runs, so anything the handlers do takes effect ahead of
            // the commit.
            this.OnPreviewCommitted(EventArgs.Empty);

            this.committer.Commit.Execute(commitCommandParameter);
            if (!commitCommandParameter.Handled)
            {
                // When the committer supplied no error, a generic unknown-error entry at Error
                // level is built, so selecting a page and reporting the error below always have
                // one to use.
                var err = commitCommandParameter.Error ??
                          new ErrorInfo(String.Empty, Resources.Error_Unknown, String.Empty, String.Empty,
                                        ErrorLevel.Error);
                // The page that claims the error is selected before the error is reported.
                this.SetContext(err);

                var generalErrorMessage = String.Format(CultureInfo.CurrentCulture, Resources.Error_CouldNotModify,
                                                        dataLogModel.Name);
                this.PresentError(generalErrorMessage, err);
            }
        }

        private bool CanCommit(object parameter)
        {
            // Commit can execute only when the aggregator reports something dirty, which may cover
            // more than this object's pages.
            return this.dirtyAggregator.GetIsAnythingDirty();
        }

        private void OnDataLogNavigationRequested(DataLogNavigationRequestEventArgs args)
        {
            // Copying the delegate to a local means a subscriber removed between the null check
            // and the call cannot cause a null reference.
            var handler = this.DataLogNavigationRequest;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        private void OnPreviewCommitted(EventArgs e)
        {
            var handler = this.PreviewCommitted;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void InitializeCommands()
        {
            this.NavigateToSummary = new RelayCommand(ExecuteNavigateToSummary);
            // Only Commit gets a can-execute check.
            this.Commit = new RelayCommand(ExecuteCommit, CanCommit);
        }
    }
}
