using System;
using System.Collections.Generic;
using System.Linq;
using Logix5000.DataLog;
using System.Windows.Input;
using FenlevioAutomation.RSLogix5000;

namespace Logix5000.DataLog.ViewModel
{
    public class CommitCommandExecuteParameter
    {
        public CommitCommandExecuteParameter()
            : this(null)
        {
        }

        /// <summary>
        /// Handled starts false and only the commit handler sets it.
        /// </summary>
        public CommitCommandExecuteParameter(object clientData)
        {
            Data = clientData;
            Handled = false;
        }

        public object Data { get; private set; }

        public ErrorInfo Error { get; set; }

        /// <summary>
        /// A value indicating whether the command handler wrote the data to the database.
        /// </summary>
        public bool Handled { get; set; }
    }

    public class Committer : ICommittable
    {
        private IEditSession session;

        /// <summary>
        /// Event raised just before a transaction is committed.
        /// </summary>
        public event EventHandler<EventArgs> PreviewCommitted;

        public Committer(IEditSession session)
        {
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }
            this.session = session;
            // The command always can execute; the parameter type is checked only when it runs.
            Commit = new RelayCommand(ExecuteCommit);
        }

        #region ICommittable Implementation

        #region Imperative

        public ICommand Commit { get; private set; }

        public IEnumerable<IErrorInfoProvider> ErrorProviders { get; set; }

        #endregion

        #endregion

        #region Command Handlers

        /// <summary>
        /// Handles the execution of commit property command.
        /// </summary>
        /// <param name="parameter">
        /// A CommitCommandExecuteParameter instance that passes information to the caller.
        /// </param>
        private void ExecuteCommit(object parameter)
        {
            CommitCommandExecuteParameter commitParameter = parameter as CommitCommandExecuteParameter;
 
            if (commitParameter == null)
            {
                throw new ArgumentException("object parameter must be of type CommitCommandExecuteParameter.");
            }

            // Listeners get the chance to push pending edits before Save reads the session.
            this.OnPreviewCommitted(EventArgs.Empty);
            string saveStatus;
            int result = session.Save(out saveStatus);

            ErrorInfo error = null;
            // A negative Save result is a failure HRESULT; zero and positive values count as
            // success and leave Error null.
            bool handled = result >= 0;
            if (false == handled)
            {
                error = FindError(result, saveStatus);
            }

            // Both fields are always written, so a reused parameter loses any earlier error.
            commitParameter.Handled = handled;
            commitParameter.Error = error;
        }

        #endregion

        #region Utility Methods

        /// <summary>
        /// Searches client for an error that can explain a failed result gleaned
        /// from the underlying database. If no client message can be found,
        /// the failed result is used to look up a pre-defined message. If no corresponding
        /// fail result can be found, an 'unknown error' message is returned to the client.
        /// </summary>
        /// <param name="result">
        /// The result value returned when saving database changes.
        /// </param>
        /// <param name="errorText">
        /// Any error text reported by the command. (SAVE_STATUS Param)
        /// </param>
        /// <returns>
        /// An error message.
        /// </returns>
        private ErrorInfo FindError(int result, string errorText)
        {
            ErrorInfo error = null;

            // Find the first ErrorInfo object reported by the client 
            // and stop. The client controls the order reported, which means that
            // the first error may not be the most important one. 
            IErrorInfoProvider errorProvider = null;
            // With no providers, the error is built from the save status text and the result code.
            if (ErrorProviders != null)
            {
                // Each provider is queried twice, once here and once below, so GetErrorInfo should
                // return the same answer both times.
                errorProvider = ErrorProviders
                    .FirstOrDefault(e => e.GetErrorInfo(ErrorLevel.Error) != null);
            }
            if (errorProvider != null)
            {
                error = errorProvider.GetErrorInfo(ErrorLevel.Error);
            }
            else
            {
                // If the client did not report an
                // appropriate error message, try to
                // find a generic message.
                var splitMessage = DataLogServices.SplitValidationMessage(errorText);
                // A blank description falls back to the unknown-error text, but the suggestion is
                // still taken from the split message.
                string description = string.IsNullOrWhiteSpace(splitMessage.Item1) ? Properties.Resources.Error_Unknown : splitMessage.Item1;
                string suggestion = splitMessage.Item2;

                error = new ErrorInfo(
                    string.Empty,
                    description,
                    suggestion,
                    DataLogServices.GetHelpTopicIdFromHresult(result),
                    ErrorLevel.Error);
            }
            
            return error;
        }

        #endregion

        private void OnPreviewCommitted(EventArgs e)
        {
            var handler = this.PreviewCommitted;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
