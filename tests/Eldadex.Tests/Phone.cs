/*
 * Runs the app in-process for UI tests against a local HTTP server. The static constructor picks a
 * loopback port, starts the server and points the app's endpoint environment variables at it. Each
 * test instance empties the database and gets a fresh home folder. Tests write data with Put or
 * Seed over HTTP, read it back directly from the server, launch the app, and reach into the
 * Xamarin.Forms element tree through helpers that post their work to the main looper with Run.
 * WaitFor polls a condition until it holds or 20 seconds pass, and Dispose quits the looper and
 * fails the test on any new crash.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Launcher = Android.App.Launcher;
using Android.OS;
using Eldadex.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Eldadex.Tests
{
    /// <summary>
    /// Drives the app as a person would: launches it through splashActivity on the Android stand-in, against the
    /// cloud stand-in server that the first use starts on a free loopback port; taps, types and waits on the main thread.
    /// </summary>
    public abstract class Phone : IDisposable
    {
        /// <summary>
        /// One client shared by every Put call of every test.
        /// </summary>
        static readonly HttpClient http = new HttpClient();
        protected static readonly CloudServer Server;
        protected static readonly string Url;
        /// <summary>
        /// The process id keeps concurrent test processes apart; this folder holds the server's
        /// data.json, each phone's home folder and the picked files.
        /// </summary>
        protected static readonly string Work = Path.Combine(Path.GetTempPath(), "eldadex-tests-" + Environment.ProcessId);
        /// <summary>
        /// Index into Launcher.Seen taken at the last Launch, so Seen lists only events from that
        /// launch on.
        /// </summary>
        int seenFrom;
        /// <summary>
        /// Starts at the number of crashes already recorded, so Dispose reports only crashes that
        /// happened after this instance was made.
        /// </summary>
        int crashesFrom = Launcher.Crashes.Length;

        static Phone()
        {
            // Port 0 lets the OS choose a free port; the listener is stopped straight away so the
            // server can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Directory.CreateDirectory(Work);
            Server = new CloudServer(port, Path.Combine(Work, "data.json"));
            Server.Start();
            Url = "http://127.0.0.1:" + port + "/";
            Environment.SetEnvironmentVariable("FIREBASE_URL", Url);
            Environment.SetEnvironmentVariable("SMS_URL", Url + "send/");
            Environment.SetEnvironmentVariable("FIREBASE_STORAGE_URL", Url.TrimEnd('/'));
        }

        protected Phone()
        {
            // A path of "" targets Url + ".json", the root, so writing an empty object wipes
            // everything a previous test stored.
            Put("", new JObject());
            // Clears picker and speech values that an earlier test may have set.
            Environment.SetEnvironmentVariable("PICK_FILE", null);
            Environment.SetEnvironmentVariable("SPEECH_TEXT", null);
            // No app is running yet and crashesFrom equals the current crash count, so the Dispose
            // inside OtherPhone passes here.
            OtherPhone();
        }

        /// <summary>Ends the app and moves to another phone: a new home folder, with no saved sign-in.</summary>
        protected void OtherPhone()
        {
            // Ends the old phone's app and checks its crashes before HOME changes under it.
            Dispose();
            var home = Path.Combine(Work, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            // On .NET for Unix the Personal folder resolves to HOME, so SavedSignIn now points
            // into an empty folder and no sign-in is saved.
            Environment.SetEnvironmentVariable("HOME", home);
        }

        /// <summary>Ends the app; an exception that escaped on its main thread fails the test.</summary>
        public void Dispose()
        {
            if (Launcher.IsRunning)
                Looper.MainLooper.Quit();
            var crashes = Launcher.Crashes.Skip(crashesFrom).ToArray();
            // Advancing the mark stops a second Dispose, such as OtherPhone followed by xUnit's
            // own, from reporting the same crashes twice.
            crashesFrom += crashes.Length;
            Assert.True(crashes.Length == 0, "the app crashed: " + string.Join(" | ", crashes.Select(c => c.ToString())));
        }

        /// <summary>
        /// The Create option makes the folder if needed; Launch writes this file and a successful
        /// sign-in is expected to leave it holding "eldadex_978[id[name]".
        /// </summary>
        protected static string SavedSignIn => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create), "eldadex_978.txt");

        protected static Users User(string id, string name, string gender, string city = "Pune", string age = "30")
        {
            return new Users
            {
                id = id, fullname = name, gender = gender, mailid = id + "@mail.example", password = "pw" + id, isActivated = "true",
                profileUrl = gender == "Male" ? "mprf.png" : "fprf.png", city = city, state = "Kerala", age = age, contact1 = "90000" + id,
                pincode = "68000" + id, maritalStatus = "Unmarried", language = "Malayalam", mathFollowed = "Shafi", qualification = "BSc", future1 = "", future2 = "Shia"
            };
        }

        /// <summary>The file the next file picker shows as picked.</summary>
        protected static string PickFile(string name, string text)
        {
            // The file lands in the shared Work folder, so a later call with the same name
            // overwrites it.
            var path = Path.Combine(Work, name);
            File.WriteAllText(path, text);
            Environment.SetEnvironmentVariable("PICK_FILE", path);
            return path;
        }

        protected static void Put(string path, object value)
        {
            // A string is sent as raw JSON, so Put(path, "null") writes JSON null, which the tests
            // use to remove a record; any other value goes through Json.NET.
            var json = value is string text ? text : JsonConvert.SerializeObject(value);
            http.PutAsync(Url + path + ".json", new StringContent(json, Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
        }

        protected static void Seed(params Users[] users)
        {
            // Replaces the whole Users node, keyed "k" + id, so user 1 lives at Users/k1, which
            // tests address directly. Duplicate ids make ToDictionary throw.
            Put("Users", users.ToDictionary(u => "k" + u.id, u => u));
        }

        /// <summary>
        /// Reads the server's data directly, without going through HTTP.
        /// </summary>
        protected static JToken Db(string path) => Server.Read(path);

        /// <summary>
        /// Gives the child objects under the path, or nothing when the path is missing or not an
        /// object; a child that is not an object makes the cast throw.
        /// </summary>
        protected static IEnumerable<JObject> Records(string path) => (Db(path) as JObject)?.Properties().Select(p => (JObject)p.Value) ?? Enumerable.Empty<JObject>();

        /// <summary>Taps the app's icon; with a user id the app starts with that user's saved sign-in.</summary>
        protected void Launch(string signedIn = null)
        {
            // Three parts joined by '[': a fixed tag, the user id, and the literal "name" in place
            // of the user's name.
            if (signedIn != null)
                File.WriteAllText(SavedSignIn, "eldadex_978[" + signedIn + "[name");
            // Taken before Start, so events from the new launch fall after the mark.
            seenFrom = Launcher.Seen.Length;
            Launcher.Start(typeof(Eldadex.Droid.splashActivity));
            // Waits until the app has set a main page and reported at least one "page:" event.
            WaitFor(() => Application.Current?.MainPage != null && Seen.Any(s => s.StartsWith("page:")), "the first page");
        }

        /// <summary>Signs in through the welcome page's sheet, as a seeded user, and waits for the home dashboard.</summary>
        protected homePage SignIn(string id)
        {
            Launch();
            var page = WaitPage<MainPage>();
            Click(page, "Sign In");
            var sheet = Find<CustomBottomSheet>(page);
            Type(sheet, "phone", id + "@mail.example");
            Type(sheet, "PasswordEntry", "pw" + id);
            Click(sheet, "Login");
            var home = WaitPage<homePage>();
            // The dashboard fills txt1 only after it has loaded the user, so waiting on it means
            // later steps see a loaded home page.
            WaitFor(() => !string.IsNullOrEmpty(Named<Label>(home, "txt1").Text), "the dashboard");
            return home;
        }

        /// <summary>Android's back button on a page shown over the main page.</summary>
        protected static void Back() => Run(() => Application.Current.MainPage.Navigation.PopModalAsync());

        /// <summary>
        /// Gives a remote image's URI as a string and a file image's file name; any other source
        /// gives null.
        /// </summary>
        protected static string Source(Image image) => Run(() => image.Source is UriImageSource uri ? uri.Uri.ToString() : (image.Source as FileImageSource)?.File);

        /// <summary>What the person saw since the launch: pages, alerts, notifications, share sheets, links.</summary>
        protected string[] Seen => Launcher.Seen.Skip(seenFrom).ToArray();

        protected static T Run<T>(Func<T> action)
        {
            // Runs inline on the main thread itself, because posting and then waiting there would
            // block the thread that has to run the post.
            if (Thread.CurrentThread == Looper.MainLooper.Thread)
                return action();
            var done = new ManualResetEventSlim();
            T result = default;
            Exception error = null;
            // Post returns false once the looper has quit.
            if (!new Handler(Looper.MainLooper).Post(() =>
            {
                // The exception is caught and rethrown on the caller's thread, so the test fails
                // instead of the app's main thread crashing.
                try { result = action(); }
                catch (Exception e) { error = e; }
                done.Set();
            }))
                throw new InvalidOperationException("the app has ended");
            // On timeout the posted action may still run later.
            if (!done.Wait(TimeSpan.FromSeconds(20)))
                throw new TimeoutException("the main thread did not answer");
            if (error != null)
                throw new InvalidOperationException("on the main thread: " + error.Message, error);
            return result;
        }

        /// <summary>
        /// The void form returns a dummy true so it can reuse the generic path.
        /// </summary>
        protected static void Run(Action action) => Run(() => { action(); return true; });

        protected void WaitFor(Func<bool> condition, string what)
        {
            var until = DateTime.UtcNow.AddSeconds(20);
            // Short-circuit: the condition is posted only while the app runs, never to a looper
            // that has quit.
            while (!(Launcher.IsRunning && Run(condition)))
            {
                // The deadline is checked before the running check, so a timeout message carries
                // everything seen and every crash.
                Assert.True(DateTime.UtcNow < until, "waited in vain for " + what + "; seen: " + string.Join(" | ", Seen) + "; crashes: " + string.Join(" | ", Launcher.Crashes.Select(c => c.Message)));
                Assert.True(Launcher.IsRunning, "the app ended while waiting for " + what);
                Thread.Sleep(50);
            }
        }

        protected static void WaitEnded()
        {
            var until = DateTime.UtcNow.AddSeconds(20);
            // Polls every 50 ms for up to 20 seconds.
            while (Launcher.IsRunning && DateTime.UtcNow < until)
                Thread.Sleep(50);
            Assert.False(Launcher.IsRunning, "the app did not end");
        }

        /// <summary>
        /// Matches a substring of any event since the launch, so text seen once satisfies every
        /// later wait for it.
        /// </summary>
        protected void WaitSeen(string text) => WaitFor(() => Seen.Any(s => s.Contains(text)), "\"" + text + "\"");

        /// <summary>Does the action with the phone cut off from the cloud (the server stopped), and with a text waits
        /// for the alert that the failed request brings.</summary>
        protected void Offline(Action action, string alert = "\"Alert\": Error Occured")
        {
            // Only events after this mark can satisfy the alert wait, not an identical alert seen
            // earlier.
            var before = Seen.Length;
            Server.Stop();
            try
            {
                action();
                // Passing null skips the wait. The default text matches the app's error alert.
                if (alert != null)
                    WaitFor(() => Seen.Skip(before).Any(s => s.Contains(alert)), alert);
            }
            finally
            {
                // Restarts the server even when the action or the wait throws, so later steps and
                // tests have the cloud again.
                Server.Start();
            }
        }

        /// <summary>The page in view: the top modal page, or the main page's shown page.</summary>
        protected static Page Top => Run(() =>
        {
            // Unwraps containers until a plain page is left: a FlyoutPage gives its Detail, and a
            // container such as a NavigationPage gives its CurrentPage.
            var page = Application.Current.MainPage.Navigation.ModalStack.LastOrDefault() ?? Application.Current.MainPage;
            while (true)
            {
                if (page is FlyoutPage flyout)
                    page = flyout.Detail;
                else if (page is IPageContainer<Page> container && container.CurrentPage != null)
                    page = container.CurrentPage;
                else
                    return page;
            }
        });

        protected T WaitPage<T>() where T : Page
        {
            WaitFor(() => Top is T, typeof(T).Name);
            return (T)Top;
        }

        /// <summary>
        /// Lazy depth-first walk, root before children, over logical children; callers enumerate it
        /// inside Run so the tree is read on the main thread.
        /// </summary>
        protected static IEnumerable<Element> All(Element root)
        {
            yield return root;
            foreach (var child in ((IElementController)root).LogicalChildren)
                foreach (var element in All(child))
                    yield return element;
        }

        protected static T Find<T>(Element root, Func<T, bool> match = null) where T : Element
        {
            // Returns the first match in that walk. When nothing matches, Run gives null and the
            // ?? throws, naming the type and the root.
            return Run(() => All(root).OfType<T>().FirstOrDefault(e => match == null || match(e)))
                ?? throw new InvalidOperationException("no " + typeof(T).Name + " found in " + root.GetType().Name);
        }

        /// <summary>
        /// Searches each element's name scope for the name; First throws when no element of type T
        /// has it.
        /// </summary>
        protected static T Named<T>(Element root, string name) where T : Element => Run(() => All(root).Select(e => e.FindByName(name)).OfType<T>().First());

        /// <summary>
        /// InputView covers both Entry and Editor.
        /// </summary>
        protected static void Type(Element root, string name, string text) => Run(() => Named<InputView>(root, name).Text = text);

        /// <summary>
        /// Matches on exact button text and fires the click as a real tap would; with duplicate
        /// texts, the first in walk order wins.
        /// </summary>
        protected static void Click(Element root, string text) => Run(() => ((IButtonController)Find<Button>(root, b => b.Text == text)).SendClicked());

        /// <summary>
        /// Matches on the file name of the image, e.g. "rt3.png" for the My Interests icon.
        /// </summary>
        protected static void ClickImage(Element root, string source) => Run(() => ((IButtonController)Find<ImageButton>(root, b => (b.Source as FileImageSource)?.File == source)).SendClicked());

        /// <summary>
        /// Fires the view's first tap recognizer; First throws when the view has none.
        /// </summary>
        protected static void Tap(View view) => Run(() => view.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view));

        /// <summary>The rows a list shows, as the screen builds them from its template.</summary>
        protected static List<Cell> Rows(ListView list) => Run(() => ((ITemplatedItemsView<Cell>)list).TemplatedItems.ToList());

        /// <summary>
        /// An unset ItemsSource gives an empty list; an item that is not a T makes Cast throw.
        /// </summary>
        protected static List<T> Items<T>(ListView list) => Run(() => list.ItemsSource?.Cast<T>().ToList() ?? new List<T>());
    }
}
