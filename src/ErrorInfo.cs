using System;
using System.Globalization;

namespace Logix5000.DataLog.ViewModel
{
   /// <summary>
   /// Container for error data that can be passed between view models and models
   /// </summary>
   public class ErrorInfo
   {
      /// <summary>
      /// Character used as the separator between ErrorMessage and HelpMessage in
      /// outputs of ToErrorHelpString()
      /// </summary>
      public static readonly char ErrorHelpStringSeparator = '`';

      /// <summary>
      /// Instantiate an instance with no error
      /// </summary>
      public ErrorInfo(string propertyName)
         : this(propertyName, String.Empty, String.Empty, String.Empty, ErrorLevel.NoError)
      {
      }

      /// <summary>
      /// Instantiate an instance with no error
      /// </summary>
      public ErrorInfo(string propertyName, Guid sourceId)
         : this(propertyName, String.Empty, String.Empty, String.Empty, ErrorLevel.NoError, sourceId)
      {
      }

      /// <summary>
      /// Instantiate an instance with the specified content
      /// </summary>
      public ErrorInfo(string propertyName, string errorMessage, string helpMessage, string helpTopic, ErrorLevel severity)
      {
         // This overload always leaves SourceId as Guid.Empty.
         PropertyName = propertyName;
         ErrorMessage = errorMessage;
         HelpMessage = helpMessage;
         HelpTopic = helpTopic;
         Severity = severity;
         SourceId = Guid.Empty;
      }

      /// <summary>
      /// Instantiate an instance with the specified content
      /// </summary>
      public ErrorInfo(string propertyName, string errorMessage, string helpMessage, string helpTopic, ErrorLevel severity, Guid sourceId)
      {
         PropertyName = propertyName;
         ErrorMessage = errorMessage;
         HelpMessage = helpMessage;
         HelpTopic = helpTopic;
         Severity = severity;
         SourceId = sourceId;
      }

      /// <summary>
      /// Instantiate an instance using the content in the specified source
      /// </summary>
      public ErrorInfo(ErrorInfo error)
      {
         // Copy constructor. It copies every field, including the PropertyName and SourceId that
         // are otherwise set only at construction.
         if (error == null)
         {
            throw new ArgumentNullException("error");
         }
         PropertyName = error.PropertyName;
         ErrorMessage = error.ErrorMessage;
         HelpMessage = error.HelpMessage;
         HelpTopic = error.HelpTopic;
         Severity = error.Severity;
         SourceId = error.SourceId;
      }

      /// <summary>
      /// Get the property name scoped by these errors.
      /// </summary>
      public string PropertyName
      {
         get;
         private set;
      }

      /// <summary>
      /// Get the error message.
      /// </summary>
      public string ErrorMessage
      {
         get;
         set;
      }

      /// <summary>
      /// Get the help message portion of the error.
      /// </summary>
      public string HelpMessage
      {
         get;
         set;
      }

      /// <summary>
      /// Get the help topic portion of the error.
      /// </summary>
      public string HelpTopic
      {
         get;
         set;
      }

      /// <summary>
      /// Get the source id associated with the error
      /// </summary>
      public Guid SourceId
      {
         get;
         private set;
      }

      /// <summary>
      /// Get the error severity level.
      /// </summary>
      public ErrorLevel Severity
      {
         get;
         set;
      }

      /// <summary>
      /// Get whether this is a clear error.
      /// </summary>
      public bool IsClear
      {
         // Only Severity decides whether the error is clear. A NoError instance can still hold
         // message text.
         get { return Severity == ErrorLevel.NoError; }
      }

      /// <summary>
      /// Returns a string combining the specified error message and help message
      /// </summary>
      /// <remarks>Helper for legacy error info clients</remarks>
      public static string ToErrorHelpString(string errorMsg, string helpMsg)
      {
         // The backtick joins the two parts, so legacy clients can split on
         // ErrorHelpStringSeparator. A null part becomes empty; for example, ("Bad", null) gives
         // "Bad`".
         return String.Format(CultureInfo.InvariantCulture, "{0}" + ErrorHelpStringSeparator + "{1}",
                              errorMsg ?? String.Empty,
                              helpMsg ?? String.Empty);
      }

      /// <summary>
      /// Returns a string combining the error message and help message
      /// </summary>
      /// <remarks>Helper for legacy error info clients</remarks>
      public string ToErrorHelpString()
      {
         // A clear error yields an empty string instead of a lone separator. Any messages it holds
         // are dropped.
         if (Severity == ErrorLevel.NoError)
         {
            return String.Empty;
         }

         return ToErrorHelpString(ErrorMessage, HelpMessage);
      }
   }
}
