/*
 * Decides whether a control type may be used under the current license text and shows a trial
 * notice when it may not. LICheck(FrameworkElement) is the entry point for controls. It passes
 * inside design tools, does a real check at most once per 60 seconds, and on failure shows the
 * notice at most once per 5 minutes. The private LICheck loads the shared License once after each
 * change to LicenseContent, then requires product id 1 and a package id that indexes packageInfo.
 * A type whose name appears in that package's list yields false. License.Load verifies an RSA
 * signature before it parses the fields.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Reflection;
using RalleLio.Silverlight.Utilities.Encrypt;
using System.ComponentModel;
using RalleLio.Silverlight.Controls;
using System.Windows.Browser;
using System.Windows.Controls.Primitives;
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace RalleLio.Silverlight.Utilities
{
    public static class Licensing
    {
        #region Members

        public static string LicenseContent
        {
            get { return licenseContent; }
            // Only text of 1 to 9999 characters is kept. Text found inside any exclude-list entry,
            // and any out-of-range text, is stored as empty. Reaching the end clears
            // isInitialized, so the next check reloads the license.
            set
            {
                if (value != null && value.Length > 0 && value.Length < 10000)
                {
                    if (!string.IsNullOrEmpty(value))
                    {
                        for (int i = 0; i < licenseExcludeList.Length; i++)
                        {
                            if (licenseExcludeList[i].Contains(value))
                            {
                                licenseContent = "";
                                return;
                            }
                        }
                    }
                    licenseContent = value;
                }
                else licenseContent = "";
                isInitialized = false;
            }
        }

        /// <summary>
        /// Set while the notice is being built and shown, so that a nested check cannot open a
        /// second one.
        /// </summary>
        private static bool isDemoDialogActive = false;
        /// <summary>
        /// Starting at MinValue makes the first control check a real one.
        /// </summary>
        private static DateTime dtLastCheck = DateTime.MinValue;
        /// <summary>
        /// Starting at the time of type initialization means no notice can appear during the first
        /// 5 minutes.
        /// </summary>
        private static DateTime dtLastDlgShow = DateTime.Now;
        /// <summary>
        /// Indexed by License.PackageId, with entry 0 empty. Each entry is a comma-separated list
        /// that is searched case-insensitively for the type name as a substring.
        /// </summary>
        private static string[] packageInfo = new string[]
        {
            "",
            "RibbonBar, Scheduler, OutlookPane, NavigationPane, TreeView, AutoCompleteEditor, BannerRotator, TabControl, GroupBox, ColorPicker",
            "RibbonBar, Scheduler, DataGrid, OutlookPane, NavigationPane, TreeView, TabControl",
            "RibbonBar, Scheduler, DataGrid, ChildWindow, ListBox, ComboBox, Slider, ColorPicker, ProgressBar, DateTimeEditor, AutoCompleteEditor, MaskEditor, DecimalEditor, CurrencyEditor, NumberEditor, PercentageEditor",
            "DataGrid, Scheduler, OutlookPane, NavigationPane, TreeView, AutoCompleteEditor, DateTimeEditor, MaskEditor, DecimalEditor, CurrencyEditor, NumberEditor, PercentageEditor, GroupBox",
            "DataGrid, OutlookPane, NavigationPane, TreeView, AutoCompleteEditor, GroupBox, RibbonBar"
        };
        private static string[] licenseExcludeList = new string[]
        {
            "REVOKED_LICENSE_KEY_PLACEHOLDER"
        };

        private static string licenseContent = "";
        private static bool isInitialized = false;

        #endregion Members

        #region Public Methods

        /// <summary>
        /// Every call counts toward hitCount. Once it passes 1000, each further call returns false
        /// without checking.
        /// </summary>
        public static bool ValidateLicense(Type controlType)
        {
            if (++hitCount > 1000)
            {
                return false;
            }
            bool isInExcludedSet;
            return LICheck(controlType, out isInExcludedSet);
        }

        public static bool LICheck(FrameworkElement control)
        {
            if (System.ComponentModel.DesignerProperties.IsInDesignTool)
            {
                return true;
            }
            // Inside the 60-second window every caller gets true, so only the first call in each
            // window, from whichever control makes it, is really checked.
            TimeSpan t1 = DateTime.Now - dtLastCheck;
            if (t1.TotalSeconds < 60)
            {
                return true;
            }
            dtLastCheck = DateTime.Now;

            Type type = control.GetType();

            bool isInExcludedSet = false;
            if (!LICheck(type, out isInExcludedSet))
            {
                t1 = DateTime.Now - dtLastDlgShow;

                if (!isDemoDialogActive && (t1.TotalMinutes >= 5))
                {
                    // "Controls" is shown when the failure came from a package-list match, and the
                    // type's own name is shown otherwise.
                    string name = isInExcludedSet ? "Controls" : type.Name;

                    isDemoDialogActive = true;
                    DisplayTrialMsg(name);
                    dtLastDlgShow = DateTime.Now;
                    isDemoDialogActive = false;
                }
                return false;
            }
            return true;
        }

        #endregion Public Methods

        #region Private Methods

        private static int hitCount = 0;

        /// <summary>
        /// A page address containing a fixed host string passes at once. Any exception while
        /// reading the address, such as having no HTML page, is swallowed and the remaining checks
        /// run.
        /// </summary>
        private static bool LICheck(Type type, out bool isInExcludedSet)
        {
            isInExcludedSet = false;

            try
            {
                string addr = HtmlPage.Document.DocumentUri.OriginalString.ToLower();
                if (addr.Contains("www.controlsuite.example"))
                {
                    return true;
                }
            }
            catch (Exception)
            {
            }

            // The public key is read from an embedded resource. Any failure leaves the key empty,
            // and Load is still called. isInitialized is set either way, so a failed load is not
            // retried until LicenseContent is set again.
            if (!isInitialized)
            {
                string publicKey = "";
                try
                {
                    string fileName = "RalleLio.Silverlight.Utilities.Licensing.keys.public.xml";

                    Stream input;

                    var assembly = Assembly.GetExecutingAssembly();

                    input = assembly.GetManifestResourceStream(fileName);

                    StreamReader sr = new StreamReader(input);
                    publicKey = sr.ReadToEnd();

                    sr.Close();
                    input.Close();
                }
                catch (Exception)
                {
                }
                license.Load(licenseContent, publicKey);
                isInitialized = true;
            }

            // IsValid is true only when Load parsed every field after a good signature.
            if (!license.IsValid || license.ProductId != 1)
            {
                return false;
            }

            if (license.PackageId < 0 || license.PackageId >= packageInfo.Length)
            {
                return false;
            }
            // Package 0 maps to an empty list, so no type name matches and every type passes. For
            // other packages, a type called "TreeView" matches the list text and returns false
            // with isInExcludedSet set.
            string ctrls = packageInfo[license.PackageId].ToLower();
            if (ctrls.Contains(type.Name.ToLower()))
            {
                isInExcludedSet = true;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds a modal-looking notice. A 4096×4096 canvas, half-transparent (alpha 128), sits in
        /// a Popup behind a Window. The Window holds a grid with the message spanning rows 0–1 and
        /// a Close button in the 40-px row 2. If opening the popup or the window throws, a plain
        /// MessageBox is shown instead.
        /// </summary>
        private static void DisplayTrialMsg(string controlName)
        {
            if (System.ComponentModel.DesignerProperties.IsInDesignTool)
            {
                return;
            }

            Grid g = new Grid();
            Canvas dimCanv = new Canvas();

            g.RowDefinitions.Add(new RowDefinition());
            g.RowDefinitions.Add(new RowDefinition());

            g.RowDefinitions.Add(new RowDefinition());

            g.RowDefinitions[2].Height = new GridLength(40);

            Button b = new Button();
            b.Content = "Close";
            b.Opacity = 0.5;
            g.Children.Add(b);

            b.SetValue(Grid.RowProperty, 2);
            b.Margin = new Thickness(5, 0, 10, 10);
            b.Height = 22;
            b.Width = 40;
            b.HorizontalAlignment = HorizontalAlignment.Right;

            Popup p = new Popup();

            SolidColorBrush cb = new SolidColorBrush(Color.FromArgb(128, 0, 74, 127));
            dimCanv.Background = cb;

            g.Width = 350;
            g.Height = 200;

            TextBlock tb = new TextBlock();
            tb.Text = string.Format("You are using an Evaluation version of RalleLio {0} for Silverlight.\n\nThe EULA allows you to use this version of the software only for pre-purchase evaluation purposes.\n\nYou can obtain a license at:\nwww.controlsuite.example", controlName);
            tb.FontSize = 11;
            tb.TextWrapping = TextWrapping.Wrap;
            tb.HorizontalAlignment = HorizontalAlignment.Right;
            tb.Foreground = new SolidColorBrush(Colors.Black);
            tb.Margin = new Thickness(0, 25, 25, 10);

            g.Children.Add(tb);
            tb.SetValue(Grid.RowProperty, 0);
            tb.SetValue(Grid.RowSpanProperty, 2);

            dimCanv.Width = dimCanv.Height = 4096;

            p.Child = dimCanv;

            RalleLio.Silverlight.Controls.Window w = new RalleLio.Silverlight.Controls.Window();
            w.MinimizeButtonVisibility = Visibility.Collapsed;
            w.MaximizeButtonVisibility = Visibility.Collapsed;

            dimCanv.Children.Add(w);

            w.Width = 380;
            w.Height = 230;
            w.Content = g;

            w.Header = "RalleLio Silverlight Controls - Trial License";
            w.WindowStartupLocation = RalleLio.Silverlight.Controls.WindowStartupLocation.CenterScreen;
            w.HorizontalContentAlignment = HorizontalAlignment.Center;
            w.VerticalContentAlignment = VerticalAlignment.Center;

            // The Close button only hides the window. The popup with its dimming canvas is closed
            // when the window raises Close.
            w.Close += new EventHandler(
                delegate(object sender, EventArgs e)
                {
                    p.IsOpen = false;
                });

            b.Click += new RoutedEventHandler(
                delegate(object sender, RoutedEventArgs e)
                {
                    w.Hide();
                });

            try
            {
                p.IsOpen = true;
                w.Show();
            }
            catch (Exception)
            {
                MessageBox.Show("You are using an Evaluation version of RalleLio Controls for Silverlight.\n\nThe EULA allows you to use this version of the software only for pre-purchase evaluation purposes.\n\nYou can obtain a license at:\nwww.controlsuite.example", "RalleLio Silverlight Controls - Trial License", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// One License is shared by all checks and is loaded lazily by the private LICheck.
        /// </summary>
        private static License license = new License();

        #endregion Private Methods
    }

    /// <summary>
    /// Holds the fields parsed from a verified license text. ProductId stays -1 until parsing
    /// succeeds, and IsValid keys off that.
    /// </summary>
    class License
    {
        #region Properties

        public int ProductId { get; private set; }
        public int PackageId { get; private set; }
        public DateTime DateIssued { get; private set; }
        public string Key { get; private set; }
        public bool IsValid { get { return (ProductId != -1); } }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Resets every field first, so any early return or swallowed exception leaves IsValid
        /// false. The content is "payload|signature" with a Base64 signature. The signature is
        /// checked with SHA-1 over the UTF-8 bytes of GenMask(payload). After that, the payload
        /// must split on 'g' into exactly four parts: product id, package id, issue ticks and key.
        /// </summary>
        public void Load(string content, string publicKey)
        {
            ProductId = -1;
            PackageId = -1;
            DateIssued = DateTime.UtcNow;
            Key = "";

            try
            {
                string[] items = content.Split(new char[] { '|' });
                if (items.Length < 2)
                {
                    return;
                }
                string license = items[0];
                string signature = items[1];

                UTF8Encoding encoder = new UTF8Encoding();
                byte[] dataToVerify = encoder.GetBytes(GenMask(license));
                byte[] signedData = Convert.FromBase64String(signature);

                SHA1Managed hasher = new SHA1Managed();
                RsaManaged rsa = new RsaManaged();
                rsa.FromXmlString(publicKey);
                bool flg = rsa.ValidateSignature(dataToVerify, hasher, signedData);
                if (!flg)
                {
                    return;
                }

                string[] parts = license.Split(new char[] { 'g' });
                if (parts.Length != 4)
                {
                    return;
                }
                int productId = -1;
                if (!int.TryParse(parts[0], out productId))
                {
                    return;
                }
                int packageId = -1;
                if (!int.TryParse(parts[1], out packageId))
                {
                    return;
                }
                long dtTicks = -1;
                if (!long.TryParse(parts[2], out dtTicks))
                {
                    return;
                }
                DateTime value = DateTime.MinValue;
                // The ticks are added to DateTime.MinValue. Ticks that are negative or out of
                // range throw, and the catch below leaves the license invalid.
                DateIssued = value.AddTicks(dtTicks);
                Key = parts[3];

                // The ids are assigned last, so IsValid becomes true only after every field has
                // parsed.
                ProductId = productId;
                PackageId = packageId;
            }
            catch (Exception)
            {
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Packs the low byte of each character into 8-byte groups, with the first character of a
        /// group in the lowest byte, and XORs each full group into the mask. A trailing group
        /// shorter than 8 characters is discarded, so a 2-character input returns "0". The result
        /// is the decimal text of the 64-bit mask.
        /// </summary>
        private string GenMask(string signature)
        {
            ulong mask = 0L;

            ulong temp = 0L;
            int maskByteCount = 0;
            for (int i = 0; i < signature.Length; i++)
            {
                ulong val = (byte)signature[i];
                val <<= (maskByteCount << 3);
                temp |= val;
                if (++maskByteCount == 8)
                {
                    mask ^= temp;
                    temp = 0;
                    maskByteCount = 0;
                }
            }
            return mask.ToString();
        }

        #endregion Private Methods
    }
}
