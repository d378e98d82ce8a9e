using System.Windows.Input;

namespace Logix5000.DataLog.ViewModel.Model
{
   /// <summary>
   /// Instances of this class provide a simple container for parameters used
   /// to retry EROA operations
   /// </summary>
   public sealed class RetryParameters
   {
      /// <summary>
      /// Instantiate a new instance
      /// </summary>
      public RetryParameters(ICommand syncEroaCommand, ISyncEroaCommandParams syncEroaCommandParams)
      {
         // Both values are required. A retry always has a command to execute and a parameter to
         // pass to it.
         if (syncEroaCommand == null)
         {
            throw new System.ArgumentNullException("syncEroaCommand");
         }

         if (syncEroaCommandParams == null)
         {
            throw new System.ArgumentNullException("syncEroaCommandParams");
         }

         // Both are set only here, so the pair stays fixed for the lifetime of the instance.
         SynchronizeEroaCommand = syncEroaCommand;
         SynchronizeEroaCommandParameter = syncEroaCommandParams;
      }

      /// <summary>
      /// Get the sync eroa command to be executed to retry eroa operations
      /// </summary>
      public ICommand SynchronizeEroaCommand { get; private set; }

      /// <summary>
      /// Get the sync eroa command parameter to be executed to retry eroa operations
      /// </summary>
      public ISyncEroaCommandParams SynchronizeEroaCommandParameter { get; private set; }
   }
}
