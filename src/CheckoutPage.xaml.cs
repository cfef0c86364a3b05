/*
 * A popup page that sells a single PayPal item. A successful payment extends the license through
 * Global.UpdateLicense, shows a notice and closes the popup. A payment error shows the PayPal
 * error message and leaves the popup open.
 */
using PayPal.Forms;
using PayPal.Forms.Abstractions;
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BulPlayer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckoutPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public CheckoutPage()
        {
            InitializeComponent();
        }

        private async void CheckoutButton_Clicked(object sender, EventArgs e)
        {
            // Checkout button
            var result = await CrossPayPalManager.Current.Buy(new PayPalItem("Purchase BUL Player", 1M, "EUR"),0);
            // Any status other than Successful or Error falls through with no message, and the
            // popup stays open.
            if (result.Status == PayPalStatus.Successful) 
            {
                // The license is stored before the alert is shown, so it is already saved if the
                // user leaves during the alert.
                Global.UpdateLicense();
                await DisplayAlert("Purchase Success", "Please uninstall this app, you may lost your payment information.", "OK");
                await Navigation.PopPopupAsync();
            }
            else if (result.Status == PayPalStatus.Error)
            {
                await DisplayAlert("Purchase Failed", result.ErrorMessage, "OK");
            }
        }
    }
}
