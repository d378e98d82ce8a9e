using System;
using System.Globalization;
using Logix5000.DataLog.ViewModel.Model;

namespace Logix5000.DataLog.ViewModel
{
   /// <summary>
   /// This class is used to provie a property context for property paths created for
   /// DataItems. It removes the ROOT and TAG keywords and replaces them with path-specific
   /// information needed to locate the data item's information.
   /// </summary>
   public class DataItemContext : IDataItemContext
   {
      /// <summary>
      /// Guid.Empty in "D" format with the hyphens removed, so it can be compared against any UUID
      /// string that has been stripped of hyphens the same way, whatever hyphen layout it had.
      /// </summary>
      protected static readonly string InvalidUuid =
         Guid.Empty.ToString("D", CultureInfo.InvariantCulture).Replace("-", String.Empty);

      /// <summary>
      /// Instantiate a new instance using the specified project proxy.
      /// </summary>
      public DataItemContext(IProjectModel projectProxy)
         : this(projectProxy, String.Empty)
      {
      }

      /// <summary>
      /// Instantiate a new instance using the specified project proxy and root property.
      /// </summary>
      public DataItemContext(IProjectModel projectProxy, string rootContext)
      {
         // Root must never start out null; the single-argument constructor passes an empty string
         // instead.
         if (rootContext == null)
         {
            throw new ArgumentNullException("rootContext");
         }
         if (projectProxy == null)
         {
            throw new ArgumentNullException("projectProxy");
         }
         _root = rootContext;
         // Only a weak reference to the project is held, so this context does not keep the project
         // alive. Every read through ProjectProxy can therefore return null once the project has
         // been collected.
         _weakProjectProxy = new WeakReference(projectProxy);
         // The project holds only a forwarder that reaches this context through a weak reference,
         // so a context that is no longer used can be collected while the project lives. The
         // forwarder removes itself at the first project change after that.
         var weakContext = new WeakReference(this);
         System.ComponentModel.PropertyChangedEventHandler forwarder = null;
         forwarder = (sender, e) =>
         {
            var context = weakContext.Target as DataItemContext;
            if (context == null)
            {
               projectProxy.PropertyChanged -= forwarder;
               return;
            }
            context.HandleProjectPropertyChanged(sender, e);
         };
         projectProxy.PropertyChanged += forwarder;
      }

      public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

      /// <summary>
      /// Get or set the scope for the data item
      /// </summary>
      public string Scope
      {
         get
         {
            return _scope;
         }
         set
         {
            // Assigning an unchanged value raises no notification.
            if (value == _scope)
            {
               return;
            }
            _scope = value;
            OnPropertyChanged(() => Scope);
         }
      }

      /// <summary>
      /// Get or set the root of the property
      /// eg, Root = .Axis_01 yields a Path of Axis_01.Position
      /// eg, Root = .Axis_01.TorqueCurveLimits yields a Path of Axis_01.TorqueCurveLimits.Position
      /// 
      /// Binding Path= , Scope=, Root=
      /// Path= is relative portion of the variable name
      /// Scope is the Equipment Phase (when configurated for REM)
      /// Root is the location of the data relative to the project
      /// </summary>
      public string Root
      {
         get
         {
            return _root;
         }
         set
         {
            if (value == _root)
            {
               return;
            }
            _root = value;
            OnPropertyChanged(() => Root);
         }
      }

      /// <summary>
      /// Get the controller package's UUID
      /// </summary>
      public string PackageUuid
      {
         get
         {
            // Copy the weak target to a local once, so the null check and the later reads use the
            // same object even if a collection runs in between.
            IProjectModel proxy = ProjectProxy;
            if (proxy == null)
            {
               return null;
            }

            // Returns null for an all-zero UUID, with or without hyphens. Any other value is
            // returned in its original form, hyphens included.
            string controllerPackageUuid = proxy.PackageUuid.Replace("-", String.Empty);
            if (controllerPackageUuid == InvalidUuid)
            {
               return null;
            }
            return proxy.PackageUuid;
         }
      }

      /// <summary>
      /// Get the controller database UUID
      /// </summary>
      public string DatabaseUuid
      {
         get
         {
            IProjectModel proxy = ProjectProxy;
            if (proxy == null)
            {
               return null;
            }

            // Same rule as PackageUuid: an all-zero database UUID is reported as null, and
            // anything else is returned unchanged.
            string controllerDatabaseUuid = proxy.DatabaseUuid.Replace("-", String.Empty);
            if (controllerDatabaseUuid == InvalidUuid)
            {
               return null;
            }
            return proxy.DatabaseUuid;
         }
      }

      protected IProjectModel ProjectProxy
      {
         get
         {
            return _weakProjectProxy.Target as IProjectModel;
         }
      }

      protected virtual void OnProjectControllerNameChanged(IProjectModel proxy)
      {
         if (proxy == null)
         {
            throw new ArgumentNullException("proxy");
         }
         // A controller rename rebuilds Root from Tag.Prefix plus the new name. This overwrites
         // any Root that was set by hand earlier.
         Root = Tag.Prefix + proxy.ControllerName;
      }

      protected virtual void OnProjectDatabaseUuidChanged(IProjectModel proxy)
      {
         OnPropertyChanged(() => DatabaseUuid);
      }

      protected virtual void OnProjectPackageUuidChanged(IProjectModel proxy)
      {
         OnPropertyChanged(() => PackageUuid);
      }

      protected void OnPropertyChanged(System.Linq.Expressions.Expression<System.Func<object>> propertyExpression)
      {
         var propertyName = PropertyHelper.ExpressionToPropertyName(propertyExpression);
         OnPropertyChanged(propertyName);
      }

      protected virtual void OnPropertyChanged(string propertyName)
      {
         var handler = PropertyChanged;
         if (handler != null)
         {
            handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
         }
      }

      /// <summary>
      /// Dispatches on the changed property's name. The names are taken from lambda expressions
      /// rather than literals, so a rename of the interface members keeps the comparisons correct.
      /// </summary>
      private void HandleProjectPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
      {
         // Events whose sender is not a project model are ignored.
         var proxy = sender as IProjectModel;
         if (proxy == null)
         {
            return;
         }

         var val = PropertyHelper.ExpressionToPropertyName(() => proxy.ControllerName);
         if (val == e.PropertyName)
         {
            OnProjectControllerNameChanged(proxy);
            return;
         }

         val = PropertyHelper.ExpressionToPropertyName(() => proxy.DatabaseUuid);
         if (val == e.PropertyName)
         {
            OnProjectDatabaseUuidChanged(proxy);
            return;
         }

         val = PropertyHelper.ExpressionToPropertyName(() => proxy.PackageUuid);
         if (val == e.PropertyName)
         {
            OnProjectPackageUuidChanged(proxy);
            return;
         }
      }

      private string _scope;
      private string _root;
      private WeakReference _weakProjectProxy;
   }
}
