/*
 * Start page that creates a view model and binds it to the btm control. It initialises btm once
 * the page first gets a size, and opens btm from a button. Other taps push the home or register
 * pages modally.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Eldadex
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [DesignTimeVisible(false)]
    public partial class MainPage : ContentPage
    {
        MainViewModel viewModel;

        public MainPage()
        {                       
            InitializeComponent();
            this.viewModel = new MainViewModel();
            // Only btm gets the view model as its binding context, not the whole page.
            this.btm.BindingContext = viewModel;
        }
        
        
        
        protected override void OnAppearing()
        {
            base.OnAppearing();

           
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

           
            // OnSizeAllocated can run many times, so this guard keeps Init to the first sizing.
            // Note that height is passed before width.
            if (!this.btm.IsInitiated)
            {
                this.btm.Init(height, width);
            }
        }


        async void OnTapGestureRecognizerTapped(object sender, EventArgs e)
        {
            // The home page is given a fresh Users object rather than an existing one.
            await Navigation.PushModalAsync(new homeTabbed(new Model.Users()));
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new register());
        }

        private void Button_Clicked_1(object sender, EventArgs e)
        {
            this.btm.IsOpen = true;
        }
    }
}
