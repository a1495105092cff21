/*
 * Turns menu selections from the master pane into navigation. The command takes a string code,
 * closes the master pane, and then pushes a page onto the detail navigation stack, opens a modal,
 * opens an external link, shows a share sheet or exits. The Users object given to the constructor
 * is kept and passed to the pages that need it, and it also supplies the biodata and contact
 * values. The command expects the app's main page to be a MasterDetailPage whose Detail is a
 * NavigationPage.
 */
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Eldadex;

public class MasterViewModel
{
    Model.Users user;

    public MasterViewModel(Model.Users user)
    {
        this.user = user;
    }

    /// <summary>
    /// Each read of this property builds a new Command. The parameter should be a string code from
    /// "1" to "14"; any other value, or a value that is not a string, matches no case, so only the
    /// pane closes.
    /// </summary>
    public ICommand NavigationCommand => new Command(value =>
    {
        var master = Application.Current.MainPage as MasterDetailPage;
        var navPage = master.Detail as NavigationPage;


        master.IsPresented = false;
        switch (value as string)
        {

            case "1":
                navPage.PushAsync(new profiles(user));
                break;

            case "2":
                navPage.PushAsync(new shortlisted(user));
                break;

            case "3":
                navPage.PushAsync(new interested(user));
                break;

            case "4":
                navPage.PushAsync(new incRequests());
                break;

            case "5":
                navPage.Navigation.PushModalAsync(new upload());
                break;

            case "6":
                {
                    // future1 holds the biodata location. If it is empty, the viewer opens with a
                    // single space. If it contains an image extension, for example "bio.jpg", the
                    // viewer shows it. Anything else is opened as a URI, so it must be absolute or
                    // the Uri constructor throws.
                    string check = user.future1;
                    if (string.IsNullOrEmpty(check))
                    {
                        navPage.PushAsync(new view(" "));
                    }
                    else
                    {
                        if (check.Contains(".png") || check.Contains(".jpg") || check.Contains("jpeg"))
                        {
                            navPage.PushAsync(new view(check));
                        }
                        else
                        {
                            Launcher.OpenAsync(new System.Uri(check)); //opening the uri of the biodata
                        }
                    }
                }
                break;

            case "7":
                navPage.PushAsync(new settings(user));
                break;

            case "8":
                navPage.Navigation.PushModalAsync(new contact(user.fullname, user.contact1, user.mailid));
                break;

            case "9":
                navPage.PushAsync(new kiam());
                break;

            case "10":
                navPage.PushAsync(new man());
                break;

            case "11":
                navPage.PushAsync(new privacy());
                break;

            case "12":
                DependencyService.Get<IShare>().Show("Eldadex", "Hi,looking for perfect partner for your life,Here is one awesome app which makes your life very easy with advance search,speech search,nice interface,Biodata maker etc.like awesome features.So download now https://apps.example/matrimony and find the best", ""); //sharing the app to other through any messaging app like whatsapp
                break;

            case "13":
                // The stored file is removed through the platform file service before the app
                // exits.
                DependencyService.Get<IFileService>().deleteFile();
                DependencyService.Get<IFileService>().exitApp();
                break;

            case "14":
                navPage.PushAsync(new messages(user));
                break;



        }
    });
}
