/*
 * Shows nine frame images in a gallery and opens a preview of whichever one is tapped. The
 * constructor wraps each image in a fixed-size Grid and adds it to the sc4 layout from the XAML.
 */
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Eldadex;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class maker : ContentPage
{
    public maker()
    {
        InitializeComponent();



        var imageList = new ObservableCollection<frameImages>()
 {

      new frameImages(){name = "qw1.png" },
      new frameImages(){name = "qw2.png"},
      new frameImages(){name = "qw3.png"},
      new frameImages(){ name = "qw4.png"},
      new frameImages(){ name = "qw5.png"},
      new frameImages(){ name = "qw6.png"},
      new frameImages(){ name ="qw7.png"},
      new frameImages(){ name = "qw8.png"},
      new frameImages(){name ="qw9.png" }


};

        foreach (var i in imageList)
        {
            Grid grid = new Grid { WidthRequest = 150, HeightRequest = 100 };
            // StyleId carries the file name so that the shared tap handler can recover which frame
            // was chosen.
            Image image = new Image { Source = i.name, StyleId = (i.name), Aspect = Aspect.AspectFit };
            TapGestureRecognizer MsgRecognizer = new TapGestureRecognizer();
            MsgRecognizer.Tapped += MsgRecognizer_Tapped;
            image.GestureRecognizers.Add(MsgRecognizer);
            grid.Children.Add(image);
            sc4.Children.Add(grid);
        }
    }
    /// <summary>
    /// Every image uses this handler, so the sender is the tapped Image, and its StyleId is the
    /// file name passed to previewPage.
    /// </summary>
    async void MsgRecognizer_Tapped(object sender, System.EventArgs e)
    {
        Image image = sender as Image;

        await Navigation.PushModalAsync(new previewPage(image.StyleId));

    }
}
public class frameImages
{
    public string name { get; set; }
}
