/*
 * A modal search page that collects criteria, either from its form fields or from spoken text,
 * posts them through MessagingCenter as "advancedSearch" or "speechSearch", and then closes
 * itself. Speech text arrives as "STT" messages from ISpeechToText or IMessageSender, and both go
 * to the same handler. A "Final" message re-enables the start button. The constructor's
 * subscriptions are removed again in OnDisappearing.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Eldadex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class adsearch : ContentPage
    {
        public adsearch()
        {
            InitializeComponent();
            DependencyService.Get<IAdmobInterstitial>().Show("ca-app-pub-0000000000000000/0000000000");
            try
            {
                _speechRecongnitionInstance = DependencyService.Get<ISpeechToText>();
            }
            catch (Exception ex)
            {
                // ignored
            }
            MessagingCenter.Subscribe<ISpeechToText, string>(this, "STT", (sender, args) =>
            {
                SpeechToTextFinalResultRecieved(args);
            });
            MessagingCenter.Subscribe<ISpeechToText>(this, "Final", (sender) =>
            {
                start.IsEnabled = true;
            });
            MessagingCenter.Subscribe<IMessageSender, string>(this, "STT", (sender, args) => {
                SpeechToTextFinalResultRecieved(args);
            });
        }
        private ISpeechToText _speechRecongnitionInstance;
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Nothing opens over this page, so it disappears only when it closes, and stops listening then.
            MessagingCenter.Unsubscribe<ISpeechToText, string>(this, "STT");
            MessagingCenter.Unsubscribe<ISpeechToText>(this, "Final");
            MessagingCenter.Unsubscribe<IMessageSender, string>(this, "STT");
        }
        async void SpeechToTextFinalResultRecieved(string args)
        {
            try
            {
                // A null or empty result is dropped and the page stays open, so the user can speak
                // again.
                if (!string.IsNullOrEmpty(args))
                {
                    // "speechSearch" goes out before this modal closes, as "advancedSearch" does, so the
                    // matches page has its search before it appears again.
                    MessagingCenter.Send((object)this, "speechSearch", args);
                    await Navigation.PopModalAsync();
                }
            }
            catch (Exception e)
            {

            }
        }
        async void Button_Clicked(object sender, EventArgs e)
        {
            string search = "";
            // If nothing is picked, the fifth picker entry becomes the default before its text is
            // read below.
            if (picker4.SelectedItem == null)
            {
                picker4.SelectedIndex = 4;
            }

            // The fields are joined with '['. For example, item "All", slider values printing as
            // 18 and 30, and entries a to e give "All[18-30[a[b[c[d[e", so the receiver must split
            // on that character and rely on field position.
            search = picker4.SelectedItem.ToString() + "[" + rangeSliderAge.LowerValue.ToString() + "-" +
            rangeSliderAge.UpperValue.ToString() + "[" + ent2.Text + "[" + ent3.Text + "[" + ent4.Text + "[" + ent5.Text + "[" + ent6.Text;
            MessagingCenter.Send((object)this, "advancedSearch", search);
            await Navigation.PopModalAsync();
        }
        private void ImageButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The recognized text does not come back from this call; it arrives later as an
                // "STT" message handled by the constructor's subscriptions.
                _speechRecongnitionInstance.StartSpeechToText();
            }
            catch (Exception exception)
            {
                // ignored
            }

        }
    }
}
