using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Firebase.Database;
using Firebase.Database.Query;
using Eldadex.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Eldadex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class profiles : ContentPage
    {
        Users st;
        string jklf = "";
        ObservableCollection<Users> prodList = new ObservableCollection<Users>();
        public profiles(Users ct)
        {
            InitializeComponent();
            st = ct;
            MessagingCenter.Subscribe<object, string>(this, "pendingOrder", async (sender1, msg) =>
            {

                try
                {
                    if (!string.IsNullOrEmpty(msg))
                    {
                        jklf = msg;
                        gridView2.HasUnevenRows = false;
                        pbar1.IsRunning = true;
                        pbar1.IsVisible = true;
                        var jkl = msg.Split('[');
                        if (prodList.Count() > 0)
                        {
                            prodList.Clear();
                        }

                        if (jkl[0] == "Any" && jkl[1] == "18-79" && string.IsNullOrEmpty(jkl[2])
                            && string.IsNullOrEmpty(jkl[5]) && string.IsNullOrEmpty(jkl[3]) && string.IsNullOrEmpty(jkl[4]))
                        {
                           
                            ////////////city
                        List<Users>  items = await getUsersByCity(jkl[6]);
                        foreach (var x in items)
                        {
                            if (!prodList.Contains(x))
                            {
                                prodList.Add(x);
                            }
                        }

                        }
                        else if (jkl[0] == "Any" && jkl[1] == "18-79" && string.IsNullOrEmpty(jkl[6])
                               && string.IsNullOrEmpty(jkl[5]) && string.IsNullOrEmpty(jkl[3]) && string.IsNullOrEmpty(jkl[4]))
                        {
                          
                            List<Users> items = await getUsersByMath(jkl[2]);
                        foreach (var x in items)
                        {
                            if (!prodList.Contains(x))
                            {
                                prodList.Add(x);
                            }
                        }
                        }
                        else if (jkl[0] == "Any" && jkl[1] == "18-79" && string.IsNullOrEmpty(jkl[6])
                        && string.IsNullOrEmpty(jkl[5]) && string.IsNullOrEmpty(jkl[2]) && string.IsNullOrEmpty(jkl[4]))
                        {
                           
                          List<Users> items = await getUsersByLanguage(jkl[3]);
                        foreach (var x in items)
                        {
                            if (!prodList.Contains(x))
                            {
                                prodList.Add(x);
                            }
                         }
                    }
                    else if ( jkl[0] == "Any" && jkl[1] == "18-79" && string.IsNullOrEmpty(jkl[6])
                    && string.IsNullOrEmpty(jkl[3]) && string.IsNullOrEmpty(jkl[2]) && string.IsNullOrEmpty(jkl[4]))
                        {
                          
                             List<Users> items = await getUsersByState(jkl[5]);
                        foreach (var x in items)
                        {
                            if (!prodList.Contains(x))
                            {
                                prodList.Add(x);
                            }
                           }
                    }

                        else
                        {
                            ///Marital
                            if (!string.IsNullOrEmpty(jkl[0]))
                            {
                                List<Users>  items = await getUsersByMarital(jkl[0]);
                                foreach (var x in items)
                                {
                                    if (!prodList.Contains(x))
                                    {
                                        prodList.Add(x);
                                    }
                                }
                            }
                            ////Age
                            if (!string.IsNullOrEmpty(jkl[1]) && jkl[1] != "18-79")
                            {
                                var ag = jkl[1].Split('-');
                                List<Users> items = await getUsersByAge(ag[1], ag[0]);
                                foreach (var x in items)
                                {
                                    if (!prodList.Contains(x))
                                    {
                                        prodList.Add(x);
                                    }
                                }
                            }
                            ////math

                            if (!string.IsNullOrEmpty(jkl[2]))
                            {
                                List<Users>  items = await getUsersByMath(jkl[2]);
                                foreach (var x in items)
                                {
                                    if (!prodList.Contains(x))
                                    {
                                        prodList.Add(x);
                                    }
                                }
                            }
                            /////language
                            if (!string.IsNullOrEmpty(jkl[3]))
                            {
                                List<Users>  items = await getUsersByLanguage(jkl[3]);
                                foreach (var x in items)
                                {
                                    if (!prodList.Contains(x))
                                    {
                                        prodList.Add(x);
                                    }
                                }
                            }

                            ////education

                            if (!string.IsNullOrEmpty(jkl[4]))
                            {
                                List<Users>  items = await getUsersByEducation(jkl[4]);
                                foreach (var x in items)
                                {
                                    if (!prodList.Contains(x))
                                    {
                                        prodList.Add(x);
                                    }
                                }
                            }

                            if (!string.IsNullOrEmpty(jkl[5]))
                            {
                                List<Users>  items = await getUsersByState(jkl[5]);
                                foreach (var x in items)
                                {
                                    if (!prodList.Contains(x))
                                    {
                                        prodList.Add(x);
                                    }
                                }
                            }


                            if (!string.IsNullOrEmpty(jkl[6]))
                            {
                               
                                List<Users>  items = await getUsersByCity(jkl[6]);
                                    foreach (var x in items)
                                    {
                                        if (!prodList.Contains(x))
                                        {
                                            prodList.Add(x);
                                        }
                                    }
                                
                            }

                        }

                        gridView2.HasUnevenRows = true;
                        gridView2.ItemsSource = prodList;
                        pbar1.IsRunning = false;
                        pbar1.IsVisible = false;
                    }
                }
                
                catch (Exception e)
                {
                    pbar1.IsRunning = false;
                    pbar1.IsVisible = false;
                    await DisplayAlert("Alert", "Error Occured", "Ok");
                }


            });
            MessagingCenter.Subscribe<object, string>(this, "speechSearch", async (sender1, msg) =>
            {


                try
                {
                    if (!string.IsNullOrEmpty(msg))
                    {
                        jklf = msg;
                        pbar1.IsRunning = true;
                        pbar1.IsVisible = true;
                        if (prodList.Count() > 0)
                        {
                            prodList.Clear();
                        }
                        var list = await getUsersBySearch(msg);

                        prodList = new ObservableCollection<Users>(list);

                        gridView2.ItemsSource = prodList;
                        pbar1.IsRunning = false;
                        pbar1.IsVisible = false;
                    }

                }
                catch (Exception e)
                {
                    pbar1.IsRunning = false;
                    pbar1.IsVisible = false;
                    await DisplayAlert("Alert", "Error Occured", "Ok");
                }
            });
        }

        public async Task<List<Users>> getUsersByCity(string args)
              {
           return (await new FirebaseClient(App.firebaseUrl)
          .Child("Users")
          .OnceAsync<Users>()).Select(item => new Users
          {
              job = item.Object.job,
              age = item.Object.age,
              contact1 = item.Object.contact1,
              contact2 = item.Object.contact2,
              city = item.Object.city,
              country = item.Object.country,
              dateOfCreation = item.Object.dateOfCreation,
              dob = item.Object.dob,
              fullname = item.Object.fullname,
              id = item.Object.id,
              gender = item.Object.gender,
              height = item.Object.height,
              mailid = item.Object.mailid,
              maritalStatus = item.Object.maritalStatus,
              future1 = item.Object.future1,
              future2 = item.Object.future2,
              isActivated = item.Object.isActivated,
              physicalStatus = item.Object.physicalStatus,
              qualification = item.Object.qualification,
              salary = item.Object.salary,
              state = item.Object.state,
              pincode = item.Object.pincode,
              weight = item.Object.weight,
              password = item.Object.password,
              profileUrl = item.Object.profileUrl,
              aboutMypartner = item.Object.aboutMypartner,
              aboutmyself = item.Object.aboutmyself,
              bornOrReverted = item.Object.bornOrReverted,
              mathFollowed = item.Object.mathFollowed,
              createdby = item.Object.createdby,
              language = item.Object.language,
              relegiousInterest = item.Object.relegiousInterest
          }).Where(i => i.id != App.id && i.gender != st.gender && i.city != null  && i.city.ToLower() == args.ToLower()).ToList();
        }
        public async Task<List<Users>> getUsersByState(string args)
        {
            return (await new FirebaseClient(App.firebaseUrl)
            .Child("Users")
            .OnceAsync<Users>()).Select(item => new Users
            {
              job = item.Object.job,
              age = item.Object.age,
              contact1 = item.Object.contact1,
              contact2 = item.Object.contact2,
              city = item.Object.city,
              country = item.Object.country,
              dateOfCreation = item.Object.dateOfCreation,
              dob = item.Object.dob,
              fullname = item.Object.fullname,
              id = item.Object.id,
              gender = item.Object.gender,
              height = item.Object.height,
              mailid = item.Object.mailid,
              maritalStatus = item.Object.maritalStatus,
              future1 = item.Object.future1,
              future2 = item.Object.future2,
              isActivated = item.Object.isActivated,
              physicalStatus = item.Object.physicalStatus,
              qualification = item.Object.qualification,
              salary = item.Object.salary,
              state = item.Object.state,
              pincode = item.Object.pincode,
              weight = item.Object.weight,
              password = item.Object.password,
              profileUrl = item.Object.profileUrl,
              aboutMypartner = item.Object.aboutMypartner,
              aboutmyself = item.Object.aboutmyself,
              bornOrReverted = item.Object.bornOrReverted,
              mathFollowed = item.Object.mathFollowed,
              createdby = item.Object.createdby,
              language = item.Object.language,
              relegiousInterest = item.Object.relegiousInterest
            }).Where(i => i.id != App.id && i.gender != st.gender && i.state != null && i.state.ToLower() == args.ToLower()).ToList();
        }
        public async Task<List<Users>> getUsersByEducation(string args)
        {
            return (await new FirebaseClient(App.firebaseUrl)
                .Child("Users")
                .OnceAsync<Users>()).Select(item => new Users
                {
                  job = item.Object.job,
                  age = item.Object.age,
                  contact1 = item.Object.contact1,
                  contact2 = item.Object.contact2,
                  city = item.Object.city,
                  country = item.Object.country,
                  dateOfCreation = item.Object.dateOfCreation,
                  dob = item.Object.dob,
                  fullname = item.Object.fullname,
                  id = item.Object.id,
                  gender = item.Object.gender,
                  height = item.Object.height,
                  mailid = item.Object.mailid,
                  maritalStatus = item.Object.maritalStatus,
                  future1 = item.Object.future1,
                  future2 = item.Object.future2,
                  isActivated = item.Object.isActivated,
                  physicalStatus = item.Object.physicalStatus,
                  qualification = item.Object.qualification,
                  salary = item.Object.salary,
                  state = item.Object.state,
                  pincode = item.Object.pincode,
                  weight = item.Object.weight,
                  password = item.Object.password,
                  profileUrl = item.Object.profileUrl,
                  aboutMypartner = item.Object.aboutMypartner,
                  aboutmyself = item.Object.aboutmyself,
                  bornOrReverted = item.Object.bornOrReverted,
                  mathFollowed = item.Object.mathFollowed,
                  createdby = item.Object.createdby,
                  language = item.Object.language,
                  relegiousInterest = item.Object.relegiousInterest
                }).Where(i => i.id != App.id && i.gender != st.gender && i.qualification != null && i.qualification.ToLower() == args.ToLower()).ToList();
        }

        public async Task<List<Users>> getUsersByLanguage(string args)
            {
            return (await new FirebaseClient(App.firebaseUrl)
                    .Child("Users")
                    .OnceAsync<Users>()).Select(item => new Users
                    {
                      job = item.Object.job,
                      age = item.Object.age,
                      contact1 = item.Object.contact1,
                      contact2 = item.Object.contact2,
                      city = item.Object.city,
                      country = item.Object.country,
                      dateOfCreation = item.Object.dateOfCreation,
                      dob = item.Object.dob,
                      fullname = item.Object.fullname,
                      id = item.Object.id,
                      gender = item.Object.gender,
                      height = item.Object.height,
                      mailid = item.Object.mailid,
                      maritalStatus = item.Object.maritalStatus,
                      future1 = item.Object.future1,
                      future2 = item.Object.future2,
                      isActivated = item.Object.isActivated,
                      physicalStatus = item.Object.physicalStatus,
                      qualification = item.Object.qualification,
                      salary = item.Object.salary,
                      state = item.Object.state,
                      pincode = item.Object.pincode,
                      weight = item.Object.weight,
                      password = item.Object.password,
                      profileUrl = item.Object.profileUrl,
                      aboutMypartner = item.Object.aboutMypartner,
                      aboutmyself = item.Object.aboutmyself,
                      bornOrReverted = item.Object.bornOrReverted,
                      mathFollowed = item.Object.mathFollowed,
                      createdby = item.Object.createdby,
                      language = item.Object.language,
                      relegiousInterest = item.Object.relegiousInterest
                    }).Where(i => i.id != App.id && i.gender != st.gender && i.language != null && i.language.ToLower() == args.ToLower()).ToList();
        }

         public async Task<List<Users>> getUsersByMath(string args)
            {
            return (await new FirebaseClient(App.firebaseUrl)
                    .Child("Users")
                    .OnceAsync<Users>()).Select(item => new Users
                    {
                      job = item.Object.job,
                      age = item.Object.age,
                      contact1 = item.Object.contact1,
                      contact2 = item.Object.contact2,
                      city = item.Object.city,
                      country = item.Object.country,
                      dateOfCreation = item.Object.dateOfCreation,
                      dob = item.Object.dob,
                      fullname = item.Object.fullname,
                      id = item.Object.id,
                      gender = item.Object.gender,
                      height = item.Object.height,
                      mailid = item.Object.mailid,
                      maritalStatus = item.Object.maritalStatus,
                      future1 = item.Object.future1,
                      future2 = item.Object.future2,
                      isActivated = item.Object.isActivated,
                      physicalStatus = item.Object.physicalStatus,
                      qualification = item.Object.qualification,
                      salary = item.Object.salary,
                      state = item.Object.state,
                      pincode = item.Object.pincode,
                      weight = item.Object.weight,
                      password = item.Object.password,
                      profileUrl = item.Object.profileUrl,
                      aboutMypartner = item.Object.aboutMypartner,
                      aboutmyself = item.Object.aboutmyself,
                      bornOrReverted = item.Object.bornOrReverted,
                      mathFollowed = item.Object.mathFollowed,
                      createdby = item.Object.createdby,
                      language = item.Object.language,
                      relegiousInterest = item.Object.relegiousInterest
                    }).Where(i => i.id != App.id && i.gender != st.gender && i.mathFollowed != null && i.mathFollowed.ToLower() == args.ToLower()).ToList();
        }

        public async Task<List<Users>> getUsersByAge(string upper, string lower)
                {
            return (await new FirebaseClient(App.firebaseUrl)
                    .Child("Users")
                    .OnceAsync<Users>()).Select(item => new Users
                    {
                      job = item.Object.job,
                      age = item.Object.age,
                      contact1 = item.Object.contact1,
                      contact2 = item.Object.contact2,
                      city = item.Object.city,
                      country = item.Object.country,
                      dateOfCreation = item.Object.dateOfCreation,
                      dob = item.Object.dob,
                      fullname = item.Object.fullname,
                      id = item.Object.id,
                      gender = item.Object.gender,
                      height = item.Object.height,
                      mailid = item.Object.mailid,
                      maritalStatus = item.Object.maritalStatus,
                      future1 = item.Object.future1,
                      future2 = item.Object.future2,
                      isActivated = item.Object.isActivated,
                      physicalStatus = item.Object.physicalStatus,
                      qualification = item.Object.qualification,
                      salary = item.Object.salary,
                      state = item.Object.state,
                      pincode = item.Object.pincode,
                      weight = item.Object.weight,
                      password = item.Object.password,
                      profileUrl = item.Object.profileUrl,
                      aboutMypartner = item.Object.aboutMypartner,
                      aboutmyself = item.Object.aboutmyself,
                      bornOrReverted = item.Object.bornOrReverted,
                      mathFollowed = item.Object.mathFollowed,
                      createdby = item.Object.createdby,
                      language = item.Object.language,
                      relegiousInterest = item.Object.relegiousInterest
                    }).Where(i => i.id != App.id && i.gender != st.gender && int.TryParse(i.age, out int age) && 
                    (age >= Convert.ToInt32(lower)
                    && age <= Convert.ToInt32(upper))).ToList();
        }
        public async Task<List<Users>> getUsersByMarital(string args)
         {
            return (await new FirebaseClient(App.firebaseUrl)
                    .Child("Users")
                    .OnceAsync<Users>()).Select(item => new Users
                    {
                      job = item.Object.job,
                      age = item.Object.age,
                      contact1 = item.Object.contact1,
                      contact2 = item.Object.contact2,
                      city = item.Object.city,
                      country = item.Object.country,
                      dateOfCreation = item.Object.dateOfCreation,
                      dob = item.Object.dob,
                      fullname = item.Object.fullname,
                      id = item.Object.id,
                      gender = item.Object.gender,
                      height = item.Object.height,
                      mailid = item.Object.mailid,
                      maritalStatus = item.Object.maritalStatus,
                      future1 = item.Object.future1,
                      future2 = item.Object.future2,
                      isActivated = item.Object.isActivated,
                      physicalStatus = item.Object.physicalStatus,
                      qualification = item.Object.qualification,
                      salary = item.Object.salary,
                      state = item.Object.state,
                      pincode = item.Object.pincode,
                      weight = item.Object.weight,
                      password = item.Object.password,
                      profileUrl = item.Object.profileUrl,
                      aboutMypartner = item.Object.aboutMypartner,
                      aboutmyself = item.Object.aboutmyself,
                      bornOrReverted = item.Object.bornOrReverted,
                      mathFollowed = item.Object.mathFollowed,
                      createdby = item.Object.createdby,
                      language = item.Object.language,
                      relegiousInterest = item.Object.relegiousInterest
                    }).Where(i => i.id != App.id && i.gender != st.gender && i.maritalStatus != null && i.maritalStatus.ToLower() == args.ToLower()).ToList();
        }
        public async Task<List<Users>> getUsersBySearch(string searchTerm)
        {
         

            return (await new FirebaseClient(App.firebaseUrl)
            .Child("Users")
            .OnceAsync<Users>()).Select(item => new Users
            {
              job = item.Object.job,
              age = item.Object.age,
              contact1 = item.Object.contact1,
              contact2 = item.Object.contact2,
              city = item.Object.city,
              country = item.Object.country,
              dateOfCreation = item.Object.dateOfCreation,
              dob = item.Object.dob,
              fullname = item.Object.fullname,
              id = item.Object.id,
              gender = item.Object.gender,
              height = item.Object.height,
              mailid = item.Object.mailid,
              maritalStatus = item.Object.maritalStatus,
              future1 = item.Object.future1,
              future2 = item.Object.future2,
              isActivated = item.Object.isActivated,
              physicalStatus = item.Object.physicalStatus,
              qualification = item.Object.qualification,
              salary = item.Object.salary,
              state = item.Object.state,
              pincode = item.Object.pincode,
              weight = item.Object.weight,
              password = item.Object.password,
              profileUrl = item.Object.profileUrl,
              aboutMypartner = item.Object.aboutMypartner,
              aboutmyself = item.Object.aboutmyself,
              bornOrReverted = item.Object.bornOrReverted,
              mathFollowed = item.Object.mathFollowed,
              createdby = item.Object.createdby,
              language = item.Object.language,
              relegiousInterest = item.Object.relegiousInterest
            }).Where(i => i.id != App.id && ((i.state?.ToLower() == searchTerm.ToLower() || i.city?.ToLower() == searchTerm.ToLower() || i.age == searchTerm.ToLower() 
            || i.age == searchTerm.ToLower()  || i.country == searchTerm.ToLower() || i.future1 == searchTerm.ToLower() || i.future2 == searchTerm.ToLower() 
            || i.maritalStatus == searchTerm.ToLower() || i.fullname == searchTerm.ToLower() || i.job == searchTerm.ToLower() 
            || i.qualification == searchTerm.ToLower() || i.language == searchTerm.ToLower() || i.salary == searchTerm.ToLower()
            || i.bornOrReverted == searchTerm.ToLower()) && i.gender != st.gender))
            .ToList();
        }
        public async Task<List<Users>> getUsers(string state, string city, string language, string age)
        {


            return (await new FirebaseClient(App.firebaseUrl)
                .Child("Users")
                .OnceAsync<Users>()).Select(item => new Users
                {
                  job = item.Object.job,
                  age = item.Object.age,
                  contact1 = item.Object.contact1,
                  contact2 = item.Object.contact2,
                  city = item.Object.city,
                  country = item.Object.country,
                  dateOfCreation = item.Object.dateOfCreation,
                  dob = item.Object.dob,
                  fullname = item.Object.fullname,
                  id = item.Object.id,
                  gender = item.Object.gender,
                  height = item.Object.height,
                  mailid = item.Object.mailid,
                  maritalStatus = item.Object.maritalStatus,
                  future1 = item.Object.future1,
                  future2 = item.Object.future2,
                  isActivated = item.Object.isActivated,
                  physicalStatus = item.Object.physicalStatus,
                  qualification = item.Object.qualification,
                  salary = item.Object.salary,
                  state = item.Object.state,
                  pincode = item.Object.pincode,
                  weight = item.Object.weight,
                  password = item.Object.password,
                  profileUrl = item.Object.profileUrl,
                  aboutMypartner = item.Object.aboutMypartner,
                  aboutmyself = item.Object.aboutmyself,
                  bornOrReverted = item.Object.bornOrReverted,
                  mathFollowed = item.Object.mathFollowed,
                  createdby = item.Object.createdby,
                  language = item.Object.language,
                  relegiousInterest = item.Object.relegiousInterest
                }).Where(i => i.id != App.id && i.state.ToLower() == state.ToLower() && i.city.ToLower() == city.ToLower() && i.age == age 
                 && i.gender != st.gender).ToList();
        }

        public async Task<List<Users>> getUsers()
        {


            return (await new FirebaseClient(App.firebaseUrl)
            .Child("Users")
            .OnceAsync<Users>()).Select(item => new Users
            {
              job = item.Object.job,
              age = item.Object.age,
              contact1 = item.Object.contact1,
              contact2 = item.Object.contact2,
              city = item.Object.city,
              country = item.Object.country,
              dateOfCreation = item.Object.dateOfCreation,
              dob = item.Object.dob,
              fullname = item.Object.fullname,
              id = item.Object.id,
              gender = item.Object.gender,
              height = item.Object.height,
              mailid = item.Object.mailid,
              maritalStatus = item.Object.maritalStatus,
              future1 = item.Object.future1,
              future2 = item.Object.future2,
              isActivated = item.Object.isActivated,
              physicalStatus = item.Object.physicalStatus,
              qualification = item.Object.qualification,
              salary = item.Object.salary,
              state = item.Object.state,
              pincode = item.Object.pincode,
              weight = item.Object.weight,
              password = item.Object.password,
              profileUrl = item.Object.profileUrl,
              aboutMypartner = item.Object.aboutMypartner,
              aboutmyself = item.Object.aboutmyself,
              bornOrReverted = item.Object.bornOrReverted,
              mathFollowed = item.Object.mathFollowed,
              createdby = item.Object.createdby,
              language = item.Object.language,
              relegiousInterest = item.Object.relegiousInterest
            }).Where(i => i.id != App.id && i.gender != st.gender).ToList();
        }



        async void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                var item = e.SelectedItem as Users;
                await Navigation.PushModalAsync(new profileDetails(item));
            }
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            if (string.IsNullOrEmpty(jklf))
            {
                pbar1.IsRunning = true;
                pbar1.IsVisible = true;
                List<Users> list;
                try
                {
                    list = await getUsers();
                }
                catch (Exception)
                {
                    pbar1.IsRunning = false;
                    pbar1.IsVisible = false;
                    await DisplayAlert("Alert", "Error Occured", "Ok");
                    return;
                }

                prodList = new ObservableCollection<Users>(list);

                gridView2.ItemsSource = prodList;
                pbar1.IsRunning = false;
                pbar1.IsVisible = false;
            }

        }
        async void ImageButton_Clicked(System.Object sender, System.EventArgs e)
        {

            await Navigation.PushModalAsync(new adsearch());

        }

        async void ImageButton_Clicked_1(object sender, EventArgs e)
        {
            var sd = (sender as ImageButton).BindingContext as Users;
            await Navigation.PushModalAsync(new msgMain(sd.mailid,st.mailid,st.fullname,st.profileUrl,sd.fullname,sd.profileUrl,"","",""));

        }
    }
}
