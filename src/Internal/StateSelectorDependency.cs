using System;
using System.ComponentModel;

namespace Logix5000.DataLog.ViewModel.Internal
{
   /// <summary>
   /// This class represents a data structure used to support state-eraaser dependency
   /// processing.
   /// </summary>
   public class StateSelectorDependency<TId>
   {
      /// <summary>
      /// Instantiate a new instance using the specified parameters
      /// </summary>
      /// <param name="id">Unique dependency id</param>
      /// <param name="notifier">The notifying object that the era depends on</param>
      /// <param name="propertyName">The property name</param>
      /// <param name="getter">The function used to retrieve the current property value</param>
      /// <exception cref="System.ArgumentNullException">
      /// This exception is thrown if the specified dependency id is null, the notifier is
      /// null, the property name is null or the specified getter function is null.
      /// </exception>
      public StateSelectorDependency(
         TId id,
         INotifyPropertyChanged notifier,
         string propertyName,
         Func<object> getter)
      {
         // For a value-type TId this check is always false, so only reference-type ids can be
         // rejected.
         if (id == null)
         {
            throw new ArgumentNullException("id");
         }
         if (notifier == null)
         {
            throw new ArgumentNullException("notifier");
         }
         // An empty property name is accepted. Only null is rejected.
         if (propertyName == null)
         {
            throw new ArgumentNullException("propertyName");
         }
         if (getter == null)
         {
            throw new ArgumentNullException("getter");
         }
         // All four values are set once here and never change afterwards, because every setter is
         // private.
         Id = id;
         SourceObject = notifier;
         PropertyName = propertyName;
         PropertyGetter = getter;
      }

      /// <summary>
      /// Identifies the dependency. Any type may be used, but it must not be null.
      /// </summary>
      public TId Id
      {
         get;
         private set;
      }

      /// <summary>
      /// The object being traced.
      /// </summary>
      public INotifyPropertyChanged SourceObject
      {
         get;
         private set;
      }

      /// <summary>
      /// The name of the traced source object's property.
      /// </summary>
      public string PropertyName
      {
         get;
         private set;
      }

      /// <summary>
      /// This function is used to retrieve the era term for the property.
      /// </summary>
      public Func<object> PropertyGetter
      {
         get;
         private set;
      }
   }
}
