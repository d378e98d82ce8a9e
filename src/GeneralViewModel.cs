using System;
using System.Collections.ObjectModel;
using System.Linq;
using FenlevioAutomation.RSLogix5000;
using Logix5000.DataLog.ViewModel.Model;
using Logix5000.DataLog.ViewModel.Properties;

namespace Logix5000.DataLog.ViewModel
{
    /// <summary>
    /// A view model that represents the General configuration page.
    /// </summary>
    public sealed class GeneralViewModel : ConfigPageViewModel, IGeneralViewModel
    {
        /// <summary>
        /// One shared empty collection, returned by Languages whenever language switching is off.
        /// It is static, so every page instance binds to the same object, and nothing in this class
        /// ever adds to it.
        /// </summary>
        private static readonly ObservableCollection<LanguageVM> SwitchingDisabledCollection = new ObservableCollection<LanguageVM>();

        /// <summary>
        /// Filled and emptied only by languageSynchronizer from the model's description locales.
        /// This class never edits it directly, except to dispose its items.
        /// </summary>
        private readonly ObservableCollection<LanguageVM> descriptionLanguages = new ObservableCollection<LanguageVM>();
        private DataLogRegistry registryAccessor = new DataLogRegistry();

        private IDataLogModel dataLogModel;
        private IProjectModel projectModel;

        private OneWayCollectionSynchronizer<IDescriptionLocaleModel, LanguageVM> languageSynchronizer;

        /// <summary>
        /// Creates a new instance of the <c>GeneralViewModel</c> class.
        /// </summary>
        /// <param name="dataLogModel">The model that this view model represents.</param>
        /// <param name="projectModel">The Project that the model is under.</param>
        /// <param name="committer">The method to call to commit any change to the
        /// model to the controller.</param>
        /// <param name="dirtyAggregator">The aggregator object that determines if
        /// any of the child view models in this view model heirarchy are dirty.</param>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="dataLogModel"/> is <c>null</c>.</exception>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="projectModel"/> is <c>null</c>.</exception>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="committer"/> is <c>null</c>.</exception>
        public GeneralViewModel(IDataLogModel dataLogModel, IProjectModel projectModel, ICommittable committer, IDirtyStateAggregator dirtyAggregator)
            : base(dataLogModel, projectModel, committer, dirtyAggregator)
        {
            // The base constructor has already received these arguments before these checks run,
            // so a null argument may fail inside the base constructor first.
            if (dataLogModel == null)
            {
                throw new ArgumentNullException("dataLogModel");
            }

            if (projectModel == null)
            {
                throw new ArgumentNullException("projectModel");
            }
            if (committer == null)
            {
                throw new ArgumentNullException("committer");
            }

            this.dataLogModel = dataLogModel;
            this.projectModel = projectModel;

            // Both calls read dataLogModel and projectModel, so the fields must be assigned before
            // this point.
            AddDependencies();
            StartCollectionSynchronizers();
        }

        /// <summary>
        /// Gets or sets the user specified name of the Data Log.
        /// </summary>
        public string Name
        {
            get { return this.dataLogModel.Name; }
            set { this.dataLogModel.Name = value; }
        }

        /// <summary>
        /// Gets or sets the user specified description for the Data Log.
        /// </summary>
        public string Description
        {
            get { return this.dataLogModel.Description; }
            set { this.dataLogModel.Description = value; }
        }

        /// <summary>
        /// Gets the current programming language that is awaiting a commit.
        /// </summary>
        public string CurrentLanguage
        {
            get { return this.projectModel.CurrentLanguage; }
        }

        /// <summary>
        /// Gets or sets the type of data collection that the Data Log should use:
        /// Periodic or just Programmatic.
        /// </summary>
        public DataCollectionType CollectionType
        {
            get { return this.dataLogModel.DataCollectionType; }
            set { this.dataLogModel.DataCollectionType = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to enable this data log on every
        /// download.
        /// </summary>
        public bool EnableOnDownload
        {
            get { return this.dataLogModel.EnableOnDownload; }
            set { this.dataLogModel.EnableOnDownload = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this data log should collect
        /// data only if the controller is in Run mode.
        /// </summary>
        public bool CollectDataOnlyInRunMode
        {
            get { return this.dataLogModel.CollectDataOnlyInRunMode; }
            set { this.dataLogModel.CollectDataOnlyInRunMode = value; }
        }

        /// <summary>
        /// Gets the maximum length of a data log name.
        /// </summary>
        public int MaxNameLength
        {
            // This is a fixed limit exposed for the view to bind to. The Name setter passes any
            // value straight to the model and does not check its length.
            get { return DataLogServices.MaxNameLength; }
        }

        /// <summary>
        /// Gets the maximum length of a data log description.
        /// </summary>
        public int MaxDescriptionLength
        {
            // This is a fixed limit for the view. The Description setter does not check the
            // length.
            get { return DataLogServices.MaxDescriptionLength; }
        }

        /// <summary>
        /// Gets a value indicating whether the translation viewer option is enable or not
        /// from the registry.
        /// </summary>
        public bool TranslationViewerEnabled
        {
            // This reads the registry on every get and does not cache the value. No change
            // notification is registered for it, so a bound view keeps whatever value it first
            // read.
            get { return this.registryAccessor.ReadEnableTranslationViewer(); }
        }

        /// <summary>
        /// Gets a value specifying the topic to display in help.
        /// </summary>
        public override string HelpTopic
        {
            get { return "19532"; }
        }

        /// <summary>
        /// Gets a collection of languages that can be selected from to move descriptions around.
        /// </summary>
        public ObservableCollection<LanguageVM> Languages
        {
            // The getter swaps whole collections instead of clearing items. A bound view sees the
            // switch only through the property change raised by the IsLanguageSwitchingEnabled
            // dependency registered in AddDependencies.
            get { return this.projectModel.IsLanguageSwitchingEnabled ? this.descriptionLanguages : GeneralViewModel.SwitchingDisabledCollection; }
        }

        /// <summary>
        /// Gets the Display name for this control or screen without the
        /// IsDirty indicator.
        /// </summary>
        protected override string NakedDisplayName
        {
            get { return Resources.General_Title; }
        }

        /// <summary>
        /// Performs object-defined tasks associated with freeing, releasing, 
        /// or resetting unmanaged resources.
        /// </summary>
        protected override void OnDispose()
        {
            try
            {
                // Stop synchronizing before disposing the items, so no LanguageVM is added or
                // removed while the loop walks descriptionLanguages.
                this.languageSynchronizer.StopSynchronizing();
                foreach (LanguageVM language in this.descriptionLanguages)
                {
                    // Only items that implement IDisposable are disposed; the others are left as
                    // they are.
                    if (language is IDisposable)
                    {
                        ((IDisposable)language).Dispose();
                    }
                }
            }
            finally
            {
                // Runs even if stopping the synchronizer or disposing an item throws, so the base
                // cleanup is never skipped.
                base.OnDispose();
            }
        }

        /// <summary>
        /// Adds in the dependencies between properties on this object and other
        /// properties on other objects. Ensures that when one property changes
        /// the other properties are informed so they can also clear their caches
        /// and notify other listeners.
        /// </summary>
        private void AddDependencies()
        {
            // Each editable property is bound to its model property, so a change in the model
            // re-raises the view model property. All five editable properties pass the same four
            // flags.
            this.AddPropertyDependency(
                ()=>this.Name,
                this.dataLogModel,
                ()=>this.dataLogModel.Name,
                true,
                true,
                true,
                true);
            this.AddPropertyDependency(
                () => this.Description,
                this.dataLogModel,
                () => this.dataLogModel.Description,
                true,
                true,
                true,
                true);
            this.AddPropertyDependency(
                () => this.CollectionType,
                this.dataLogModel,
                () => this.dataLogModel.DataCollectionType,
                true,
                true,
                true,
                true);
            this.AddPropertyDependency(
                () => this.EnableOnDownload,
                this.dataLogModel,
                () => this.dataLogModel.EnableOnDownload,
                true,
                true,
                true,
                true);
            this.AddPropertyDependency(
                () => this.CollectDataOnlyInRunMode,
                this.dataLogModel,
                ()=>this.dataLogModel.CollectDataOnlyInRunMode,
                true,
                true,
                true,
                true);
            // CurrentLanguage has no setter and passes a different flag set from the editable
            // properties above.
            this.AddPropertyDependency(
                () => this.CurrentLanguage,
                this.projectModel,
                () => this.projectModel.CurrentLanguage,
                true,
                false,
                false,
                false);
            // Re-raises Languages when IsLanguageSwitchingEnabled changes, because the getter then
            // returns a different collection instance.
            this.AddPropertyDependency(
                () => this.Languages,
                this.projectModel,
                () => this.projectModel.IsLanguageSwitchingEnabled,
                true,
                false,
                false,
                false);
        }

        /// <summary>
        /// Starts collection synchronization for any of the collections in this view model.
        /// </summary>
        private void StartCollectionSynchronizers()
        {
            // Synchronization runs one way only: the model's DescriptionLocales drive
            // descriptionLanguages, and edits to descriptionLanguages are not pushed back to the
            // model.
            this.languageSynchronizer =
                new OneWayCollectionSynchronizer<IDescriptionLocaleModel, LanguageVM>(
                    this.dataLogModel.DescriptionLocales,
                    this.descriptionLanguages,
                    model =>
                        {
                            LanguageVM viewModel = new LanguageVM();
                            // The adaptor is not stored anywhere. Only the effect of constructing
                            // it on model and viewModel is relied on.
                            new LanguageVMAdaptor(model, viewModel);
                            return viewModel;
                        });
            this.languageSynchronizer.StartSynchronizing();
        }
    }
}
