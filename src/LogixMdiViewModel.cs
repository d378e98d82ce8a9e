/*
 * Exposes a data log's state, online status, enabled flag and storage usage as bindable values,
 * and offers commands to toggle collection and to reset tag values. The constructor checks and
 * stores its collaborators, then registers dependencies with the base class, creates the commands
 * and seeds the error fields. Registered dependencies turn model change notifications into
 * property notifications, error-field refreshes or command requeries. Commands ask the user
 * through the choice presenter and send any ErrorInfo returned by the data log model to the error
 * presenter. Storage and rate usage are shown as percentages of controller limits, with -1 for
 * unusable inputs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Input;
using Logix5000.DataLog.ViewModel.Model;
using Logix5000.DataLog.ViewModel.Properties;
using FenlevioAutomation.RSLogix5000;

namespace Logix5000.DataLog.ViewModel
{
   /// <summary>
   /// This class wraps DataLogModels and supports data transformations among DataLog,
   /// Logix and Controller models and the LogixMdiPageView.
   /// </summary>
   public sealed class LogixMdiViewModel : DataLogViewModel, ILogixMdiViewModel
   {
      /// <summary>
      /// Instantiate a new instance
      /// </summary>
      /// <param name="dataLogModel">model</param>
      /// <param name="projectModel">model</param>  
      /// <param name="storageModel">model</param>
      /// <param name="errorPresenter">for errors</param>
      /// <param name="choicePresenter">for choices</param>
      /// <param name="committer">for committing program changes</param>
      /// <param name="dirtyAggregator">for committing program changes</param>
      public LogixMdiViewModel(
         IDataLogModel dataLogModel,
         IProjectModel projectModel,
         IDataLogStorageModel storageModel,
         IErrorPresenter errorPresenter,
         IChoicePresenter choicePresenter,
         ICommittable committer,
         IDirtyStateAggregator dirtyAggregator)
         : base(committer)
      {
         if (dataLogModel == null)
         {
            throw new ArgumentNullException("dataLogModel");
         }
         if (projectModel == null)
         {
            throw new ArgumentNullException("projectModel");
         }
         if (storageModel == null)
         {
            throw new ArgumentNullException("storageModel");
         }
         if (errorPresenter == null)
         {
            throw new ArgumentNullException("errorPresenter");
         }
         if (choicePresenter == null)
         {
            throw new ArgumentNullException("choicePresenter");
         }
         if (committer == null)
         {
            throw new ArgumentNullException("committer");
         }
         if (dirtyAggregator == null)
         {
            throw new ArgumentNullException("dirtyAggregator");
         }

         _dataLogModel = dataLogModel;
         _projectModel = projectModel;
         _storageModel = storageModel;
         _errorPresenter = errorPresenter;
         _choicePresenter = choicePresenter;
         _committer = committer;
         _dirtyAggregator = dirtyAggregator;

         // Dependencies are registered before InitializeValues, so the error fields seeded there
         // are also kept current by the refresh actions registered in AddDependencies.
         AddDependencies();
         InitializeCommands();
         InitializeValues();
      }

      /// <summary>
      /// Get operational state.
      /// </summary>
      public DataLogState State
      {
         get
         {
            // Read straight through to the model with no cached copy; the dependency on the
            // model's State raises this property's notification so bindings read it again.
            return _dataLogModel.State;
         }
      }

      /// <summary>
      /// Get online state.
      /// </summary>
      public bool IsOnline
      {
         get
         {
            return _projectModel.IsOnline;
         }
      }

      /// <summary>
      /// Get whether the DataLog is enabled.
      /// </summary>
      public bool IsEnabled
      {
         get
         {
            return _dataLogModel.IsEnabled;
         }
      }

      /// <summary>
      /// Get the command that toggles the enabled state of the DataLog.
      /// </summary>
      /// <remarks>
      /// If the DataLog is enabled, it stops data collecton.
      /// Otherwise it starts/resumes data collection if the internal state
      /// allows it.
      /// </remarks>
      public ICommand ToggleEnabled
      {
         get;
         private set;
      }

      /// <summary>
      /// Get the command to clear/reset the datalog's taglist values.
      /// </summary>
      public ICommand Reset
      {
         get;
         private set;
      }

      /// <summary>
      /// Get storage required for Reserved Storage
      /// </summary>
      public double ReservedStorage
      {
         get
         {
            // Zero reserved storage reads as 0 before the capacity is checked, so it shows 0 even
            // when the capacity is unknown.
            if (_storageModel.ReservedStorage == 0)
            {
               return 0;
            }
            // A negative reserved amount or a capacity of zero or less yields -1, which also keeps
            // the division below from dividing by zero.
            if (_storageModel.ReservedStorage < 0 ||
                _storageModel.ControllerStorageCapacity <= 0)
            {
               return -1;
            }

            // Percentage of capacity; for example 25 reserved of 200 capacity gives 100.0 * 25 /
            // 200 = 12.5. The 100.0 makes the arithmetic floating-point.
            return 100.0 * _storageModel.ReservedStorage / _storageModel.ControllerStorageCapacity;
         }
      }

      /// <summary>
      /// Get the reserved storage error level
      /// </summary>
      public ErrorLevel ReservedStorageErrorLevel
      {
         get
         {
            return _reservedStorageErrorLevel;
         }
         private set
         {
            // Unchanged values return early, so no redundant notification is raised.
            if (value == _reservedStorageErrorLevel)
            {
               return;
            }
            _reservedStorageErrorLevel = value;
            OnPropertyChanged(() => ReservedStorageErrorLevel);
         }
      }

      /// <summary>
      /// Get the reserved storage error message
      /// </summary>
      public string ReservedStorageErrorMessage
      {
         get
         {
            return _reservedStorageErrorMessage;
         }
         private set
         {
            if (value == _reservedStorageErrorMessage)
            {
               return;
            }
            _reservedStorageErrorMessage = value;
            OnPropertyChanged(() => ReservedStorageErrorMessage);
         }
      }

      /// <summary>
      /// Get collection rate
      /// </summary>
      public double AllottedCapacity
      {
         get
         {
            // Same scheme as ReservedStorage: zero rate gives 0, a negative rate or a limit of
            // zero or less gives -1, otherwise a percentage, e.g. 50 of a 400 limit gives 12.5.
            if (_storageModel.CollectionRate == 0)
            {
               return 0;
            }
            if (_storageModel.CollectionRate < 0 ||
                _storageModel.ControllerLimitRate <= 0)
            {
               return -1;
            }
            return 100.0 * _storageModel.CollectionRate / _storageModel.ControllerLimitRate;
         }
      }

      /// <summary>
      /// Get the collection rate error level
      /// </summary>
      public ErrorLevel AllottedCapacityErrorLevel
      {
         get
         {
            return _allottedCapacityErrorLevel;
         }
         private set
         {
            if (value == _allottedCapacityErrorLevel)
            {
               return;
            }
            _allottedCapacityErrorLevel = value;
            OnPropertyChanged(() => AllottedCapacityErrorLevel);
         }
      }

      /// <summary>
      /// Get the collection rate error message
      /// </summary>
      public string AllottedCapacityErrorMessage
      {
         get
         {
            return _allottedCapacityErrorMessage;
         }
         private set
         {
            if (value == _allottedCapacityErrorMessage)
            {
               return;
            }
            _allottedCapacityErrorMessage = value;
            OnPropertyChanged(() => AllottedCapacityErrorMessage);
         }
      }

      private bool CanExecuteToggleEnabled(object parameter)
      {
         // Needs the project online and the model allowing the user to enable; both inputs trigger
         // a command requery through the dependencies registered in AddDependencies.
         return _projectModel.IsOnline && _dataLogModel.CanUserEnable;
      }

      private void ExecuteToggleEnabled(object parameter)
      {
         ErrorInfo error = null;

         // The direction is taken from the model's enabled flag at execution time: a disabled log
         // is enabled, an enabled one disabled.
         bool enable = !_dataLogModel.IsEnabled;
         if (enable)
         {
            error = EnableDataLog();
         }
         else
         {
            error = DisableDataLog();
         }

         // A null ErrorInfo means success, or a prompt cancelled or declined, so nothing is
         // reported.
         if (error == null)
         {
            return;
         }
         // The general message picks the enable or disable resource and is formatted with the data
         // log name; PresentError then appends the model's details.
         string generalErrorMessage =
               string.Format(
                  CultureInfo.CurrentCulture,
                  enable
                     ? Resources.Error_CouldNotEnable
                     : Resources.Error_CouldNotDisable,
                  _dataLogModel.Name);
         PresentError(generalErrorMessage, error);
      }

      private ErrorInfo EnableDataLog()
      {
         // With nothing dirty the log is enabled at once, with no prompt.
         if (!_dirtyAggregator.GetIsAnythingDirty())
         {
            return _dataLogModel.Enable();
         }

         // ask the user if the datalog should be committed
         // so the data log model's enable command succeeds...
         string format =
            string.Format(CultureInfo.InvariantCulture, Resources.Prompt_CommitBeforeEnable,
               _dataLogModel.Name);
         // Yes commits and then enables only if the commit was handled; No enables without
         // committing; Cancel or any other result returns null, so ExecuteToggleEnabled reports
         // nothing.
         string selection =
            _choicePresenter.PresentChoice(new Choice
            {
               Message = format,
               HelpTopic = "78830",
               Options = new List<string> { Resources.CommandButton_Yes, Resources.CommandButton_No, Resources.CommandButton_Cancel },
               DefaultOption = Resources.CommandButton_Yes,
               CancelOption = Resources.CommandButton_Cancel,
               IconType = SystemIconType.Warning
            });
         if (selection == Resources.CommandButton_Yes)
         {
            // commit the project and if successful enable the datalog
            if (CommitDataLog())
            {
               return _dataLogModel.Enable();
            }
            // When the commit is not handled the log is not enabled and no error is reported here.
            return null;
         }
         if (selection == Resources.CommandButton_No)
         {
            // enable the datalog without committing the project
            return _dataLogModel.Enable();
         }
         return null;
      }

      private bool CommitDataLog()
      {
         // A new parameter is passed to the committer's Commit command, and success is read from
         // its Handled flag once Execute returns.
         var parameter = new CommitCommandExecuteParameter();
         _committer.Commit.Execute(parameter);
         return parameter.Handled;
      }

      private ErrorInfo DisableDataLog()
      {
         return _dataLogModel.Disable();
      }

      private bool CanExecuteReset(object parameter)
      {
         return _projectModel.IsOnline && _dataLogModel.CanUserReset;
      }

      private void ExecuteReset(object parameter)
      {
         // Default and cancel options are both No, so dismissing the prompt cancels; only an exact
         // Yes goes on to reset.
         string msg = String.Format(CultureInfo.InvariantCulture,
                                    Resources.Prompt_ClearValues,
                                    _dataLogModel.Name);
         string result = _choicePresenter.PresentChoice(new Choice
         {
            Message = msg,
            HelpTopic = "78482",
            Options = new[]
                                                       {
                                                          Resources.CommandButton_Yes,
                                                          Resources.CommandButton_No
                                                       },
            DefaultOption = Resources.CommandButton_No,
            CancelOption = Resources.CommandButton_No,
            IconType = SystemIconType.Warning
         });
         if (result != Resources.CommandButton_Yes)
         {
            // Cancelled...
            return;
         }

         // Do the reset...
         var errorResult = _dataLogModel.Reset();
         // A null result from the model's Reset means success.
         if (errorResult == null)
         {
            return;
         }

         string generalErrorMessage = String.Format(CultureInfo.CurrentCulture,
                                                    Resources.Error_CouldNotReset,
                                                    _dataLogModel.Name);
         PresentError(generalErrorMessage, errorResult);
      }

      private void RefreshReservedStorageErrorLevel()
      {
         // Asks the storage model for the ReservedStorage entry; a null result is treated as
         // NoError.
         var errorInfo = _storageModel.GetErrorInfo(
            ErrorLevel.NoError,
            PropertyHelper.ExpressionToPropertyName(() => _storageModel.ReservedStorage));
         ReservedStorageErrorLevel = errorInfo != null ? errorInfo.Severity : ErrorLevel.NoError;
      }

      private void RefreshReservedStorageErrorMessage()
      {
         var errorInfo = _storageModel.GetErrorInfo(
            ErrorLevel.NoError,
            PropertyHelper.ExpressionToPropertyName(() => _storageModel.ReservedStorage));
         // ToErrorHelpString gives an empty string when the severity is NoError, otherwise the
         // error and help messages joined by the backtick separator.
         ReservedStorageErrorMessage = errorInfo != null ?
            errorInfo.ToErrorHelpString() : String.Empty;
      }

      private void RefreshAllottedCapacityErrorLevel()
      {
         var errorInfo = _storageModel.GetErrorInfo(
            ErrorLevel.NoError,
            PropertyHelper.ExpressionToPropertyName(() => _storageModel.CollectionRate));
         // Same lookup as the reserved storage refreshes, keyed on CollectionRate instead.
         AllottedCapacityErrorLevel = errorInfo != null ? errorInfo.Severity : ErrorLevel.NoError;
      }

      private void RefreshAllottedCapacityErrorMessage()
      {
         var errorInfo = _storageModel.GetErrorInfo(
            ErrorLevel.NoError,
            PropertyHelper.ExpressionToPropertyName(() => _storageModel.CollectionRate));
         AllottedCapacityErrorMessage = errorInfo != null ?
            errorInfo.ToErrorHelpString() : String.Empty;
      }

      private void PresentError(string generalErrorMessage, ErrorInfo error)
      {
         string message;
         // Without help text the result is general and error lines, e.g. "G\nE"; with help "H" a
         // blank line is added, giving "G\nE\n\nH". The help topic is passed through unchanged.
         if (String.IsNullOrEmpty(error.HelpMessage))
         {
            message = string.Format(CultureInfo.CurrentCulture, "{0}\n{1}",
                                    generalErrorMessage, error.ErrorMessage);
         }
         else
         {
            message = string.Format(CultureInfo.CurrentCulture, "{0}\n{1}\n\n{2}",
                                    generalErrorMessage, error.ErrorMessage, error.HelpMessage);
         }
         _errorPresenter.ReportError(message, MessageStyle.Error, error.HelpTopic);
      }

      private void AddDependencies()
      {
         // State, IsOnline and IsEnabled each mirror one model property and are notified when it
         // changes.
         AddPropertyDependency(
            () => State, _dataLogModel,
            () => _dataLogModel.State,
            true, false, false, false);

         AddPropertyDependency(
            () => IsOnline, _projectModel,
            () => _projectModel.IsOnline,
            true, false, false, false);

         AddPropertyDependency(
            () => IsEnabled, _dataLogModel,
            () => _dataLogModel.IsEnabled,
            true, false, false, false);

         AddPropertyDependency(
            () => ReservedStorage, _storageModel,
            () => _storageModel.ReservedStorage,
            true, false, false, false);

         // The percentage depends on both its inputs, so ReservedStorage is tied to the capacity
         // as well as the reserved amount; AllottedCapacity below likewise depends on the rate and
         // the limit.
         AddPropertyDependency(
            () => ReservedStorage, _storageModel,
            () => _storageModel.ControllerStorageCapacity,
            true, false, false, false);

         AddPropertyDependency(
            () => AllottedCapacity, _storageModel,
            () => _storageModel.CollectionRate,
            true, false, false, false);

         AddPropertyDependency(
            () => AllottedCapacity, _storageModel,
            () => _storageModel.ControllerLimitRate,
            true, false, false, false);

         // Error level and message refreshes are tied only to ReservedStorage and CollectionRate,
         // not to the capacity or limit properties.
         AddActionDependency(
            RefreshReservedStorageErrorLevel,
            _storageModel, () => _storageModel.ReservedStorage,
            false, true, false);

         AddActionDependency(
            RefreshReservedStorageErrorMessage,
            _storageModel, () => _storageModel.ReservedStorage,
            false, true, false);

         AddActionDependency(
            RefreshAllottedCapacityErrorLevel,
            _storageModel, () => _storageModel.CollectionRate,
            false, true, false);

         AddActionDependency(
            RefreshAllottedCapacityErrorMessage,
            _storageModel, () => _storageModel.CollectionRate,
            false, true, false);

         // InvalidateRequerySuggested makes WPF re-evaluate command CanExecute; the three
         // properties watched here are the exact inputs of CanExecuteReset and
         // CanExecuteToggleEnabled.
         AddActionDependency(
            CommandManager.InvalidateRequerySuggested,
            _dataLogModel,
            () => _dataLogModel.CanUserReset,
            true, false, false);

         AddActionDependency(
            CommandManager.InvalidateRequerySuggested,
            _dataLogModel,
            () => _dataLogModel.CanUserEnable,
            true, false, false);

         AddActionDependency(CommandManager.InvalidateRequerySuggested,
                             _projectModel,
                             () => _projectModel.IsOnline,
                             true, false, false);
      }

      private void InitializeCommands()
      {
         // Each RelayCommand pairs its execute handler with the can-execute check that gates it.
         ToggleEnabled =
            new RelayCommand(ExecuteToggleEnabled, CanExecuteToggleEnabled);

         Reset = new RelayCommand(ExecuteReset, CanExecuteReset);
      }

      private void InitializeValues()
      {
         // Runs each refresh once, so the error properties match the storage model before any
         // change is notified.
         RefreshReservedStorageErrorLevel();
         RefreshReservedStorageErrorMessage();
         RefreshAllottedCapacityErrorLevel();
         RefreshAllottedCapacityErrorMessage();
      }

      private IDataLogModel _dataLogModel;
      private IProjectModel _projectModel;
      private IDataLogStorageModel _storageModel;
      private IErrorPresenter _errorPresenter;
      private IChoicePresenter _choicePresenter;
      /// <summary>
      /// Used by CommitDataLog when the user agrees to commit before enabling.
      /// </summary>
      private ICommittable _committer;
      /// <summary>
      /// Consulted only before enabling, to decide whether the commit prompt is needed.
      /// </summary>
      private IDirtyStateAggregator _dirtyAggregator;
      /// <summary>
      /// Backing fields for the error properties, written only through their private setters so
      /// that changes raise notifications.
      /// </summary>
      private ErrorLevel _reservedStorageErrorLevel;
      private string _reservedStorageErrorMessage;
      private ErrorLevel _allottedCapacityErrorLevel;
      private string _allottedCapacityErrorMessage;
   }
}
