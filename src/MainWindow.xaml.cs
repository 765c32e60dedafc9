/*
 * Drives a WPF stock-taking client through tabbed pages: login, scanner check, EAN lookup, editing
 * counted products, creating new products, a local list and missing products. Each page sends a
 * request through a ClassJSON object that carries the token taken from the stored login response.
 * PrepniStranku switches pages and pushes the previous tab onto a history list, and Nazad pops
 * that list. Two background threads run beside the UI: one reads a scale and pushes weights into
 * text boxes, and one checks for a newer version. Both reach controls only through
 * Dispatcher.Invoke. Products saved successfully are also recorded in the inventura object, which
 * the list page reads back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace JaldeRo {
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>

    public partial class MainWindow : Window {

        /// <summary>
        /// Local record of counted products. It is loaded in the constructor, added to after each
        /// successful save, finished on completion or logout, and its zoznam list is rendered by
        /// Zoznam_Loaded.
        /// </summary>
        ClassInventuraPersist inventura = new ClassInventuraPersist();
        /// <summary>
        /// Login response kept for the session. Every later request reads its token from here, so
        /// it stays null until the first login attempt.
        /// </summary>
        ClassJSON jsonLogin;
        /// <summary>
        /// Current scale connection. It is replaced on every reconnect and touched only from the
        /// scale thread.
        /// </summary>
        private ClassScale scale;
        private Thread scalesThread;
        private Thread newVersionThread;
        private string weight;
        /// <summary>
        /// Stack of tabs left by PrepniStranku. The last element is the page Nazad returns to.
        /// </summary>
        private List<TabItem> PrevTab = new List<TabItem>();

        /// <summary>
        /// Maps a selling method to the code sent as the "type" field. Loose (poured) items send
        /// "0" and piece items send "1".
        /// </summary>
        private Dictionary<string, string> EAN_Type = new Dictionary<string, string>() {
            { "rozlievane", "0"},
            { "kusove", "1" }
        };

        /// <summary>
        /// Opened by Download_MouseClick. Label_MouseClick opens only its scheme-and-host part.
        /// </summary>
        private string url_exe = "https://dev.bar-stock.example/JaldeRo.exe";
        private string url_ver = "https://bar-stock.example/version.txt";

        /// <summary>
        /// The controls must exist after InitializeComponent before anything is hidden, titled or
        /// focused. The scale connection starts here by calling the click handler directly with
        /// null arguments. The version check then runs on its own thread, so a slow download does
        /// not delay the window.
        /// </summary>
        public MainWindow() {
            InitializeComponent();
            KusovyHidden.Visibility = Visibility.Hidden;
            RozlievanyHidden.Visibility = Visibility.Hidden;

            // GetRunningVersion returns an empty string on failure, so the title then stays
            // unchanged.
            this.Title += this.GetRunningVersion();

            this.PripojitVahu_Click(null, null);
            inventura.Load();

            newVersionThread = new Thread(NewVersion);
            newVersionThread.Start();
            
            Login_textLogin.TextContent.Focus();
        }

        /// <summary>
        /// Stops both background threads so their loops or downloads do not outlive the window.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            scalesThread?.Abort();
            newVersionThread?.Abort();
        }

        /// <summary>
        /// Any exception while reading the assembly version yields an empty string instead of
        /// propagating.
        /// </summary>
        private string GetRunningVersion() {
            try {
                return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            } catch (Exception) { }
            return "";
        }

        /// <summary>
        /// Called from the scale thread. Each assignment is marshalled to the UI thread, and the
        /// same reading fills both the existing-product weight box and the new-product open-bottle
        /// box.
        /// </summary>
        public void ChangeWeightTextBox(string value) {
            this.Dispatcher.Invoke(() => Rozlievany_textVaha.Text = value);
            this.Dispatcher.Invoke(() => NovyRozlievany_textOtvorenaFlasa.Text = value);
        }

        /// <summary>
        /// Runs on scalesThread. It closes any previous scale before connecting a new one, then
        /// loops for as long as the scale reports active.
        /// </summary>
        private void ObsluhaVah() {
            scale?.Close();
            scale = new ClassScale();
            scale.AutoConnect();

            this.Dispatcher.Invoke(() => {
                // Green means connected and red means not. The weight boxes are read-only only
                // while a scale is active, so manual typing is possible without a scale.
                Start_buttonPripojitVahu.BIButton.Background = scale.IsActive ? Brushes.ForestGreen : Brushes.Firebrick;
                Rozlievany_textVaha.IsReadOnly = scale.IsActive;
                NovyRozlievany_textOtvorenaFlasa.IsReadOnly = scale.IsActive;
            });
            while (scale.IsActive) {
                // Each pass takes one reading and shows it. The button turns red whenever the
                // reading equals the scale's ERROR value, and green again on the next valid
                // reading.
                weight = scale.Weight();
                this.ChangeWeightTextBox(weight);

                this.Dispatcher.Invoke(() =>
                    Start_buttonPripojitVahu.BIButton.Background = (weight == scale?.ERROR) ? Brushes.Firebrick : Brushes.ForestGreen);
            }
        }

        /// <summary>
        /// Runs on newVersionThread. Any network or parse exception is swallowed, so a failed check
        /// simply shows no message.
        /// </summary>
        private void NewVersion() {
            string web_version;
            try {
                // This setting is process-wide and applies to every later WebClient request, not
                // only this download.
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                using (WebClient client = new WebClient()) {
                    web_version = Encoding.ASCII.GetString(client.DownloadData(url_ver)).Trim();
                    if (web_version != "Release " + this.GetRunningVersion() && web_version != this.GetRunningVersion()) {
                        this.Dispatcher.Invoke(() => {
                            Login_labelError.Content = "Na webe je k dispozícii nová verzia " + web_version;
                            // The notice reuses the login error label, which becomes clickable and
                            // opens the download.
                            Login_labelError.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.Download_MouseClick);
                        });
                    }
                }
            } catch (Exception) { }
        }

        /// <summary>
        /// Reads a hex RGB string. For example, "FF8000" gives 0xFF8000, so r = 255, g = 128 and b
        /// = 0. The byte casts keep only bits 16–23, 8–15 and 0–7, so any higher digits are
        /// ignored.
        /// </summary>
        public static Color GetColor(string line) {
            int hex = Convert.ToInt32(line, 16);
            byte r = (byte) (hex >> 16);
            byte g = (byte) ((hex >> 8) & 0xFF);
            byte b = (byte) (hex & 0xFF);
            return Color.FromRgb(r, g, b);
        }

        /// <summary>
        /// Any parse failure, such as "12.5", "?" or null, returns 0 instead of throwing. Callers
        /// therefore store 0 for unreadable counts or weights.
        /// </summary>
        public static int NumberInt(string text) {
            try {
                return Int32.Parse(text);
            } catch (Exception) {
                
            }
            return 0;
        }

        /// <summary>
        /// Parsing uses the current culture's decimal separator. Unparseable text gives 0.0f.
        /// </summary>
        public static float NumberFloat(string text) {
            try {
                return float.Parse(text);
            } catch (Exception)
            {

            }
            return 0.0f;
        }

        /// <summary>
        /// Writes the same message to every page's error label, so it is visible on whichever tab
        /// is active. An empty message clears them all.
        /// </summary>
        private void ShowError(string error) {
            Login_labelError.Content = error;
            Start_labelError.Content = error;
            Skener_labelError.Content = error;
            EAN_labelError.Content = error;
            Pridat_labelError.Content = error;
            Kusovy_labelError.Content = error;
            Rozlievany_labelError.Content = error;
            NovyKusovy_labelError.Content = error;
            NovyRozlievany_labelError.Content = error;
            Zoznam_labelError.Content = error;
            Finish_labelError.Content = error;
        }

        /// <summary>
        /// Records the current tab before switching so Nazad can return to it. Focus is queued at
        /// Background priority so it runs after the newly selected tab has been laid out.
        /// </summary>
        public void PrepniStranku(object NovaStranka, UIElement FocusedPrvok) {
            PrevTab.Add((TabItem)tabControl.SelectedItem);
            tabControl.SelectedItem = NovaStranka;
            FocusedPrvok.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() => FocusedPrvok.Focus()));
        }

        /// <summary>
        /// Success is judged only by a non-empty token in the response. Otherwise the password box
        /// is cleared and the error is shown with a prefix.
        /// </summary>
        private void Login_Click(object sender, RoutedEventArgs e) {
            jsonLogin = new ClassJSON();
            jsonLogin.method = "/api/auth/login";
            jsonLogin.input["user_id"] = Login_textLogin.Text;
            jsonLogin.input["password"] = new ClassHash().GetHashCode(Login_textHeslo.Text);
            jsonLogin.Send();
            // Shows any transport or server error first. If the login fails, the message below
            // overwrites it.
            ShowError(jsonLogin.Chyba());

            if (String.IsNullOrEmpty(jsonLogin.SafeOutput("token"))) {
                ShowError("Prihlasovacie údaje sú nesprávne ! " + jsonLogin.Chyba());
                Login_textHeslo.Text = "";
            } else {
                // The user name and inventory id from the response are copied into the header of
                // every page and into the start and finish pages.
                Start_textAPIID.Text = jsonLogin.SafeOutput("user_name");
                Start_textIDInvetury.Text = jsonLogin.SafeOutput("inv_id");
                Start_textBoxInfo.Text = Environment.NewLine + Environment.NewLine + "Novinky a aktuality" + Environment.NewLine + Environment.NewLine + jsonLogin.SafeOutput("news_message");
                // news_color must be a hex RGB string, because it goes through GetColor.
                Start_textBoxInfo.Foreground = new SolidColorBrush(GetColor(jsonLogin.SafeOutput("news_color")));

                SkenerLabel.API = jsonLogin.SafeOutput("user_name");
                SkenerLabel.Inventura = jsonLogin.SafeOutput("inv_id");
                EANLabel.API = jsonLogin.SafeOutput("user_name");
                EANLabel.Inventura = jsonLogin.SafeOutput("inv_id");
                PridatLabel.API = jsonLogin.SafeOutput("user_name");
                PridatLabel.Inventura = jsonLogin.SafeOutput("inv_id");
                KusovyLabel.API = jsonLogin.SafeOutput("user_name");
                KusovyLabel.Inventura = jsonLogin.SafeOutput("inv_id");
                RozlievanyLabel.API = jsonLogin.SafeOutput("user_name");
                RozlievanyLabel.Inventura = jsonLogin.SafeOutput("inv_id");
                NovyKusovyLabel.API = jsonLogin.SafeOutput("user_name");
                NovyKusovyLabel.Inventura = jsonLogin.SafeOutput("inv_id");
                NovyRozlievanyLabel.API = jsonLogin.SafeOutput("user_name");
                NovyRozlievanyLabel.Inventura = jsonLogin.SafeOutput("inv_id");
                ZoznamLabel.API = jsonLogin.SafeOutput("user_name");
                ZoznamLabel.Inventura = jsonLogin.SafeOutput("inv_id");
                FinishLabel.API = jsonLogin.SafeOutput("user_name");
                FinishLabel.Inventura = jsonLogin.SafeOutput("inv_id");

                Finish_textAPIID.Text = jsonLogin.SafeOutput("user_name");
                Finish_textIDInvetury.Text = jsonLogin.SafeOutput("inv_id");

                PrepniStranku(Start, Start_Invetury);
            }
        }

        /// <summary>
        /// Looks up the scanned EAN. A found product opens the page for its selling method with the
        /// quantity box focused. Any other outcome opens the Pridat page with the EAN prefilled, so
        /// the user can create the product.
        /// </summary>
        private void EAN_Click(object sender, RoutedEventArgs e) {
            ClassJSON jsonEAN = new ClassJSON();
            jsonEAN.method = "/api/product/get-by-ean";
            // If nobody has logged in yet, jsonLogin is null and the token sent is null.
            jsonEAN.token = jsonLogin?.SafeOutput("token");
            jsonEAN.input["ean"] = EAN_textEAN.Text;
            jsonEAN.Send();

            if (jsonEAN.method == "product_found") {
                // Only "rozlievane" and "kusove" are handled. Any other selling method leaves the
                // current page unchanged.
                switch (jsonEAN.SafeOutput("selling_method")) {
                    case "rozlievane": {
                        Rozlievany_textEAN.Text = EAN_textEAN.Text;
                        Rozlievany_textNazovProduktu.Text = jsonEAN.SafeOutput("name");
                        Rozlievany_textVaha.Text = jsonEAN.SafeOutput("open_weight");
                        Rozlievany_textPocet.Text = jsonEAN.SafeOutput("quantity_on_stock");
                        Rozlievany_textAlkohol.Text = jsonEAN.SafeOutput("alcohol_content");

                        PrepniStranku(Rozlievany, Rozlievany_textPocet.TextContent);
                    } break;
                    case "kusove": {
                        Kusovy_textEAN.Text = EAN_textEAN.Text;
                        Kusovy_textNazovProduktu.Text = jsonEAN.SafeOutput("name");
                        Kusovy_textVaha.Text = jsonEAN.SafeOutput("open_weight");
                        Kusovy_textPocet.Text = jsonEAN.SafeOutput("quantity_on_stock");
                        Kusovy_textAlkohol.Text = jsonEAN.SafeOutput("alcohol_content");

                        PrepniStranku(Kusovy, Kusovy_textPocet.TextContent);
                    } break;

                }
            } else {
                Pridat_textEAN.Text = EAN_textEAN.Text;

                PrepniStranku(Pridat, Pridat_textEAN.TextContent);
            }
        }

        /// <summary>
        /// Prepares a blank piece-product form carrying the scanned EAN, with alcohol and count set
        /// to "0".
        /// </summary>
        private void Pridat_NovyKusovy_Click(object sender, RoutedEventArgs e) {
            NovyKusovy_textEAN.Text = EAN_textEAN.Text;
            NovyKusovy_textNazovProduktu.Text = "";
            NovyKusovy_textVyrobca.Text = "";
            NovyKusovy_textAlkohol.Text = "0";
            NovyKusovy_textPocet.Text = "0";

            PrepniStranku(NovyKusovy, NovyKusovy_textNazovProduktu.TextContent);
        }

        /// <summary>
        /// Prepares a blank poured-product form. Weights and volume start as "?", which NumberInt
        /// later reads as 0, and the tolerance starts at "5".
        /// </summary>
        private void Pridat_NovyRozlievany_Click(object sender, RoutedEventArgs e) {
            NovyRozlievany_textEAN.Text = EAN_textEAN.Text;
            NovyRozlievany_textNazovProduktu.Text = "";
            NovyRozlievany_textVyrobca.Text = "";
            NovyRozlievany_textAlkohol.Text = "0";
            NovyRozlievany_textPlnaFlasa.Text = "?";
            NovyRozlievany_textPrazdnaFlasa.Text = "?";
            NovyRozlievany_textTolerancia.Text = "5";
            NovyRozlievany_textOtvorenaFlasa.Text = "?";
            NovyRozlievany_textPocetFlias.Text = "0";
            NovyRozlievany_textObjem.Text = "?";

            PrepniStranku(NovyRozlievany, NovyRozlievany_textNazovProduktu.TextContent);
        }

        private void Zoznam_Click(object sender, RoutedEventArgs e) {
            PrepniStranku(Zoznam, PLU1);
        }

        /// <summary>
        /// Finishes the local record before showing the finish page.
        /// </summary>
        private void DokoncitInventuru_Click(object sender, RoutedEventArgs e) {
            this.inventura.Finish();

            PrepniStranku(Finish, Finish_Odhlasit);
        }

        /// <summary>
        /// Does nothing when the history is empty. Otherwise it selects the last stored tab and
        /// removes it, without pushing the current one.
        /// </summary>
        private void Nazad_Click(object sender, RoutedEventArgs e) {
            // Pops the most recent tab.
            if (PrevTab.Count > 0) {
                this.tabControl.SelectedItem = PrevTab.Last();
                PrevTab.RemoveAt(PrevTab.Count - 1);
            }
        }

        /// <summary>
        /// Finishes the local record and discards the login response, so later requests no longer
        /// read the old token. History is cleared after the switch because PrepniStranku has just
        /// pushed the current tab, so Back cannot return into the ended session.
        /// </summary>
        private void Odhlasit_Click(object sender, RoutedEventArgs e) {
            this.inventura.Finish();

            this.jsonLogin = new ClassJSON();

            PrepniStranku(Login, Login_textLogin.TextContent);
            this.PrevTab.Clear();
        }

        private void Start_Click(object sender, RoutedEventArgs e) {
            PrepniStranku(EAN, EAN_textEAN.TextContent);
        }

        /// <summary>
        /// The button colour is cleared until the new scale thread sets it. The UI thread pauses
        /// before aborting the old thread and starting a fresh ObsluhaVah.
        /// </summary>
        private void PripojitVahu_Click(object sender, RoutedEventArgs e) {
            Start_buttonPripojitVahu.BIButton.Background = null;

            Thread.Sleep(700);
            scalesThread?.Abort();
            scalesThread = new Thread(ObsluhaVah);
            scalesThread.Start();
        }

        private void PripojitSkener_Click(object sender, RoutedEventArgs e) {
            PrepniStranku(Skener, Skener_textEAN.TextContent);
        }

        /// <summary>
        /// Treats the scanner test as passed when the text parses as an unsigned 64-bit number with
        /// at least 8 characters. For example, "12345678" turns the button green and returns to the
        /// start page, while "1234567", any letters, or more than 20 digits turn it red.
        /// </summary>
        private void ButtonBlue_GotFocus(object sender, RoutedEventArgs e) {
            bool valid = ulong.TryParse(Skener_textEAN.Text, out var _);
            valid = valid && Skener_textEAN.Text.Length >= 8;
            Start_buttonPripojitSkener.BIButton.Background = valid ? Brushes.ForestGreen : Brushes.Firebrick;

            if (valid)
                PrepniStranku(Start, Start_Invetury);
        }

        private void Skener_Click(object sender, RoutedEventArgs e) {
            PrepniStranku(Start, Start_Invetury);
        }

        /// <summary>
        /// Sends the counted quantity for a piece product. Only a "status" of "success" records it
        /// locally and returns to the EAN page. On failure the page stays open with the error
        /// shown.
        /// </summary>
        private void Kusovy_Click(object sender, RoutedEventArgs e) {
            ClassJSON jsonKusovy = new ClassJSON ();
            jsonKusovy.method = "/api/product/update";
            jsonKusovy.token = jsonLogin?.SafeOutput ("token");
            jsonKusovy.input ["ean"] = Kusovy_textEAN.Text;
            jsonKusovy.input ["full_pack"] = Kusovy_textPocet.Text;
            jsonKusovy.input ["type"] = EAN_Type ["kusove"];
            jsonKusovy.Send ();

            ShowError (jsonKusovy.Chyba ());
            if (jsonKusovy.SafeOutput("status") == "success") {
                // The weight and count are parsed with NumberInt, so a decimal weight such as
                // "350.5" is stored as 0.
                inventura.Add (false, Kusovy_textEAN.Text, Kusovy_textNazovProduktu.Text, NumberInt(Kusovy_textVaha.Text), NumberInt(Kusovy_textPocet.Text), NumberFloat(Kusovy_textAlkohol.Text));
                PrepniStranku (EAN, EAN_textEAN.TextContent);
            }
        }

        /// <summary>
        /// Creates a piece product. All weight and volume fields are sent as "0", because only the
        /// count matters for this type.
        /// </summary>
        private void NovyKusovy_Click(object sender, RoutedEventArgs e) {
            ClassJSON jsonNovy = new ClassJSON();
            jsonNovy.method = "/api/product/create";
            jsonNovy.token = jsonLogin?.SafeOutput("token");
            jsonNovy.input["name"] = NovyKusovy_textNazovProduktu.Text;
            jsonNovy.input["alcohol"] = NovyKusovy_textAlkohol.Text;
            jsonNovy.input["ean"] = NovyKusovy_textEAN.Text;
            jsonNovy.input["full_pack"] = NovyKusovy_textPocet.Text;
            jsonNovy.input["type"] = EAN_Type["kusove"];
            jsonNovy.input["brand"] = NovyKusovy_textVyrobca.Text;
            jsonNovy.input["volume"] = "0";
            jsonNovy.input["weight_full"] = "0";
            jsonNovy.input["weight_empty"] = "0";
            jsonNovy.input["weight_tolerance"] = "0";
            jsonNovy.input["weight"] = "0";
            jsonNovy.Send();

            ShowError(jsonNovy.Chyba());
            // Creation success is signalled by a different key, "create_product", than updates
            // use.
            if (jsonNovy.SafeOutput("create_product") == "success") {
                inventura.Add(false, NovyKusovy_textEAN.Text, NovyKusovy_textNazovProduktu.Text, 0, NumberInt(NovyKusovy_textPocet.Text), NumberFloat(NovyKusovy_textAlkohol.Text));
                PrepniStranku(EAN, EAN_textEAN.TextContent);
            }
        }

        /// <summary>
        /// Like Kusovy_Click, but it also sends the current weight box, which the scale thread may
        /// be filling.
        /// </summary>
        private void Rozlievany_Click(object sender, RoutedEventArgs e) {
            ClassJSON jsonRozlievany = new ClassJSON();
            jsonRozlievany.method = "/api/product/update";
            jsonRozlievany.token = jsonLogin?.SafeOutput("token");
            jsonRozlievany.input["ean"] = Rozlievany_textEAN.Text;
            jsonRozlievany.input["weight"] = Rozlievany_textVaha.Text;
            jsonRozlievany.input["full_pack"] = Rozlievany_textPocet.Text;
            jsonRozlievany.input["type"] = EAN_Type["rozlievane"];
            jsonRozlievany.Send();

            ShowError(jsonRozlievany.Chyba());
            if (jsonRozlievany.SafeOutput("status") == "success") {
                inventura.Add(true, Rozlievany_textEAN.Text, Rozlievany_textNazovProduktu.Text, NumberInt(Rozlievany_textVaha.Text), NumberInt(Rozlievany_textPocet.Text), NumberFloat(Rozlievany_textAlkohol.Text));
                PrepniStranku(EAN, EAN_textEAN.TextContent);
            }
        }

        /// <summary>
        /// Creates a poured product from the new-product form. Boxes still showing "?" are sent as
        /// "?".
        /// </summary>
        private void NovyRozlievany_Click(object sender, RoutedEventArgs e) {
            ClassJSON jsonNovy = new ClassJSON();
            jsonNovy.method = "/api/product/create";
            jsonNovy.token = jsonLogin?.SafeOutput("token");
            jsonNovy.input["name"] = NovyRozlievany_textNazovProduktu.Text;
            jsonNovy.input["alcohol"] = NovyRozlievany_textAlkohol.Text;
            jsonNovy.input["ean"] = NovyRozlievany_textEAN.Text;
            jsonNovy.input["full_pack"] = NovyRozlievany_textPocetFlias.Text;
            jsonNovy.input["type"] = EAN_Type["rozlievane"];
            jsonNovy.input["brand"] = NovyRozlievany_textVyrobca.Text;
            // "volume" is taken from the volume box and "weight" from the open-bottle weight box,
            // as Rozlievany_Click sends it. The server receives these exactly as given here.
            jsonNovy.input["volume"] = NovyRozlievany_textObjem.Text;
            jsonNovy.input["weight_full"] = NovyRozlievany_textPlnaFlasa.Text;
            jsonNovy.input["weight_empty"] = NovyRozlievany_textPrazdnaFlasa.Text;
            jsonNovy.input["weight_tolerance"] = NovyRozlievany_textTolerancia.Text;
            jsonNovy.input["weight"] = NovyRozlievany_textOtvorenaFlasa.Text;
            jsonNovy.Send();

            ShowError(jsonNovy.Chyba());
            if (jsonNovy.SafeOutput("create_product") == "success") {
                // The open-bottle weight is stored locally as the product's weight. A "?" there
                // becomes 0.
                inventura.Add(true, NovyRozlievany_textEAN.Text, NovyRozlievany_textNazovProduktu.Text, NumberInt(NovyRozlievany_textOtvorenaFlasa.Text), NumberInt(NovyRozlievany_textPocetFlias.Text), NumberFloat(NovyRozlievany_textAlkohol.Text));
                PrepniStranku(EAN, EAN_textEAN.TextContent);
            }
        }

        /// <summary>
        /// Rebuilds the list from the local record on each load. Each ticket is inserted at index
        /// 0, so the newest entry appears first.
        /// </summary>
        private void Zoznam_Loaded(object sender, RoutedEventArgs e) {
            // The counter starts at count % 2, so the last ticket, which ends up first in the
            // grid, always gets an even number and right alignment. For example, with 3 entries
            // the counter starts at 1, the tickets get 2, 3 and 4, and number 4 is shown first,
            // aligned right.
            int uniformGridCounter = inventura.zoznam.Count % 2;
            this.ZoznamGrid.Children.Clear();
            foreach (ClassZoznam plu in inventura.zoznam) {
                PLUTicket p = new PLUTicket() {
                    Name = "PLU" + (++uniformGridCounter).ToString("D"),
                    Padding = new Thickness(15),
                    Width = 400,
                    Height = 160,
                    HorizontalAlignment = (uniformGridCounter % 2) == 0 ? HorizontalAlignment.Right : HorizontalAlignment.Left
                };
                p.JeRozlievany = plu.Rozlievany;
                p.Nazov.Content = plu.Nazov;
                p.EAN.Content = plu.EAN;
                // The unit suffixes added here are removed again by PLUTicket_Click, which splits
                // on the first space.
                p.Vaha.Content = plu.Vaha.ToString() + " g";
                p.Kusy.Content = plu.Kusy.ToString() + " ks";
                p.AlkoholPercent = plu.AlkoholPercenta.ToString("0") + " %";
                p.Cas.Content = plu.Cas.ToString("HH:mm");
                p.Visibility = Visibility.Visible;
                p.Click += PLUTicket_Click;

                this.ZoznamGrid.Children.Insert(0, p);
            }
        }

        /// <summary>
        /// Reaches the ticket through the clicked button's parent grid. If that chain doesn't lead
        /// to a PLUTicket, nothing happens.
        /// </summary>
        private void PLUTicket_Click(object sender, RoutedEventArgs e) {
            PLUTicket p = ((sender as Button).Parent as Grid).Parent as PLUTicket;
            if (p != null) {
                if (p.JeRozlievany) {
                    Rozlievany_textEAN.Text = (string)p.EAN.Content;
                    Rozlievany_textNazovProduktu.Text = (string)p.Nazov.Content;
                    // Takes the text before the first space. For example, "350 g" becomes "350",
                    // which refills the edit form.
                    Rozlievany_textVaha.Text = ((string)p.Vaha.Content).Split(' ')[0];
                    Rozlievany_textPocet.Text = ((string)p.Kusy.Content).Split(' ')[0];
                    Rozlievany_textAlkohol.Text = p.AlkoholPercent.Split(' ')[0];

                    PrepniStranku(Rozlievany, Rozlievany_textPocet.TextContent);
                } else {
                    Kusovy_textEAN.Text = (string)p.EAN.Content;
                    Kusovy_textNazovProduktu.Text = (string)p.Nazov.Content;
                    Kusovy_textVaha.Text = ((string)p.Vaha.Content).Split(' ')[0];
                    Kusovy_textPocet.Text = ((string)p.Kusy.Content).Split(' ')[0];
                    Kusovy_textAlkohol.Text = p.AlkoholPercent.Split(' ')[0];

                    PrepniStranku(Kusovy, Kusovy_textPocet.TextContent);
                }
            }
        }

        /// <summary>
        /// The grid and label are cleared before the login check, so the previous list disappears
        /// even when nobody is logged in.
        /// </summary>
        private void ZoznamChybajuce_Loaded(object sender, RoutedEventArgs e) {
            ClassJSON jsonZoznamChybajuce = new ClassJSON();
            int uniformGridCounter = 0;
            this.ZoznamChybajuceGrid.Children.Clear();
            this.LabelChybajuce.Content = "";
            if (jsonLogin == null)
                return;
            jsonZoznamChybajuce.method = "/api/product/get-missing-products";
            jsonZoznamChybajuce.token = jsonLogin.SafeOutput("token");
            jsonZoznamChybajuce.Send();

            ShowError(jsonZoznamChybajuce.Chyba());
            // "total" is parsed with NumberInt, so a missing or non-numeric total shows nothing.
            if (NumberInt(jsonZoznamChybajuce.SafeOutput("total")) > 0) {
                this.LabelChybajuce.Content = "Chýbajúce produkty: " + jsonZoznamChybajuce.SafeOutput("total");
                foreach (Dictionary<string, string> outputRow in jsonZoznamChybajuce.outputList) {
                    EanNazov p = new EanNazov() {
                        Name = "EanNazov" + (++uniformGridCounter).ToString("D"),
                        Padding = new Thickness(5),
                        Visibility = Visibility.Visible,
                    };
                    p.Nazov.Content = outputRow["name"];
                    p.EAN.Content = "EAN: " + outputRow["ean"];
                    // Rows are inserted at the front, so they appear in reverse order of the
                    // response.
                    this.ZoznamChybajuceGrid.Children.Insert(0, p);

                    // The counter is incremented before the insert, so at most 201 entries are
                    // shown.
                    if (uniformGridCounter > 200)
                        break;
                }
            }
        }

        /// <summary>
        /// Opens only the scheme, host and port of the download address, because the path and query
        /// are removed from the string.
        /// </summary>
        private void Label_MouseClick(object sender, MouseButtonEventArgs e) {
            Uri uri = new Uri(url_exe);
            System.Diagnostics.Process.Start(uri.ToString().Replace(uri.PathAndQuery, ""));
        }

        private void Download_MouseClick(object sender, MouseButtonEventArgs e) {
            System.Diagnostics.Process.Start(url_exe);
        }

        private void Help_Click(object sender, RoutedEventArgs e) {
            System.Diagnostics.Process.Start(AppDomain.CurrentDomain.BaseDirectory + @"\Prirucka.pdf");
        }

        /// <summary>
        /// Runs when the button gains focus. It rewrites the EAN box character by character and
        /// then performs the lookup.
        /// </summary>
        private void Button_GotFocus(object sender, RoutedEventArgs e) {
            Dictionary<char, char> korekcia = new Dictionary<char, char> {
                { 'é', '0' },
                { '+', '1' },
                { 'ě', '2' }, { 'š', '3' }, { 'č', '4' }, { 'ř', '5' }, { 'ž', '6' }, { 'ý', '7' }, { 'á', '8' }, { 'í', '9' },
                { 'ľ', '2' }, { 'ť', '5' },
                { ')', '0' }, { '!', '1' }, { '@', '2' }, { '#', '3' }, { '$', '4' }, { '%', '5' }, { '^', '6' }, { '&', '7' }, {'*', '8'}, { '(', '9' }
            };

            string buf = string.Empty;
            string eanfix = this.EAN_textEAN.Text;
            for (int i = 0; i < eanfix.Length; i++) {
                char znak = eanfix[i];
                // Characters found in the table become their mapped digit, and all others pass
                // through unchanged. For example, "é+ě" becomes "012", while "590" stays "590".
                buf += (korekcia.ContainsKey(znak) ? korekcia[znak] : znak).ToString();
            }
            this.EAN_textEAN.Text = buf;

            this.EAN_Click(sender, e);
        }

        /// <summary>
        /// Scales the layout by the ratio of the new size to the previous one, multiplied onto the
        /// existing transform. For example, going from 800 to 1000 wide with M11 = 1 gives 1.25. A
        /// zero previous dimension, as on the first layout, keeps a factor of 1 for that axis.
        /// </summary>
        private void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e) {
            double scaleX = 1;
            double scaleY = 1;
            if (e.PreviousSize.Width != 0) {
                scaleX = e.NewSize.Width / e.PreviousSize.Width;
            }

            if (e.PreviousSize.Height != 0) {
                scaleY = e.NewSize.Height / e.PreviousSize.Height;
            }

            var myScaleTransform = new ScaleTransform(ResizeGrid.LayoutTransform.Value.M11 * scaleX,
                  ResizeGrid.LayoutTransform.Value.M22 * scaleY);
            ResizeGrid.LayoutTransform = myScaleTransform;
            ResizeGrid.UpdateLayout();
        }
    }
}
