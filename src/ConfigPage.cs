/*
 * Pairs a page's UI element with its view model so the configuration dialog can treat both as one
 * page. Display name, help topic, dirty state and error lookup are all read from the view model.
 * Of its change notifications, only those for the display name and help topic are raised again
 * from this object. Disposal detaches that handler before disposing the view model.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;

namespace Logix5000.DataLog.ViewModel
{
    public sealed class ConfigPage : ViewModelBase, IConfigPage
    {
        private UIElement control;
        private IConfigPageViewModel viewModel;

        public ConfigPage(UIElement control, IConfigPageViewModel viewModel)
        {
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }
            if (viewModel == null)
            {
                throw new ArgumentNullException("viewModel");
            }

            this.control = control;
            this.viewModel = viewModel;
            // Once subscribed, the view model holds a reference to this object until OnDispose
            // removes the handler.
            this.viewModel.PropertyChanged += HandlePropertyChanged;
        }

        public string DisplayName
        {
            get { return viewModel.DisplayName; }
        }

        public string HelpTopic
        {
            get { return viewModel.HelpTopic; }
        }

        public UIElement Control
        {
            get { return control; }
        }

        public string AutomationName
        {
            // The full name of the control's runtime type, so every page built on the same control
            // type gets the same automation name.
            get { return control.GetType().ToString(); }
        }

        public bool IsDirty
        {
            get { return viewModel.IsDirty; }
        }

        public ErrorInfo GetErrorInfo(ErrorLevel minSeverity)
        {
            return viewModel.GetErrorInfo(minSeverity);
        }

        public bool SetContext(ErrorInfo err)
        {
            return viewModel.SetContext(err);
        }

        protected override void OnDispose()
        {
            viewModel.PropertyChanged -= HandlePropertyChanged;
            // The page owns its view model and disposes it here, so the view model must not be
            // shared with another page.
            viewModel.Dispose();

            base.OnDispose();
        }

        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // The names come from lambdas over this class's own properties, so they follow any
            // rename. The incoming name is raised again unchanged, and changes to IsDirty or any
            // other property are dropped.
            if (args.PropertyName == PropertyHelper.ExpressionToPropertyName(() => DisplayName)
                || args.PropertyName == PropertyHelper.ExpressionToPropertyName(() => HelpTopic))
            {
                OnPropertyChanged(args.PropertyName);
            }
        }
    }
}
