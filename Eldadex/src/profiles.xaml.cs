/*
 * Runs a partner-search list page: it fills a list view with other users read from the Firebase
 * "Users" node and lets the current user open a profile or start a message. Every query method
 * downloads the whole node once, copies each record into a new Users object and then filters on
 * the device. Results always leave out the signed-in user (App.id) and anyone whose gender equals
 * that of the Users object passed to the constructor. Two MessagingCenter subscriptions
 * ("advancedSearch" and "speechSearch") replace the list with search results, and OnAppearing
 * loads the unfiltered list only while no search has run yet. The matches collection and
 * lastSearch string are the state shared between these paths.
 */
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
        /// <summary>
        /// Profile of the signed-in user, set once by the constructor. Its gender filters every
        /// query, and its mail, name and picture are passed on when a chat is opened.
        /// </summary>
        Users user;
        /// <summary>
        /// Last non-empty search message from either subscription. While it is empty, OnAppearing
        /// reloads the full list; once set, later appearances of the page keep the search results
        /// on screen.
        /// </summary>
        string lastSearch = "";
        /// <summary>
        /// Collection bound to gridView2. The advanced search clears and refills this same
        /// instance, while the speech search and OnAppearing replace it with a new one and bind
        /// that instead.
        /// </summary>
        ObservableCollection<Users> matches = new ObservableCollection<Users>();
        /// <summary>
        /// Takes the signed-in user and registers both search subscriptions, so searches can arrive
        /// before the page first appears.
        /// </summary>
        public profiles(Users user)
        {
            InitializeComponent();
            this.user = user;
            // The message is one string of seven fields joined by '['. By the calls below, index 0
            // is marital status, 1 an age range "low-high", 2 the value for mathFollowed, 3
            // language, 4 education (qualification), 5 state and 6 city. Any sender of type object
            // with this message name reaches the handler.
            MessagingCenter.Subscribe<object, string>(this, "advancedSearch", async (sender1, msg) =>
            {

                try
                {
                    // An empty or null message does nothing: the list, spinner and lastSearch all
                    // stay as they were.
                    if (!string.IsNullOrEmpty(msg))
                    {
                        lastSearch = msg;
                        // Uneven rows are switched off while the collection changes and switched
                        // back on just before the results are bound again.
                        gridView2.HasUnevenRows = false;
                        pbar1.IsRunning = true;
                        pbar1.IsVisible = true;
                        // A message that splits into fewer than seven parts makes one of the index
                        // reads below throw, which ends in the catch block and its alert.
                        var criteria = msg.Split('[');
                        // Clearing the bound collection empties the visible list at once, before
                        // any query has finished.
                        if (matches.Count() > 0)
                        {
                            matches.Clear();
                        }

                        // Fast paths: when marital status is "Any", the age range is the full
                        // "18-79" and only one of city, math, language or state may be filled, a
                        // single query runs for that field. For example, "Any[18-79[[[[[Pune" has
                        // only index 6 set and takes this branch, making one city query for
                        // "Pune". If all five fields are empty this branch also matches and
                        // queries for an empty city.
                        if (criteria[0] == "Any" && criteria[1] == "18-79" && string.IsNullOrEmpty(criteria[2])
                            && string.IsNullOrEmpty(criteria[5]) && string.IsNullOrEmpty(criteria[3]) && string.IsNullOrEmpty(criteria[4]))
                        {
                           
                            ////////////city
                        List<Users>  items = await getUsersByCity(criteria[6]);
                        // Appends each result unless Contains reports that it is already in the
                        // collection.
                        foreach (var x in items)
                        {
                            if (!matches.Contains(x))
                            {
                                matches.Add(x);
                            }
                        }

                        }
                        else if (criteria[0] == "Any" && criteria[1] == "18-79" && string.IsNullOrEmpty(criteria[6])
                               && string.IsNullOrEmpty(criteria[5]) && string.IsNullOrEmpty(criteria[3]) && string.IsNullOrEmpty(criteria[4]))
                        {
                          
                            // Reached when only index 2 may be set. Results are filtered on
                            // mathFollowed, compared without regard to case.
                            List<Users> items = await getUsersByMath(criteria[2]);
                        foreach (var x in items)
                        {
                            if (!matches.Contains(x))
                            {
                                matches.Add(x);
                            }
                        }
                        }
                        else if (criteria[0] == "Any" && criteria[1] == "18-79" && string.IsNullOrEmpty(criteria[6])
                        && string.IsNullOrEmpty(criteria[5]) && string.IsNullOrEmpty(criteria[2]) && string.IsNullOrEmpty(criteria[4]))
                        {
                           
                          // Reached when only the language field, index 3, may be set.
                          List<Users> items = await getUsersByLanguage(criteria[3]);
                        foreach (var x in items)
                        {
                            if (!matches.Contains(x))
                            {
                                matches.Add(x);
                            }
                         }
                    }
                    else if ( criteria[0] == "Any" && criteria[1] == "18-79" && string.IsNullOrEmpty(criteria[6])
                    && string.IsNullOrEmpty(criteria[3]) && string.IsNullOrEmpty(criteria[2]) && string.IsNullOrEmpty(criteria[4]))
                        {
                          
                             // Reached when only the state field, index 5, may be set.
                             List<Users> items = await getUsersByState(criteria[5]);
                        foreach (var x in items)
                        {
                            if (!matches.Contains(x))
                            {
                                matches.Add(x);
                            }
                           }
                    }

                        else
                        {
                            ///Marital
                            if (!string.IsNullOrEmpty(criteria[0]))
                            {
                                // General path: each non-empty field runs its own query and all
                                // results go into the same collection. The list is therefore a
                                // union of the criteria, not an intersection; a user who matches
                                // only the city still appears. "Any" is not skipped here, so it is
                                // sent as a marital-status value like any other.
                                List<Users>  items = await getUsersByMarital(criteria[0]);
                                foreach (var x in items)
                                {
                                    if (!matches.Contains(x))
                                    {
                                        matches.Add(x);
                                    }
                                }
                            }
                            ////Age
                            if (!string.IsNullOrEmpty(criteria[1]) && criteria[1] != "18-79")
                            {
                                // The range "25-40" splits into ag[0] = "25" and ag[1] = "40". The
                                // upper bound is passed first because getUsersByAge takes (upper,
                                // lower), so the query keeps ages 25 to 40 inclusive. The full
                                // range "18-79" is never queried.
                                var ag = criteria[1].Split('-');
                                // Bounds that are not numbers, or a range with no '-', throw here
                                // or inside the query. The shared catch then hides the spinner and
                                // shows the alert.
                                List<Users> items = await getUsersByAge(ag[1], ag[0]);
                                foreach (var x in items)
                                {
                                    if (!matches.Contains(x))
                                    {
                                        matches.Add(x);
                                    }
                                }
                            }
                            ////math

                            if (!string.IsNullOrEmpty(criteria[2]))
                            {
                                // Each criterion downloads the whole "Users" node again, so a
                                // search with several fields filled makes one full read per field.
                                List<Users>  items = await getUsersByMath(criteria[2]);
                                foreach (var x in items)
                                {
                                    if (!matches.Contains(x))
                                    {
                                        matches.Add(x);
                                    }
                                }
                            }
                            /////language
                            if (!string.IsNullOrEmpty(criteria[3]))
                            {
                                // Language is compared without regard to case, and records with no
                                // language are skipped.
                                List<Users>  items = await getUsersByLanguage(criteria[3]);
                                foreach (var x in items)
                                {
                                    if (!matches.Contains(x))
                                    {
                                        matches.Add(x);
                                    }
                                }
                            }

                            ////education

                            if (!string.IsNullOrEmpty(criteria[4]))
                            {
                                // Index 4 is matched against the qualification field of each user.
                                List<Users>  items = await getUsersByEducation(criteria[4]);
                                foreach (var x in items)
                                {
                                    if (!matches.Contains(x))
                                    {
                                        matches.Add(x);
                                    }
                                }
                            }

                            // State is compared without regard to case.
                            if (!string.IsNullOrEmpty(criteria[5]))
                            {
                                List<Users>  items = await getUsersByState(criteria[5]);
                                foreach (var x in items)
                                {
                                    if (!matches.Contains(x))
                                    {
                                        matches.Add(x);
                                    }
                                }
                            }


                            // City is checked last. The Contains check keeps users already added
                            // by an earlier criterion from being added a second time.
                            if (!string.IsNullOrEmpty(criteria[6]))
                            {
                               
                                List<Users>  items = await getUsersByCity(criteria[6]);
                                    foreach (var x in items)
                                    {
                                        if (!matches.Contains(x))
                                        {
                                            matches.Add(x);
                                        }
                                    }
                                
                            }

                        }

                        // Binding the same matches instance again after the fast path or the union
                        // path shows the final contents and turns uneven rows back on.
                        gridView2.HasUnevenRows = true;
                        // In this handler matches is the same object that was cleared above, so
                        // assigning it again mostly re-triggers the binding.
                        gridView2.ItemsSource = matches;
                        pbar1.IsRunning = false;
                        pbar1.IsVisible = false;
                    }
                }
                
                catch (Exception e)
                {
                    // Any failure in parsing, querying or indexing lands here. The spinner stops,
                    // and whatever was added to matches before the failure stays on screen.
                    pbar1.IsRunning = false;
                    pbar1.IsVisible = false;
                    await DisplayAlert("Alert", "Error Occured", "Ok");
                }


            });
            // Free-text search, for example from speech input. The whole message is one term
            // matched against many profile fields through getUsersBySearch.
            MessagingCenter.Subscribe<object, string>(this, "speechSearch", async (sender1, msg) =>
            {


                try
                {
                    if (!string.IsNullOrEmpty(msg))
                    {
                        lastSearch = msg;
                        pbar1.IsRunning = true;
                        pbar1.IsVisible = true;
                        if (matches.Count() > 0)
                        {
                            matches.Clear();
                        }
                        // A single full read of the node. The filter inside getUsersBySearch
                        // decides which fields can match.
                        var list = await getUsersBySearch(msg);

                        // A new collection replaces the one that was just cleared, so the grid
                        // must be bound to it again on the next line.
                        matches = new ObservableCollection<Users>(list);

                        // Without this assignment the grid would still show the old, now empty,
                        // collection.
                        gridView2.ItemsSource = matches;
                        pbar1.IsRunning = false;
                        pbar1.IsVisible = false;
                    }

                }
                catch (Exception e)
                {
                    // Same error handling as the advanced search: stop the spinner and show a
                    // generic alert.
                    pbar1.IsRunning = false;
                    pbar1.IsVisible = false;
                    await DisplayAlert("Alert", "Error Occured", "Ok");
                }
            });
        }

        /// <summary>
        /// Returns other-gender users, except the signed-in one, whose city equals args without
        /// regard to case. Records with a null city are dropped before ToLower is called. A null
        /// args throws.
        /// </summary>
        public async Task<List<Users>> getUsersByCity(string args)
              {
           // Each query method follows this pattern: a new FirebaseClient for App.firebaseUrl, one
           // OnceAsync read of every child of "Users", a field-by-field copy into a new Users
           // object, and a LINQ Where filter on the device.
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
          }).Where(i => i.id != App.id && i.gender != user.gender && i.city != null  && i.city.ToLower() == args.ToLower()).ToList();
        }
        /// <summary>
        /// Same pattern as the city query, filtering on state without regard to case and dropping
        /// records with a null state.
        /// </summary>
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
            }).Where(i => i.id != App.id && i.gender != user.gender && i.state != null && i.state.ToLower() == args.ToLower()).ToList();
        }
        /// <summary>
        /// Filters on qualification without regard to case. The general advanced-search path calls
        /// it with the education field.
        /// </summary>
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
                }).Where(i => i.id != App.id && i.gender != user.gender && i.qualification != null && i.qualification.ToLower() == args.ToLower()).ToList();
        }

        /// <summary>
        /// Filters on language without regard to case, skipping records with no language.
        /// </summary>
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
                    }).Where(i => i.id != App.id && i.gender != user.gender && i.language != null && i.language.ToLower() == args.ToLower()).ToList();
        }

         /// <summary>
         /// Filters on mathFollowed without regard to case, skipping records where it is null.
         /// </summary>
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
                    }).Where(i => i.id != App.id && i.gender != user.gender && i.mathFollowed != null && i.mathFollowed.ToLower() == args.ToLower()).ToList();
        }

        /// <summary>
        /// Keeps users whose age string parses as an int within [lower, upper], both ends
        /// inclusive. Records whose age is missing or not numeric fail TryParse and are dropped.
        /// Note that the parameters are in the order upper, then lower.
        /// </summary>
        public async Task<List<Users>> getUsersByAge(string upper, string lower)
                {
            // The bounds are converted inside the filter, once per record. A non-numeric bound
            // throws only when a record with a parseable age is reached, and on an empty node it
            // never throws.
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
                    }).Where(i => i.id != App.id && i.gender != user.gender && int.TryParse(i.age, out int age) && 
                    (age >= Convert.ToInt32(lower)
                    && age <= Convert.ToInt32(upper))).ToList();
        }
        /// <summary>
        /// Filters on maritalStatus without regard to case. The value "Any" is matched literally,
        /// like any other string.
        /// </summary>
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
                    }).Where(i => i.id != App.id && i.gender != user.gender && i.maritalStatus != null && i.maritalStatus.ToLower() == args.ToLower()).ToList();
        }
        /// <summary>
        /// Matches users, other than the signed-in one and of the other gender, on any one of many
        /// fields equal to the term.
        /// </summary>
        public async Task<List<Users>> getUsersBySearch(string searchTerm)
        {
         

            // Only state and city are lower-cased on both sides. Every other field is compared
            // exactly as stored against the lower-cased term, so a stored "Single" does not match
            // the term "single". Because of the null-conditional operators, a missing state or
            // city simply fails to match.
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
            || i.bornOrReverted == searchTerm.ToLower()) && i.gender != user.gender))
            .ToList();
        }
        /// <summary>
        /// Filters on state and city without regard to case and on an exact age string, together
        /// with the usual self and gender rules. The language argument is not used in the filter.
        /// None of the methods shown here calls this overload.
        /// </summary>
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
                 && i.gender != user.gender).ToList();
        }

        /// <summary>
        /// Default list: every user except the signed-in one and those of the same gender.
        /// OnAppearing uses it before any search has run.
        /// </summary>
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
            }).Where(i => i.id != App.id && i.gender != user.gender).ToList();
        }



        /// <summary>
        /// Opens the detail page for the tapped row. SelectedItem is null when a selection is
        /// cleared, and that case is ignored.
        /// </summary>
        async void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                var item = e.SelectedItem as Users;
                // The page is pushed modally. Returning from it calls OnAppearing again, which
                // reloads the full list only if no search has run.
                await Navigation.PushModalAsync(new profileDetails(item));
            }
        }

        /// <summary>
        /// Loads the default list the first time the page appears, and on every later appearance
        /// until a search sets lastSearch.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // Once any search has stored a message, this block is skipped, so returning from a
            // modal page does not overwrite the search results.
            if (string.IsNullOrEmpty(lastSearch))
            {
                pbar1.IsRunning = true;
                pbar1.IsVisible = true;
                List<Users> list;
                try
                {
                    // Errors during the read are caught separately so that the spinner can be
                    // hidden and the method can return before touching the grid.
                    list = await getUsers();
                }
                catch (Exception)
                {
                    pbar1.IsRunning = false;
                    pbar1.IsVisible = false;
                    await DisplayAlert("Alert", "Error Occured", "Ok");
                    // Returns early, leaving matches and the grid as they were.
                    return;
                }

                // A fresh collection is bound, replacing whatever earlier load the grid held.
                matches = new ObservableCollection<Users>(list);

                gridView2.ItemsSource = matches;
                pbar1.IsRunning = false;
                pbar1.IsVisible = false;
            }

        }
        /// <summary>
        /// Opens the advanced-search page modally. The results come back through the
        /// "advancedSearch" message handled in the constructor.
        /// </summary>
        async void ImageButton_Clicked(System.Object sender, System.EventArgs e)
        {

            // The pushed page is a new instance on each tap.
            await Navigation.PushModalAsync(new adsearch());

        }

        /// <summary>
        /// Chat button inside a list row. The row's Users object is found through the button's
        /// BindingContext.
        /// </summary>
        async void ImageButton_Clicked_1(object sender, EventArgs e)
        {
            // The BindingContext of a templated row is its item, so this is the profile shown in
            // that row.
            var match = (sender as ImageButton).BindingContext as Users;
            // Arguments go in this order: the match's mail, then the signed-in user's mail, name
            // and picture URL, then the match's name and picture URL, then three empty strings.
            await Navigation.PushModalAsync(new msgMain(match.mailid,user.mailid,user.fullname,user.profileUrl,match.fullname,match.profileUrl,"","",""));

        }
    }
}
