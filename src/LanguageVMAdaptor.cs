/*
 * Keeps a LanguageVM in step with a description locale model. The constructor copies the model's
 * Language, Text and IsDefault into the view model's Name, Translation and IsDefault, then
 * subscribes to the model's PropertyChanged so that later changes to any of those three are copied
 * across one at a time.
 */
using System;
using System.ComponentModel;
using Logix5000.DataLog.ViewModel.Model;
using FenlevioAutomation.RSLogix5000;

namespace Logix5000.DataLog.ViewModel
{
   /// <summary>
   /// This class provides data transformation to support
   /// LanguageVM property changes.
   /// </summary>
   internal sealed class LanguageVMAdaptor
   {
      /// <summary>
      /// Instantiate a new instance
      /// </summary>
      /// <param name="model">Description locale model</param>
      /// <param name="viewModel">Content</param>
      internal LanguageVMAdaptor(IDescriptionLocaleModel model, LanguageVM viewModel)
      {
         if (model == null)
         {
            throw new ArgumentNullException("model");
         }
         if (viewModel == null)
         {
            throw new ArgumentNullException("viewModel");
         }
         _model = model;
         _viewModel = viewModel;
         // Initial copy, so the view model shows the current values before the model raises any
         // change.
         _viewModel.Name = _model.Language;
         _viewModel.Translation = _model.Text;
         _viewModel.IsDefault = _model.IsDefault;
         model.PropertyChanged += HandleModelPropertyChanged;
      }

      /// <summary>
      /// Compares the changed name against each mirrored property and copies only that value; names
      /// of any other property are ignored.
      /// </summary>
      private void HandleModelPropertyChanged(object sender, PropertyChangedEventArgs args)
      {
         // Pass property name changes through...
         if (args.PropertyName == PropertyHelper.ExpressionToPropertyName(() => _model.Language))
         {
            _viewModel.Name = _model.Language;
            return;
         }
         if (args.PropertyName ==
             PropertyHelper.ExpressionToPropertyName(() => _model.Text))
         {
            _viewModel.Translation = _model.Text;
            return;
         }
         if (args.PropertyName ==
             PropertyHelper.ExpressionToPropertyName(() => _model.IsDefault))
         {
            _viewModel.IsDefault = _model.IsDefault;
            return;
         }
      }

      private IDescriptionLocaleModel _model;
      private LanguageVM _viewModel;
   }
}
