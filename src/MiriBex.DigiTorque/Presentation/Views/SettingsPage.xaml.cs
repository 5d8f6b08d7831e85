/*
 * Confirms before leaving the settings page with unsaved changes and moves the recalibration date
 * between the date picker and the view model. Every handler casts BindingContext to
 * SettingsPageViewModel, so it must hold that type.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MiriBex.DigiTorque.Presentation.ViewModels;

namespace MiriBex.DigiTorque.Presentation.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        public SettingsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returning true consumes the back press, keeping the page while the alert runs. Returning
        /// false lets normal back navigation proceed.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            SettingsPageViewModel vm = (SettingsPageViewModel)BindingContext;
            if (vm.Modified)
            {
                // The override must return synchronously, so the alert is awaited in a queued
                // lambda, and the page pops only on "Yes".
                Device.BeginInvokeOnMainThread(async () =>
               {
                   if (await DisplayAlert(Properties.Resources.SettingsPage_Attention, Properties.Resources.SettingsPage_ExitQuestion, Properties.Resources.SettingsPage_Yes, Properties.Resources.SettingsPage_No))
                   {
                       await this.Navigation.PopAsync();
                   }
               });
                return true;
            }
            else
            {
                return false;
            }
        }

        private async void HandleRecalibrationDateClicked(object sender, EventArgs e)
        {
            SettingsPageViewModel vm = (SettingsPageViewModel)BindingContext;
            if (await vm.ShouldEditRecalibrationDate())
            {
                // The date is set before Focus so the picker opens showing the stored value.
                RecalibrationDatePicker.Date = vm.RecalibrationDate;
                RecalibrationDatePicker.Focus();
            }
        }

        private void RecalibrationDatePicker_DateSelected(object sender, DateChangedEventArgs e)
        {
            SettingsPageViewModel vm = (SettingsPageViewModel)BindingContext;
            DatePicker datePicker = (DatePicker)sender;
            // Copies the chosen date back to the view model.
            vm.RecalibrationDate = datePicker.Date;
        }
    }
}
