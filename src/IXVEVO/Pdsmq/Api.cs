using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using IXVEVO.PdsmqManaged.Extra.Collection;
using IXVEVO.PdsmqOldManaged.Core.Client;
using IXVEVO.PdsmqOldManaged.Core.Logging;
using IXVEVO.PdsmqOldManaged.Core.RestApi;
using IXVEVO.PdsmqOldManaged.Core.Utils;
using IXVEVO.PdsmqOldManaged.Extra.Collection;
using IXVEVO.PdsmqOldManaged.Extra.Eventing;
using IXVEVO.PdsmqOldManaged.Extra.Eventing.EventingActors;
using IXVEVO.PdsmqOldManaged.Extra.Eventing.EventingObjects;
using IXVEVO.PdsmqOldManaged.Extra.Eventing.EventingTasks;
using static IXVEVO.PdsmqOldManaged.Extra.Eventing.SessionTracker;
using IXVEVO.PdsmqOldManaged.Extra.Tracking;

namespace IXVEVO.Pdsmq
{
    /// <summary>
    ///     Contains all the functions provided for the metrics library for native Windows apps.
    /// </summary>
    public static class Api
    {
        #region Constants

        /// <summary>
        ///     The settings key name used for getting/setting whether or not the user has opted in for allowing software analytic
        ///     data. For example, to call "GetUserOptInAsync", you supply:
        ///     <code>settings.GetValueAsync&lt;bool&gt;(Api.KeyUserOptIn)</code>
        ///     To call "SetUserOptInAsync", you supply:
        ///     <code>settings.SetValueAsync(Api.KeyUserOptIn, userHasOptedIn)</code>
        /// </summary>
        public const string KeyUserOptIn = "UserOptIn";

        #endregion // Constants

        #region Private Constants

        /// <summary>
        /// ECMAScript mode limits \w to [a-zA-Z0-9_] and \d to [0-9]. Patterns built with this set
        /// reject non-ASCII letters and digits. Without IgnoreCase, [a-z] and [a-f] classes here
        /// accept lowercase only.
        /// </summary>
        private const RegexOptions RegexOpts =
            RegexOptions.Compiled |
            RegexOptions.ECMAScript;
        /// <summary>
        /// With IgnoreCase, [a-z] classes also match uppercase. .NET allows only IgnoreCase,
        /// Multiline and Compiled alongside ECMAScript, so no other option can be added to either
        /// set.
        /// </summary>
        private const RegexOptions RegexOptsIgnoreCase =
            RegexOptions.IgnoreCase |
            RegexOptions.Compiled |
            RegexOptions.ECMAScript;

        private const string ErrTypeException = "Exception";
        private const string ErrTypeUnkException = "Unknown exception";
        private const string ErrTypeValidation = "Validation failed";

        private const string DetailsUnavailable = "???";

        #endregion // Private Constants

        #region Private Variables

        private static readonly LogHelper Log = new LogHelper(typeof(Api).FullName);

        private static string _globalContext;

        #endregion Private Variables

        #region Private Regular Expressions

        /// <summary>
        /// The first and last characters must be neither control characters nor space; spaces are
        /// allowed only inside. For example, "My App" matches, but " My App" and "My App " do not.
        /// The name must be at least one character.
        /// </summary>
        private static readonly Regex RegexAppName = new Regex(@"^[^\x00-\x20\x80-\x9f]([^\x00-\x1f\x80-\x9f]*[^\x00-\x20\x80-\x9f])?$", RegexOptsIgnoreCase);
        /// <summary>
        /// A BIID is either the literal "unknown" or exactly 64 lowercase hex characters. Uppercase
        /// hex fails because RegexOpts has no IgnoreCase.
        /// </summary>
        private static readonly Regex RegexBiid = new Regex(@"^(unknown|[a-f0-9]{64})$", RegexOpts);
        /// <summary>
        /// This is the same shape as RegexAppName, but wrapped in ")?" so that an empty string also
        /// matches. A required campaign name can therefore be "" but not null.
        /// </summary>
        private static readonly Regex RegexCampaignName = new Regex(@"^([^\x00-\x20\x80-\x9f]([^\x00-\x1f\x80-\x9f]*[^\x00-\x20\x80-\x9f])?)?$", RegexOptsIgnoreCase);
        /// <summary>
        /// Like the campaign name pattern, an empty product name matches; only null fails the
        /// required check.
        /// </summary>
        private static readonly Regex RegexCampaignProductName = new Regex(@"^([^\x00-\x20\x80-\x9f]([^\x00-\x1f\x80-\x9f]*[^\x00-\x20\x80-\x9f])?)?$", RegexOptsIgnoreCase);
        /// <summary>
        /// Like the campaign name pattern, an empty variant matches; only null fails the required
        /// check.
        /// </summary>
        private static readonly Regex RegexCampaignVariant = new Regex(@"^([^\x00-\x20\x80-\x9f]([^\x00-\x1f\x80-\x9f]*[^\x00-\x20\x80-\x9f])?)?$", RegexOptsIgnoreCase);
        /// <summary>
        /// Lowercase ASCII letters only, with at least one. The code name is built into the form
        /// and report keys, which is why underscores and digits are excluded.
        /// </summary>
        private static readonly Regex RegexCodeName = new Regex(@"^[a-z]+$", RegexOpts);
        /// <summary>
        /// A control name must start and end with a letter or digit. Hyphens and underscores are
        /// allowed only inside. For example, "btn-ok_2" matches, but "-ok" and "ok_" do not.
        /// </summary>
        private static readonly Regex RegexControlName = new Regex(@"^[a-z0-9]([-\w]*[a-z0-9])?$", RegexOptsIgnoreCase);
        /// <summary>
        /// The length must be 1 to 128 characters. C0 and C1 control characters are excluded, but
        /// spaces are allowed anywhere.
        /// </summary>
        private static readonly Regex RegexGlobalContext = new Regex(@"^[^\x00-\x1f\x80-\x9f]{1,128}$", RegexOptsIgnoreCase);
        /// <summary>
        /// A flow is an identifier with no leading or trailing underscore, or an empty string.
        /// Empty and null flows both leave the ".flow" segment out of the panel.
        /// </summary>
        private static readonly Regex RegexFlow = new Regex(@"^([a-z0-9](\w*[a-z0-9])?)?$", RegexOptsIgnoreCase);
        /// <summary>
        /// This is one or two lowercase words joined by a single underscore, such as "signup" or
        /// "sign_up". "sign_up_now" fails.
        /// </summary>
        private static readonly Regex RegexFormName = new Regex(@"^[a-z]+(_[a-z]+)?$", RegexOpts);
        private static readonly Regex RegexInstallerName = new Regex(@"^[^\x00-\x1f""*/:<>?\\|\x7f-\x9f]+$", RegexOptsIgnoreCase);
        private static readonly Regex RegexDownloadName = new Regex(@"^[^\x00-\x1f""*/:<>?\\|\x7f-\x9f]+$", RegexOptsIgnoreCase);
        private static readonly Regex RegexInstallerVersion = new Regex(@"^[0-9]+\.[0-9]+\.[0-9]+(\.[0-9]+)?$", RegexOpts);
        /// <summary>
        /// The path is one or more backslash-separated segments, with an optional leading and
        /// trailing backslash. For example, "Vendor\App\" matches, but "Vendor/App" does not,
        /// because forward slash is excluded from segments.
        /// </summary>
        private static readonly Regex RegexLocalSettingsSubpath = new Regex(@"^(\\?[^\x00-\x1f""*/:<>?\\|\x7f-\x9f]+(\\[^\x00-\x1f""*/:<>?\\|\x7f-\x9f]+)*\\?)$", RegexOpts);
        /// <summary>
        /// This is a letter-or-digit word, optionally followed by "_word" groups, such as "dark" or
        /// "edit_large". A leading underscore, a trailing underscore or a doubled underscore fails.
        /// </summary>
        private static readonly Regex RegexMode = new Regex(@"^([a-z0-9]+)((_[a-z0-9]+)?)*$", RegexOptsIgnoreCase);
        /// <summary>
        /// Lowercase ASCII letters only. Underscores would blur the "x-{org}_{code}_..." keys built
        /// from this value.
        /// </summary>
        private static readonly Regex RegexOrgName = new Regex(@"^[a-z]+$", RegexOpts);
        /// <summary>
        /// This is the same shape as RegexAppName: no leading or trailing space and at least one
        /// character. For example, "Letter 8.5x11" matches.
        /// </summary>
        private static readonly Regex RegexPaperSize = new Regex(@"^[^\x00-\x20\x80-\x9f]([^\x00-\x1f\x80-\x9f]*[^\x00-\x20\x80-\x9f])?$", RegexOptsIgnoreCase);
        /// <summary>
        /// This is one or two lowercase words joined by a single underscore, the same rule as form
        /// names.
        /// </summary>
        private static readonly Regex RegexReportName = new Regex(@"^[a-z]+(_[a-z]+)?$", RegexOpts);
        /// <summary>
        /// A screen name is an identifier that starts and ends with a letter or digit. It cannot be
        /// empty, because the panel always contains "/{screenName}".
        /// </summary>
        private static readonly Regex RegexScreenName = new Regex(@"^[a-z0-9](\w*[a-z0-9])?$", RegexOptsIgnoreCase);
        /// <summary>
        /// A screen path is slash-separated identifiers with no leading or trailing slash, such as
        /// "settings/printers". An empty string also matches; the code then adds no path segment.
        /// </summary>
        private static readonly Regex RegexScreenPath = new Regex(@"^([a-z0-9]\w*(/[a-z0-9]\w*)*)?$", RegexOptsIgnoreCase);
        /// <summary>
        /// Accepted values include "success", "unknown", "error", "error_404" and "error_Timeout".
        /// "Success" fails because this set has no IgnoreCase, but the suffix after "error_" may
        /// use either case.
        /// </summary>
        private static readonly Regex RegexTaskResult = new Regex(@"^(success|unknown|error(_(\d+|[a-zA-Z][a-zA-Z0-9]*))?)$", RegexOpts);
        /// <summary>
        /// The scheme must be file, http or https, followed by a host. No '?' or whitespace may
        /// appear in the path, so any query string fails the match.
        /// </summary>
        private static readonly Regex RegexUrlNoQuery = new Regex(@"^(file|https?)://[^/]+(/[^\s?]*)?$", RegexOptsIgnoreCase);
        /// <summary>
        /// The scheme group is optional, so "://host/file" matches with no scheme. As with the URL
        /// pattern above, a query string fails.
        /// </summary>
        private static readonly Regex RegexFileDownloadUrl = new Regex(@"^(ftp|https|http)?://[^/]+(/[^\s?]*)?$", RegexOptsIgnoreCase);
        /// <summary>
        /// This needs exactly two numeric parts, such as "1.0". "1" and "1.0.0" both fail.
        /// </summary>
        private static readonly Regex RegexVersion1Dot = new Regex(@"^\d+\.\d+$", RegexOptsIgnoreCase);

        #endregion // Private Regular Expressions

        #region Public Types

        #region Ad Types

        /// <summary>
        ///     Describes an advertisement type.
        /// </summary>
        public enum AdType
        {
            /// <summary>
            ///     Advertisement type is unknown.
            /// </summary>
            Unknown = 0,
            /// <summary>
            ///     Side banner advertisement.
            /// </summary>
            Banner = 1,
            /// <summary>
            ///     Advertisement that links (hyperlinks) to a marketing web site.
            /// </summary>
            Hyperlink = 2,
            /// <summary>
            ///     Fixed size advertisement with image, dimensions of 345 x 160, used primarily for print related applications.
            /// </summary>
            Tile = 3,
            /// <summary>
            ///     Virtual advertisement.
            /// </summary>
            VirtualAlert = 4,
        }
        #endregion // Ad Types

        #region Enums
        /// <summary>
        ///     This enum describes the names of settings that can be maintained by the device.
        /// </summary>
        public enum ConfigurationSettingType
        {
            /// <summary>
            ///     The setting type is unknown.
            /// </summary>
            Unknown = 0,
            /// <summary>
            ///     The setting determines whether the device is allowed to contact hp's device analytics backend service.
            /// </summary>
            PbutConsentEnable = 1,
            /// <summary>
            ///     The setting determines whether the device automatically register with hp's WEB services that provides device analytics.
            /// </summary>
            WebServicesRegistration = 2,
        }

        /// <summary>
        ///     This enum describes the connection technology methods that are tracked (e.g., with the connect task type).
        /// </summary>
        public enum ConnectionMethodType
        {
            /// <summary>
            ///     The connection method is unknown.
            /// </summary>
            Unknown = 0,
            /// <summary>
            ///     The device is already on the network (we discovered it).
            /// </summary>
            AlreadyOnNetwork = 1,
            /// <summary>
            ///     The device is automatically connected via auto-setup to the wireless network.
            ///     This occurs after wireless has been configured via USB setup connect.
            /// </summary>
            AutoWirelessConnect = 2,
            /// <summary>
            ///     The device should be connected via wired Ethernet.
            /// </summary>
            Ethernet = 3,
            /// <summary>
            ///     The device has already been connected via USB setup connect, and currently has wireless setup from USB.
            ///     The user is connecting via the front panel interface to confirm network connectivity (using PIN code setup).
            /// </summary>
            FrontPanelSetupOfWireless = 4,
            /// <summary>
            ///     The device is considered to be already connected (wireless setup pending for later).
            /// </summary>
            Later = 5,
            /// <summary>
            ///     The device is being connected via the wireless setup button.
            /// </summary>
            PressWirelessButton = 6,
            /// <summary>
            ///     The device should be connected locally via USB.
            /// </summary>
            Usb = 7,
            /// <summary>
            ///     The device is currently on the USB network, but should be connected via both USB and wireless (e.g., wireless setup with existing USB connection).
            /// </summary>
            UsbPlusWifi = 8,
            /// <summary>
            ///     The device is being connected via USB so that wireless setup can be performed (USB setup connect), which will convert to a wireless connection.
            /// </summary>
            UsbSetupOfWireless = 9,
            /// <summary>
            ///     The device is currently connected via USB, and should be connected via a wireless connection.
            /// </summary>
            UsbToWifi = 10,
            /// <summary>
            ///     The device should be connected via the wireless direct device to device network.
            /// </summary>
            WifiDirect = 11,
        }

        /// <summary>
        ///     This enum describes the connection scenario type (e.g., in a connect software install task).
        /// </summary>
        public enum ConnectionScenarioType
        {
            /// <summary>
            ///     The connection scenario type is unknown.
            /// </summary>
            Unknown = 0,
            /// <summary>
            ///     A device is being added.
            /// </summary>
            Add = 1,
            /// <summary>
            ///     A device is being connected.
            /// </summary>
            Connect = 2,
            /// <summary>
            ///     The connection of a device is being converted.
            /// </summary>
            Convert = 3,
            /// <summary>
            ///     A device is being reconfigured.
            /// </summary>
            Reconfigure = 4,
        }

        /// <summary>
        ///     This enum describes the names of the ways that a user navigates into an app, e.g., from another app (cd_exe)
        ///     or by the "app store" (which may be separate from the print software screen that launches apps).
        /// </summary>
        public enum HowType
        {
            /// <summary>
            ///     The "how" type is unknown (due to old installer most likely).
            /// </summary>
            Unknown = 0,
            /// <summary>
            ///     The app was launched by the user running a program executable on a CD (such as scan to network).
            /// </summary>
            CdExe = 1,
            /// <summary>
            ///     The app was launched by the user selecting the hp software shortcut on the desktop.
            /// </summary>
            DesktopShortcut = 2,
            /// <summary>
            ///     The app was launched from the desktop toast notification (POPI).
            /// </summary>
            DesktopToast = 3,
            /// <summary>
            ///     The app was launched from a DXP link.
            /// </summary>
            DxpLink = 4,
            /// <summary>
            ///     The app was launched by the user double-clicking an executable in a given folder.
            /// </summary>
            FolderExe = 5,
            /// <summary>
            ///     The app was launched by the user selecting the setup (.inf) file in a folder, which is then driven by pnputil (slipstreaming).
            /// </summary>
            PnpInf = 6,
            /// <summary>
            ///     The app was launched from a shortcut menu via link.
            /// </summary>
            SmvLink = 7,
            /// <summary>
            ///     The app was launched by the user selecting an entry from the start menu (hp software folder programs).
            /// </summary>
            StartMenuShortcut = 8,
            /// <summary>
            ///     The app was launched from a UDC tile on the desktop hp software app.
            /// </summary>
            UdcTile = 9,
        }

        /// <summary>
        ///     This enum describes the installer "type", which indicates whether the installer was an .exe (e.g., presenting a standard
        ///     install executable UI) or an .msi (e.g., providing installation from a given file/registry/config info).
        /// </summary>
        public enum SoftwareInstallType
        {
            /// <summary>
            ///     The software install type is unknown.
            /// </summary>
            Unknown = 0,
            /// <summary>
            ///     The software was installed by the MSI installation method (including windows installer).
            /// </summary>
            Msi = 2,
            /// <summary>
            ///     The software was installed by the EXE installation method (including inno setup).
            /// </summary>
            Exe = 1,
        }

        /// <summary>
        ///     This enum describes the "why type", which indicates the reason for the session start (usually the reason why a user did this).
        /// </summary>
        public enum WhyType
        {
            /// <summary>
            ///     The session start reason is unknown.
            /// </summary>
            Unknown = 0,
            /// <summary>
            ///     The session start was performed because the user is going to add a device (e.g., by running Device App).
            /// </summary>
            AddDevice = 1,
            /// <summary>
            ///     The session start was performed because the user is going to add software (e.g., by running Device App).
            /// </summary>
            AddSoftware = 2,
            /// <summary>
            ///     The session start was performed because the user is going to reconfigure the given device.
            /// </summary>
            ReconfigureDevice = 3,
            /// <summary>
            ///     The session start was performed because the user is just running the software.
            /// </summary>
            StartApp = 4,
            /// <summary>
            ///     Displaying a list of devices related to the user.
            /// </summary>
            ViewDevice = 5,
            /// <summary>
            ///     View error details of the device.
            /// </summary>
            ViewDeviceError = 6,
            /// <summary>
            ///     Viewing supplies details of the device.
            /// </summary>
            ViewDeviceSupplies = 7,
        }
        #endregion // Enums

        #region Task Enums

        #region File Interaction Tasks
        /// <summary>
        ///     This enum describes the destination of the image from the source (when sending a file in product).
        /// </summary>
        public enum FileDestinationType
        {
            /// <summary>
            ///     The destination type is unknown.
            /// </summary>
            Unknown = 0,
            /// <summary>
            ///     The destination is Box cloud storage.
            /// </summary>
            CloudBox = 1,
            /// <summary>
            ///     The destination is Dropbox cloud storage.
            /// </summary>
            CloudDropBox = 2,
            /// <summary>
            ///     The destination is Google Drive cloud storage.
            /// </summary>
            CloudGoogleDrive = 3,
            /// <summary>
            ///     The destination is OneDrive cloud storage.
            /// </summary>
            CloudOneDrive = 4,
            /// <summary>
            ///     The destination is to email via mapi.
            /// </summary>
            EmailMapi = 5,
            /// <summary>
            ///     The destination is to email via smtp.
            /// </summary>
            EmailSmtp = 6,
            /// <summary>
            ///     The destination is to save our send as a file in a folder.
            /// </summary>
            Folder = 7,
        }

        /// <summary>
        ///     This enum describes the format of the image (when sending a file in product).
        /// </summary>
        public enum FileMimeType
        {
            /// <summary>
            ///     The mime type is unknown.
            /// </summary>
            Unknown = 0,
            /// <summary>
            ///     The pdf format.
            /// </summary>
            ApplicationPdf = 1,
            /// <summary>
            /// The numbers in this enum do not follow declaration order. The conversion to the
            /// internal type goes by name, so renumbering would not change what is sent.
            /// </summary>
            ApplicationRtf = 7,
            ApplicationPdfSearchable = 2,
            /// <summary>
            ///     The bitmap format.
            /// </summary>
            ImageBmp = 4,
            /// <summary>
            ///     The jpeg format.
            /// </summary>
            ImageJpg = 3,
            /// <summary>
            ///     The png format.
            /// </summary>
            ImagePng = 6,
            /// <summary>
            ///     The tiff format.
            /// </summary>
            ImageTiff = 5,
            /// <summary>
            ///     The format is text as ansi.
            /// </summary>
            TextAnsi = 9,
            /// <summary>
            ///     The format is text as unicode.
            /// </summary>
            TextUnicode = 8,
            /// <summary>
            ///     The format is text as utf8.
            /// </summary>
            TextUtf8 = 10,
        }

        /// <summary>
        ///     This enum describes the shortcut name and expected details of a file.
        /// </summary>
        public enum FileShortcutType
        {
            /// <summary>
            ///     The shortcut is unknown (none of the following).
            /// </summary>
            Unknown = 0,
            /// <summary>
            ///     The email as jpg shortcut.
            /// </summary>
            EmailJpg = 1,
            /// <summary>
            ///     The email as pdf shortcut.
            /// </summary>
            EmailPdf = 2,
            /// <summary>
            ///     The every day scan email shortcut, think check-list.
            /// </summary>
            EveryDayScan = 3,
            /// <summary>
            ///     The save as jpg shortcut.
            /// </summary>
            SaveJpg = 4,
            /// <summary>
            ///     The save as pdf shortcut.
            /// </summary>
            SavePdf = 5,
            /// <summary>
            ///     The save as text shortcut.
            /// </summary>
            SaveText = 6,
            /// <summary>
            ///     The send as cloud format shortcut.
            /// </summary>
            SendCloud = 7,
            /// <summary>
            ///     The user has custom shortcut.
            /// </summary>
            User = 8,
        }

        /// <summary>
        ///     This enum describes the shortcut's shortcut variance (is this the original or modified shortcut?).
        /// </summary>
        public enum FileShortcutVarianceType
        {
            /// <summary>
            ///     The variance is unknown (none of the following).
            /// </summary>
            Unknown = 0,
            /// <summary>
            ///     The shortcut default/out of the box variant has been modified.
            /// </summary>
            Modified = 1,
            /// <summary>
            ///     The shortcut default/out of the box variant has been modified one off (a row in a modified table).
            /// </summary>
            ModifiedOneOff = 2,
            /// <summary>
            ///     The shortcut is installed as default/out of the box.
            /// </summary>
            Original = 3,
            /// <summary>
            ///     The shortcut is installed as default/out of the box one off (a row in an unmodified table).
            /// </summary>
            OriginalOneOff = 4,
            /// <summary>
            ///     The user shortcut variance is available only via a table.
            /// </summary>
            User = 5,
            /// <summary>
            ///     The user usage method (a single row in a table).
            /// </summary>
            UserOneOff = 6,
        }

        #endregion // File Interaction Tasks

        #region Print Tasks
        /// <summary>
        ///     This enum describes the three structural types of items being printed.
        /// </summary>
        public enum PrintItemType
        {
            /// <summary>
            ///     The item type is unknown.
            /// </summary>
            Unknown = 0,
            /// <summary>
            ///     A document such as an email, letter, presentation, etc.
            /// </summary>
            Document = 1,
            /// <summary>
            ///     One or more photos on a single printed page (contact sheet).
            /// </summary>
            PhotoMulti = 2,
            /// <summary>
            ///     One photo printed as the output for a print job.
            /// </summary>
            PhotoSingle = 3,
        }

        /// <summary>
        ///     This enum describes the print source mime types.
        /// </summary>
        public enum PrintMimeType
        {
            /// <summary>
            ///     The source mime type is unknown.
            /// </summary>
            Unknown = 0,
            /// <summary>
            ///     The source document is an application/pdf.
            /// </summary>
            ApplicationPdf = 1,
            /// <summary>
            ///     The source document is an image (JPEG, TIFF, BMP, GIF).
            /// </summary>
            Image = 2,
        }

        /// <summary>
        ///     This enum describes the size of the photo to print on the paper by the print driver (software/app).
        /// </summary>
        public enum PrintPageSizeType
        {
            /// <summary>
            ///     The item print size is unknown.
            /// </summary>
            Unknown = 0,
            /// <summary>
            ///     The item is printed as a 4" x 6" size ("normal") photo.
            /// </summary>
            Full = 1,
            /// <summary>
            ///     The item is printed as a 3.5" x 5" size photo (smaller than normal).
            /// </summary>
            Size3p5x5 = 2,
            /// <summary>
            ///     The item is printed as a 4" x 6" size ("normal") photo.
            /// </summary>
            Size4x6 = 3,
            /// <summary>
            ///     The item is printed as a 5" x 7" size ("larger") photo.
            /// </summary>
            Size5x7 = 4,
            /// <summary>
            ///     The item is printed as a 8" x 10" size ("largest of the common aspect ratios") photo.
            /// </summary>
            Size8x10 = 5,
            /// <summary>
            ///     The item is printed as a 9x13 size ("largest of the common ISO aspect ratios") photo.
            /// </summary>
            Size9x13Cm = 6,
            /// <summary>
            ///     The item is printed as a 10x15 size ("largest of the common ISO aspect ratios") photo.
            /// </summary>
            Size10x15Cm = 7,
            /// <summary>
            ///     The item is printed as a 13x18 size ("largest size photo") photo.
            /// </summary>
            Size13x18Cm = 8,
        }

        /// <summary>
        ///     This enum describes the print daemon technology being used to submit jobs.
        /// </summary>
        public enum PrintSubsystemType
        {
            /// <summary>
            ///     The printer connection/support type is unknown.
            /// </summary>
            Unknown = 0,
            /// <summary>
            ///     Using IPP (Internet Printing Protocol) for this job.
            /// </summary>
            Ipp = 1,
            /// <summary>
            ///     Using the native/vendor proprietary device interface for this job.
            /// </summary>
            Native = 2,
        }
        #endregion // Print Tasks

        #region Scan Task Enums
        /// <summary>
        ///     This enum describes the color mode of the photo (when scanning in product).
        /// </summary>
        public enum ScanColorModeType
        {
            /// <summary>
            ///     The color mode is unknown.
            /// </summary>
            Unknown = 0,
            /// <summary>
            ///     Device selects color mode
            /// </summary>
            Auto = 1,
            /// <summary>
            ///     Black and White
            /// </summary>
            BlackAndWhite = 2,
            /// <summary>
            ///     Color
            /// </summary>
            Color = 3,
            /// <summary>
            ///     Grayscale
            /// </summary>
            Grayscale = 4,
            /// <summary>
            ///     Halftone, moire pattern
            /// </summary>
            Halftone = 5,
        }

        /// <summary>
        ///     This enum describes the item type (document or photo) of the scan.
        /// </summary>
        public enum ScanItemType
        {
            /// <summary>
            ///     The item type is unknown.
            /// </summary>
            Unknown = 0,
            /// <summary>
            ///     The item type is a document.
            /// </summary>
            Document = 1,
            /// <summary>
            ///     The item type is a photo.
            /// </summary>
            Photo = 2,
        }

        /// <summary>
        ///     This enum describes the format of the scanned image.
        /// </summary>
        public enum ScanMimeType
        {
            /// <summary>
            ///     The mime type is unknown.
            /// </summary>
            Unknown = 0,
            /// <summary>
            ///     The pdf format.
            /// </summary>
            ApplicationPdf = 1,
            /// <summary>
            ///     The searchable pdf format.
            /// </summary>
            ApplicationPdfSearchable = 2,
            /// <summary>
            ///     The rtf format.
            /// </summary>
            ApplicationRtf = 3,
            /// <summary>
            ///     The bitmap format.
            /// </summary>
            ImageBmp = 4,
            /// <summary>
            ///     The jpeg format.
            /// </summary>
            ImageJpg = 5,
            /// <summary>
            ///     The png format.
            /// </summary>
            ImagePng = 6,
            /// <summary>
            ///     The tiff format.
            /// </summary>
            ImageTiff = 7,
            /// <summary>
            ///     The format is text as ansi.
            /// </summary>
            TextAnsi = 8,
            /// <summary>
            ///     The format is text as unicode.
            /// </summary>
            TextUnicode = 9,
            /// <summary>
            ///     The format is text as utf8.
            /// </summary>
            TextUtf8 = 10,
        }

        /// <summary>
        ///     This enum describes the page size of the photo (when scanning in product).
        /// </summary>
        public enum ScanPageSizeType
        {
            /// <summary>
            ///     The page size is unknown.
            /// </summary>
            Unknown = 0,
            /// <summary>
            ///     A4 8.26 in. x 11.69 in. (210 mm x 297 mm)
            /// </summary>
            A4 = 1,
            /// <summary>
            ///     Device selects paper size
            /// </summary>
            Auto = 2,
            /// <summary>
            ///     Custom size
            /// </summary>
            Custom = 3,
            /// <summary>
            ///     21.59 cm x 29.7 cm.
            /// </summary>
            EntireArea = 4,
            /// <summary>
            ///     Extra long 8.5 in. x 14 in. (216 mm x 356 mm)
            /// </summary>
            ExtraLong = 5,
            /// <summary>
            ///     Legal 8.5 in. x 14 in. (216 mm x 356 mm)
            /// </summary>
            Legal = 6,
            /// <summary>
            ///     Letter 8.5 in. x 11 in. (216 mm x 279 mm)
            /// </summary>
            Letter = 7,
            /// <summary>
            ///     Long 8.07 in. x 10.83 in. (205 mm x 275 mm)
            /// </summary>
            Long = 8,
            /// <summary>
            ///     4" x 6" (102 mm x 152 mm)
            /// </summary>
            Size4x6 = 9,
            /// <summary>
            ///     5" x 7" 12.7 cm x 17.8 cm
            /// </summary>
            Size5x7 = 10,
            /// <summary>
            ///     8" x 10" 20 cm x 25 cm
            /// </summary>
            Size8x10 = 11,
            /// <summary>
            ///     3.5" x 5" (89 mm x 127 mm)
            /// </summary>
            Snap = 12,
        }

        /// <summary>
        ///     This enum describes the resolution of the photo (when scanning in product).
        /// </summary>
        public enum ScanResolutionType
        {
            /// <summary>
            ///     The resolution is unknown
            /// </summary>
            Unknown = 0,
            /// <summary>
            ///     Lower resolution
            /// </summary>
            Dpi75 = 1,
            /// <summary>
            ///     Normal resolution
            /// </summary>
            Dpi100 = 2,
            /// <summary>
            ///     Photo resolution 200 DPI
            /// </summary>
            Dpi200 = 3,
            /// <summary>
            ///     Larger resolution for emailing
            /// </summary>
            Dpi240 = 4,
            /// <summary>
            ///     Highest resolution for emailing
            /// </summary>
            Dpi300 = 5,
            /// <summary>
            ///     Higher resolution
            /// </summary>
            Dpi400 = 6,
            /// <summary>
            ///     Highest resolution printing
            /// </summary>
            Dpi500 = 7,
            /// <summary>
            ///     Highest resolution printing
            /// </summary>
            Dpi600 = 8,
            /// <summary>
            ///     A scan at a resolution greater than 600dpi
            /// </summary>
            Dpi1200 = 9,
            /// <summary>
            ///     A scan at a resolution greater than 1200dpi (High resolution)
            /// </summary>
            Dpi2400 = 10,
            /// <summary>
            ///     A scan at a resolution greater than 2400dpi
            /// </summary>
            Dpi4800 = 11,
        }

        /// <summary>
        ///     This enum describes the shortcut name and expected details of a scan.
        /// </summary>
        public enum ScanShortcutType
        {
            /// <summary>
            ///     The shortcut is unknown (none of the following).
            /// </summary>
            Unknown = 0,
            /// <summary>
            ///     The email as jpg shortcut.
            /// </summary>
            EmailJpg = 1,
            /// <summary>
            ///     The email as pdf shortcut.
            /// </summary>
            EmailPdf = 2,
            /// <summary>
            ///     The every day scan email shortcut, think check-list.
            /// </summary>
            EveryDayScan = 3,
            /// <summary>
            ///     The save as jpg shortcut.
            /// </summary>
            SaveJpg = 4,
            /// <summary>
            ///     The save as pdf shortcut.
            /// </summary>
            SavePdf = 5,
            /// <summary>
            ///     The save as text shortcut.
            /// </summary>
            SaveText = 6,
            /// <summary>
            ///     The send as cloud format shortcut.
            /// </summary>
            SendCloud = 7,
            /// <summary>
            ///     The user has custom shortcut.
            /// </summary>
            User = 8,
        }

        /// <summary>
        ///     This enum describes the shortcut's shortcut variance (is this the original or modified shortcut?).
        /// </summary>
        public enum ScanShortcutVarianceType
        {
            /// <summary>
            ///     The variance is unknown (none of the following).
            /// </summary>
            Unknown = 0,
            /// <summary>
            ///     The shortcut default/out of the box variant has been modified.
            /// </summary>
            Modified = 1,
            /// <summary>
            ///     The shortcut default/out of the box variant has been modified one off (a row in a modified table).
            /// </summary>
            ModifiedOneOff = 2,
            /// <summary>
            ///     The shortcut is installed as default/out of the box.
            /// </summary>
            Original = 3,
            /// <summary>
            ///     The shortcut is installed as default/out of the box one off (a row in an unmodified table).
            /// </summary>
            OriginalOneOff = 4,
            /// <summary>
            ///     The user shortcut variance is available only via a table.
            /// </summary>
            User = 5,
            /// <summary>
            ///     The user usage method (a single row in a table).
            /// </summary>
            UserOneOff = 6,
        }

        /// <summary>
        ///     This enum describes the scan source (when scanning in product).
        /// </summary>
        public enum ScanSourceType
        {
            /// <summary>
            ///     The source is unknown.
            /// </summary>
            Unknown = 0,
            /// <summary>
            ///     The source is an ADF for duplex scans of *books*.
            /// </summary>
            AdfDuplexBook = 1,
            /// <summary>
            ///     The source is an ADF for duplex scans (portrait orientation) of *tablets*.
            /// </summary>
            AdfDuplexTablet = 2,
            /// <summary>
            ///     The source is an ADF for simplex scans.
            /// </summary>
            AdfSimplex = 3,
            /// <summary>
            ///     The source is the device flatbed.
            /// </summary>
            Flatbed = 4,
        }
        #endregion // Scan Task Enums
        #endregion // Task Enums

        #region Task Handles

        /// <summary>
        ///     This opaque handle is for a unit of software that is associated with a software install done by use in product events ("eventing").
        /// </summary>
        public struct SoftwareInstallTaskHandle
        {
            /// <summary>
            /// A default handle holds null. The Completed method for this task type reports a null
            /// or mismatched task as an invalid handle.
            /// </summary>
            public EventingTask InitiatedEventingTask;
        }

        /// <summary>
        ///     This opaque handle is for a unit of software that is associated with a device config done by use in product events ("eventing").
        /// </summary>
        public struct DeviceConfigTaskHandle
        {
            /// <summary>
            /// This is null in a default handle, or when DeviceConfigInitiatedAsync failed.
            /// </summary>
            public EventingTask InitiatedEventingTask;
        }

        /// <summary>
        ///     This opaque handle is for a unit of software that is associated with a device connect done by use in product events ("eventing").
        /// </summary>
        public struct DeviceConnectTaskHandle
        {
            /// <summary>
            /// This is null in a default handle, or when DeviceConnectInitiatedAsync failed.
            /// </summary>
            public EventingTask InitiatedEventingTask;
        }

        /// <summary>
        ///     This opaque handle is for a unit of software that is associated with a file sending done by use in product events ("eventing").
        /// </summary>
        public struct FileSendToTaskHandle
        {
            /// <summary>
            /// This is null in a default handle, or when FileSendToInitiatedAsync failed.
            /// </summary>
            public EventingTask InitiatedEventingTask;
        }

        /// <summary>
        ///     This opaque handle is for a unit of software that is associated with a print done by use in product events ("eventing").
        /// </summary>
        public struct PrintBasicTaskHandle
        {
            /// <summary>
            /// This is null in a default handle, or when PrintBasicInitiatedAsync failed.
            /// </summary>
            public EventingTask InitiatedEventingTask;
        }

        /// <summary>
        ///     This opaque handle is for a unit of software that is associated with an acquire done by use in product events ("eventing").
        /// </summary>
        public struct ScanAcquireTaskHandle
        {
            /// <summary>
            /// This is null in a default handle, or when ScanAcquireInitiatedAsync failed.
            /// </summary>
            public EventingTask InitiatedEventingTask;
        }

        /// <summary>
        ///     This opaque handle is for a unit of software that is associated with a file download done by use in product events ("eventing").
        /// </summary>
        public struct FileDownloadTaskHandle
        {
            /// <summary>
            /// This is null in a default handle, or when FileDownloadInitiatedAsync failed.
            /// </summary>
            public EventingTask InitiatedEventingTask;
        }
        #endregion // Task Handles

        #endregion // Public Types

        #region Public Functions

        #region General
        /// <summary>
        ///     Flushes any pending tracking data, waiting at most the given timeout.
        /// </summary>
        /// <param name="timeoutMsec">The maximum time to wait, in milliseconds</param>
        public static async Task FlushAsync(int timeoutMsec = AbstractClient.DefaultFlushTimeoutMsec)
        {
            // Every public method catches all exceptions and only logs them. A tracking failure
            // never reaches the host app, and callers get no error signal.
            try
            {
                using (Log.TraceMethod(String.Format("timeoutMsec: {0}", timeoutMsec)))
                {
                    // Validate input data
                    if (timeoutMsec < 0)
                    {
                        // A negative timeout is logged and then replaced by the 10000 ms default,
                        // so the flush still runs instead of being skipped.
                        ReportValidationErr(String.Format("invalid timeoutMsec arg: {0}", timeoutMsec));
                        // The default matches the parameter's own default of 10000 ms.
                        timeoutMsec = AbstractClient.DefaultFlushTimeoutMsec;
                    }
                    // Do the work
                    await AutoTracker.Instance.FlushAsync(timeoutMsec);
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }
        }

        /// <summary>
        ///     Gets the software analytics related opt-in (consent) about whether the user has opted-in to sharing information about their device with hp.
        ///     In order to get this value, your program should call <see cref="SetGlobalContext" /> before calling this method.
        /// </summary>
        /// <returns>Whether the user has opted-in</returns>
        public static async Task<bool> GetUserOptInAsync()
        {
            // False is the fallback. If the lookup throws, the caller sees "not opted in" rather
            // than an exception.
            bool userIsOptedIn = false;
            try
            {
                using (Log.TraceMethod())
                {
                    // Whether this reflects the global context depends on SetGlobalContext having
                    // run first, as the summary notes.
                    userIsOptedIn = await AutoTracker.Instance.GetUserOptInAsync();
                    Log.Trace("...returns: {0}", userIsOptedIn);
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }

            return userIsOptedIn;
        }

        /// <summary>
        ///     Sets the global context, typically based on the "country/locale" (e.g. "US.en") value.
        /// </summary>
        /// <param name="globalContext"></param>
        public static void SetGlobalContext(string globalContext)
        {
            // There is only one check, so ok just mirrors the global context validation.
            bool ok = true;

            // The lock serializes writers of the shared static context.
            lock (typeof(Api))
            {
                try
                {
                    // SafeEnquote wraps the value in quotes, so an empty string logs as "" and can
                    // be told apart from (null).
                    using (Log.TraceMethod(string.Format("globalContext: {0}", SafeEnquote(globalContext))))
                    {
                        // Validate input data
                        ok &= ValidateRequiredArg(globalContext, "globalContext", RegexGlobalContext);
                        // Do the work
                        if (ok)
                        {
                            // This runs only when the value is valid. An invalid or null value
                            // leaves the earlier context in place. Any event call that omits its
                            // own globalContext then uses this value, as handled in CreateContext.
                            _globalContext = globalContext;
                        }
                    }
                }
                catch (Exception ex)
                {
                    ReportException(ex);
                }
            }
        }

        /// <summary>
        ///     Sets the subfolder scoping path, typically based on the "app name" (and possibly version) value.
        /// </summary>
        /// <param name="subpath"></param>
        /// <remarks>
        ///     The root folder lies under "%localappdata%", and apps add their own string (often mapping to a namespace,
        ///     which for the C++ code would be the name of the DLL) as the [SUBPATH] part of that root folder.
        /// </remarks>
        public static void SetLocalSubfolderPath(string subpath)
        {
            bool ok = true;

            // The lock serializes writers of the shared subfolder setting.
            lock (typeof(Api))
            {
                try
                {
                    // Validate input data
                    if (ok &= ValidateRequiredArg(subpath, "subpath", RegexLocalSettingsSubpath))
                    {
                        // Do the work
                        Settings.LocalSettingsSubfolder = subpath;
                    }
                }
                catch (Exception ex)
                {
                    ReportException(ex);
                }
            }
        }

        /// <summary>
        ///     Sets whether or not user has opted-in for software analytics related data collection. The parameter values 'true'
        ///     means the user has opted-in and 'false' means the user has opted-out of allowing their device information
        ///     related information.
        ///     In order to set this value, your program should call <see cref="SetGlobalContext" /> before calling this method.
        /// </summary>
        /// <param name="userHasOptedIn">Whether or not the user has opted-in</param>
        public static async Task SetUserOptInAsync(bool userHasOptedIn)
        {
            try
            {
                using (Log.TraceMethod(String.Format("userHasOptedIn: {0}",
                    userHasOptedIn)))
                {
                    // Any exception is logged and swallowed, so the caller cannot tell whether the
                    // choice was stored.
                    await AutoTracker.Instance.SetUserOptInAsync(userHasOptedIn);
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }
        }

        /// <summary>
        ///     Releases all timer and other resources before unloading.
        /// </summary>
        public static async Task ShutdownAsync(int timeoutMsec = AbstractClient.DefaultFlushTimeoutMsec)
        {
            try
            {
                using (Log.TraceMethod(String.Format("timeoutMsec: {0}", timeoutMsec)))
                {
                    // Validate input data
                    if (timeoutMsec < 0)
                    {
                        // A negative timeout is logged and replaced by the 10000 ms default, so
                        // shutdown still goes ahead.
                        ReportValidationErr(String.Format("invalid timeoutMsec arg: {0}", timeoutMsec));
                        // The default matches the parameter's own default of 10000 ms.
                        timeoutMsec = AbstractClient.DefaultFlushTimeoutMsec;
                    }
                    // Do the work
                    await AutoTracker.Instance.ShutdownAsync(timeoutMsec);
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }
        }

        /// <summary>
        ///     Startups all timer and other resources after loading.
        /// </summary>
        /// <param name="appName">The "app name" value</param>
        /// <param name="whyType">
        ///     Why this instance of the app was launched (or given to us to render): from a link, from an app store link, or user
        ///     wanted to use the app (when no link is used to get to app)
        /// </param>
        /// <param name="howType">
        ///     How the user entered this portion of the software (from the print software, an email, a web site, a
        ///     shortcut menu, etc.).
        /// </param>
        /// <param name="trackSystemInfo">whether or not this app should track the underlying system information</param>
        /// <param name="trackPrintQueueInfo">whether or not this app should track the installed print queue information</param>
        public static async Task StartupAsync(string appName, WhyType whyType, HowType howType, bool trackSystemInfo = false, bool trackPrintQueueInfo = false)
        {
            try
            {
                using (Log.TraceMethod(String.Format("appName: {0}, whyType: {1}, howType: {2}, trackSystemInfo: {3}, trackPrintQueueInfo: {4}",
                    SafeEnquote(appName),
                    whyType,
                    howType,
                    trackSystemInfo,
                    trackPrintQueueInfo)))
                {
                    // Validate input data
                    bool ok = true;
                    // Each check uses &= and not &&, so all checks run even after one fails. Every
                    // invalid argument gets its own log line.
                    ok &= ValidateRequiredArg(appName, "appName", RegexAppName);
                    // Enum.IsDefined rejects integer values cast to WhyType that have no named
                    // member, such as (WhyType)99. This is what keeps ToInternal's default branch
                    // from being reached.
                    if (!Enum.IsDefined(typeof(WhyType), whyType))
                    {
                        ok &= ReportValidationErr(String.Format("invalid whyType arg: {0}", whyType));

                    }
                    if (!Enum.IsDefined(typeof(HowType), howType))
                    {
                        ok &= ReportValidationErr(String.Format("invalid howType arg: {0}", howType));
                    }
                    if (ok)
                    {
                        // Both ToInternal calls are safe to reach only because the IsDefined
                        // checks above passed.
                        OnRamp onRamp = new OnRamp(ToInternal(howType), ToInternal(whyType));
                        await AutoTracker.Instance.StartupAsync(appName, onRamp);
                        // The system and print queue data are posted only after startup has
                        // finished, and only when the caller asks for them. If validation fails,
                        // neither is sent.
                        if (trackSystemInfo)
                        {
                            await TrackSystemInformationAsync();
                        }
                        if (trackPrintQueueInfo)
                        {
                            await TrackPrintQueueInfoAsync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }
        }

        /// <summary>
        ///     Tracks the set of discovered printing devices (printers, MFPs, etc.) that this PC could potentially use or print to or scan from or fax to.
        /// </summary>
        /// <param name="discoveredDeviceList"></param>
        public static async Task TrackDiscoveredPrintersAsync(IList<DiscoveredDeviceInfo> discoveredDeviceList)
        {
            try
            {
                using (Log.TraceMethod(String.Format("discoveredDeviceList: {0}",
                    SafeSize(discoveredDeviceList))))
                {
                    // Validate input data
                    bool ok = true;
                    // A null list is refused as a whole. An empty list passes and posts nothing.
                    if (discoveredDeviceList == null)
                    {
                        ok &= ReportValidationErr("discoveredDeviceList is null");
                    }
                    if (ok)
                    {
                        // Devices are posted one at a time and awaited in list order. An exception
                        // partway through stops the loop, and the remaining devices are not
                        // posted.
                        foreach (var discoveredDevice in discoveredDeviceList)
                        {
                            var properties = discoveredDevice.Properties;
                            // A device with an empty property dictionary is skipped with a warning
                            // and does not fail the whole call.
                            if (properties.Count < 1)
                            {
                                Log.Warn("skipping discovered device with no information (empty dictionary)");
                                continue;
                            }

                            // Only upload printers with a valid BIID
                            string biid = discoveredDevice.Biid;
                            // RegexBiid accepts "unknown", so devices without a real BIID are
                            // still posted. A null BIID would make IsMatch throw; the outer catch
                            // would log that and end the loop.
                            if (!RegexBiid.IsMatch(biid))
                            {
                                Log.Warn("skipping discovered device with invalid BIID: {0}", SafeEnquote(biid));
                                continue;
                            }

                            // "sys_printer_discoverylist" names the record type for each device
                            // posted.
                            await AutoTracker.Instance.PostDataAsync(properties, "sys_printer_discoverylist");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }
        }

        /// <summary>
        ///     Tracks the print queues installed on the PC.
        /// </summary>
        public static async Task TrackPrintQueueInfoAsync()
        {
            try
            {
                using (Log.TraceMethod())
                {
                    // Each queue is posted as its own record and awaited in order.
                    IList<IDictionary<string, string>> printQueues = PcSysPrintQueueInfo.GetPcSysPrintQueueInfo();
                    foreach (var printQueue in printQueues)
                    {
                        await AutoTracker.Instance.PostDataAsync(printQueue, "sys_printer_queueinfo");
                    }
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }
        }

        /// <summary>
        ///     Tracks the system information for the PC running this software.
        /// </summary>
        public static async Task TrackSystemInformationAsync()
        {
            try
            {
                using (Log.TraceMethod())
                {
                    IDictionary<string, string> data = PcSysInfo.GetPcSysInfo();
                    await AutoTracker.Instance.PostDataAsync(data, "sys_info_base");
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }
        }

        /// <summary>
        ///     Writes to the device details file information, possibly overwriting the information if it is already present in the file.
        /// </summary>
        /// <param name="deviceUsageData"></param>
        /// <remarks>This API is LEDM specific (ideally does not contain any reference to LEDM/EWS explicitly).</remarks>
        public static async Task TrackLedmDetailsAsync(IDictionary<string, string> deviceUsageData)
        {
            try
            {
                using (Log.TraceMethod(string.Format("deviceUsageData: {0}", SafeSize(deviceUsageData))))
                {
                    // Validate input data
                    bool ok = true;
                    // A null dictionary is refused. An empty one passes and is posted.
                    if (deviceUsageData == null)
                    {
                        ok &= ReportValidationErr("deviceUsageData is null");
                    }
                    // Do the work
                    if (ok)
                    {
                        await AutoTracker.Instance.PostDataAsync(deviceUsageData, "dev_detail_ledm");
                        // Unlike other tracking calls, this one forces a flush with a fixed 10000
                        // ms limit after posting, so the call can take up to that long.
                        await AutoTracker.Instance.FlushAsync(AbstractClient.DefaultFlushTimeoutMsec);
                    }
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }
        }
        #endregion // General

        #region Events
        /// <summary>
        ///     Tracks a ad event that occurred in the client software. The event indicates the user has clicked on the display ad.
        /// </summary>
        /// <param name="adType">
        ///     identifies the adType of the advertisement.
        /// </param>
        /// <param name="product">
        ///     identifies the name of the product.
        /// </param>
        /// <param name="name">
        ///     identifies the coding name for the advertisement.
        /// </param>
        /// <param name="variant">
        ///     identifies the coding variant for the language of the advertisement.
        /// </param>
        /// <param name="flow">
        ///     identifies the flow or workflow where the advertisement is presented in the application.
        /// </param>
        /// <param name="screenPath">
        ///     identifies the screen path where the advertisement is presented.
        /// </param>
        /// <param name="screenName">
        ///     identifies the screen name where the advertisement is presented.
        /// </param>
        /// <param name="mode">
        ///     identifies the mode where the advertisement is presented.
        /// </param>
        /// <param name="controlName">
        ///     identifies the name of the control that tracked click event was triggered in the advertisement.
        /// </param>
        /// <param name="localContext">
        ///     identifies the specific of the application context where this sequence is locally occurring.
        /// </param>
        /// <param name="globalContext">
        ///     identifies the global application context where this sequence is occurring.
        /// </param>
        public static async Task AdClickedAsync(AdType adType,
            string product,
            string name,
            string variant,
            string flow,
            string screenPath,
            string screenName,
            string mode,
            string controlName,
            IDictionary<string, string> localContext = null,
            string globalContext = null)
        {
            try
            {
                using (Log.TraceMethod(string.Format("adType: {0}, product: {1}, name: {2}, variant: {3}, flow: {4}, screenPath: {5}, screenName: {6}, mode: {7}, controlName: {8}, localContext: {9}, globalContext: {10}",
                    adType,
                    SafeEnquote(product),
                    SafeEnquote(name),
                    SafeEnquote(variant),
                    SafeEnquote(flow),
                    SafeEnquote(screenPath),
                    SafeEnquote(screenName),
                    SafeEnquote(mode),
                    SafeEnquote(controlName),
                    SafeSize(localContext),
                    SafeEnquote(globalContext))))
                {
                    // Validate input data
                    bool ok = true;
                    // IsDefined rejects cast integers with no named AdType member, so
                    // ToInternal(adType) below cannot reach its throwing default.
                    if (!Enum.IsDefined(typeof(AdType), adType))
                    {
                        ok &= ReportValidationErr(String.Format("invalid adType arg: {0}", adType));
                    }
                    // The three campaign values are "required", which means non-null; their
                    // patterns also accept "".
                    ok &= ValidateRequiredArg(product, "product", RegexCampaignProductName);
                    ok &= ValidateRequiredArg(name, "name", RegexCampaignName);
                    ok &= ValidateRequiredArg(variant, "variant", RegexCampaignVariant);
                    ok &= ValidateOptionalArg(flow, "flow", RegexFlow);
                    ok &= ValidateOptionalArg(screenPath, "screenPath", RegexScreenPath);
                    ok &= ValidateRequiredArg(screenName, "screenName", RegexScreenName);
                    ok &= ValidateOptionalArg(mode, "mode", RegexMode);
                    ok &= ValidateRequiredArg(controlName, "controlName", RegexControlName);
                    ok &= ValidateOptionalArg(globalContext, "globalContext", RegexGlobalContext);
                    // Do the work
                    if (ok)
                    {
                        // The panel path is built in a fixed order: flow, then path, then screen,
                        // then mode, then control. For example, flow "setup", screenPath "a/b",
                        // screenName "home", mode "dark" and control "ok" give
                        // "/setup.flow/a/b/home-dark#ok". Without flow or path this becomes
                        // "/home-dark#ok".
                        string panel = string.Empty;
                        // IsNullOrEmpty is used because the validated flow can be "", which the
                        // flow pattern allows. An empty flow adds no segment, the same as null.
                        if (!string.IsNullOrEmpty(flow))
                        {
                            panel += string.Format("/{0}.flow", flow);
                        }
                        if (!string.IsNullOrEmpty(screenPath))
                        {
                            panel += string.Format("/{0}", screenPath);
                        }
                        panel += string.Format("/{0}", screenName);
                        if (!string.IsNullOrEmpty(mode))
                        {
                            panel += string.Format("-{0}", mode);
                        }
                        panel += string.Format("#{0}", controlName);
                        EventingAd ad = new EventingAd(panel, new AdEventDetails(ToInternal(adType), product, name, variant));
                        // A non-empty globalContext here overrides the value set by
                        // SetGlobalContext, but only for this event.
                        EventContext context = CreateContext(localContext, globalContext);
                        EventingEvent ev = EventingUser.Clicked(ad, context);
                        // Posting is awaited, so the call returns only after AutoTracker has
                        // accepted the event.
                        await AutoTracker.Instance.PostEventAsync(ev);
                    }
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }
        }

        /// <summary>
        ///     Tracks an ad event that occurred in the client software. The event indicates the user has closed on the display ad.
        /// </summary>
        /// <param name="adType">
        ///     identifies the adType of the advertisement.
        /// </param>
        /// <param name="product">
        ///     identifies the name of the product.
        /// </param>
        /// <param name="name">
        ///     identifies the coding name for the advertisement.
        /// </param>
        /// <param name="variant">
        ///     identifies the coding variant for the language of the advertisement.
        /// </param>
        /// <param name="flow">
        ///     identifies the flow or workflow where the advertisement is presented in the application.
        /// </param>
        /// <param name="screenPath">
        ///     identifies the screen path where the advertisement is presented.
        /// </param>
        /// <param name="screenName">
        ///     identifies the screen name where the advertisement is presented.
        /// </param>
        /// <param name="mode">
        ///     identifies the mode where the advertisement is presented.
        /// </param>
        /// <param name="controlName">
        ///     identifies the name of the control that tracked click event was triggered in the advertisement.
        /// </param>
        /// <param name="localContext">
        ///     identifies the specific of the application context where this sequence is locally occurring.
        /// </param>
        /// <param name="globalContext">
        ///     identifies the global application context where this sequence is occurring.
        /// </param>
        public static async Task AdClosedAsync(AdType adType,
            string product,
            string name,
            string variant,
            string flow,
            string screenPath,
            string screenName,
            string mode,
            string controlName,
            IDictionary<string, string> localContext = null,
            string globalContext = null)
        {
            try
            {
                using (Log.TraceMethod(string.Format("adType: {0}, product: {1}, name: {2}, variant: {3}, flow: {4}, screenPath: {5}, screenName: {6}, mode: {7}, controlName: {8}, localContext: {9}, globalContext: {10}",
                    adType,
                    SafeEnquote(product),
                    SafeEnquote(name),
                    SafeEnquote(variant),
                    SafeEnquote(flow),
                    SafeEnquote(screenPath),
                    SafeEnquote(screenName),
                    SafeEnquote(mode),
                    SafeEnquote(controlName),
                    SafeSize(localContext),
                    SafeEnquote(globalContext))))
                {
                    // Validate input data
                    bool ok = true;
                    // IsDefined rejects cast integers with no named AdType member, so ToInternal
                    // below cannot throw.
                    if (!Enum.IsDefined(typeof(AdType), adType))
                    {
                        ok &= ReportValidationErr(String.Format("invalid adType arg: {0}", adType));
                    }
                    ok &= ValidateRequiredArg(product, "product", RegexCampaignProductName);
                    ok &= ValidateRequiredArg(name, "name", RegexCampaignName);
                    ok &= ValidateRequiredArg(variant, "variant", RegexCampaignVariant);
                    ok &= ValidateOptionalArg(flow, "flow", RegexFlow);
                    ok &= ValidateOptionalArg(screenPath, "screenPath", RegexScreenPath);
                    ok &= ValidateRequiredArg(screenName, "screenName", RegexScreenName);
                    ok &= ValidateOptionalArg(mode, "mode", RegexMode);
                    ok &= ValidateRequiredArg(controlName, "controlName", RegexControlName);
                    ok &= ValidateOptionalArg(globalContext, "globalContext", RegexGlobalContext);
                    // Do the work
                    if (ok)
                    {
                        // The panel is built the same way as in AdClickedAsync, for example
                        // "/setup.flow/a/b/home-dark#ok". Only the event kind (Closed) differs.
                        string panel = string.Empty;
                        if (!string.IsNullOrEmpty(flow))
                        {
                            panel += string.Format("/{0}.flow", flow);
                        }
                        if (!string.IsNullOrEmpty(screenPath))
                        {
                            panel += string.Format("/{0}", screenPath);
                        }
                        panel += string.Format("/{0}", screenName);
                        if (!string.IsNullOrEmpty(mode))
                        {
                            panel += string.Format("-{0}", mode);
                        }
                        panel += string.Format("#{0}", controlName);
                        EventingAd ad = new EventingAd(panel, new AdEventDetails(ToInternal(adType), product, name, variant));
                        EventContext context = CreateContext(localContext, globalContext);
                        EventingEvent ev = EventingUser.Closed(ad, context);
                        await AutoTracker.Instance.PostEventAsync(ev);
                    }
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }
        }

        /// <summary>
        ///     Tracks an ad event that occurred in the client software. The event indicates the advertisement is displaying.
        /// </summary>
        /// <param name="adType">
        ///     identifies the adType of the advertisement.
        /// </param>
        /// <param name="product">
        ///     identifies the name of the product.
        /// </param>
        /// <param name="name">
        ///     identifies the coding name for the advertisement.
        /// </param>
        /// <param name="variant">
        ///     identifies the coding variant for the language of the advertisement.
        /// </param>
        /// <param name="flow">
        ///     identifies the flow or workflow where the advertisement is presented in the application.
        /// </param>
        /// <param name="screenPath">
        ///     identifies the screen path where the advertisement is presented.
        /// </param>
        /// <param name="screenName">
        ///     identifies the screen name where the advertisement is presented.
        /// </param>
        /// <param name="mode">
        ///     identifies the mode where the advertisement is presented.
        /// </param>
        /// <param name="controlName">
        ///     identifies the name of the control that tracked click event was triggered in the advertisement.
        /// </param>
        /// <param name="localContext">
        ///     identifies the specific of the application context where this sequence is locally occurring.
        /// </param>
        /// <param name="globalContext">
        ///     identifies the global application context where this sequence is occurring.
        /// </param>
        public static async Task AdDisplayedAsync(AdType adType,
            string product,
            string name,
            string variant,
            string flow,
            string screenPath,
            string screenName,
            string mode,
            string controlName,
            IDictionary<string, string> localContext = null,
            string globalContext = null)
        {
            try
            {
                using (Log.TraceMethod(string.Format("adType: {0}, product: {1}, name: {2}, variant: {3}, flow: {4}, screenPath: {5}, screenName: {6}, mode: {7}, controlName: {8}, localContext: {9}, globalContext: {10}",
                    adType,
                    SafeEnquote(product),
                    SafeEnquote(name),
                    SafeEnquote(variant),
                    SafeEnquote(flow),
                    SafeEnquote(screenPath),
                    SafeEnquote(screenName),
                    SafeEnquote(mode),
                    SafeEnquote(controlName),
                    SafeSize(localContext),
                    SafeEnquote(globalContext))))
                {
                    // Validate input data
                    bool ok = true;
                    // IsDefined rejects cast integers with no named AdType member, so ToInternal
                    // below cannot throw.
                    if (!Enum.IsDefined(typeof(AdType), adType))
                    {
                        ok &= ReportValidationErr(String.Format("invalid adType arg: {0}", adType));
                    }
                    ok &= ValidateRequiredArg(product, "product", RegexCampaignProductName);
                    ok &= ValidateRequiredArg(name, "name", RegexCampaignName);
                    ok &= ValidateRequiredArg(variant, "variant", RegexCampaignVariant);
                    ok &= ValidateOptionalArg(flow, "flow", RegexFlow);
                    ok &= ValidateOptionalArg(screenPath, "screenPath", RegexScreenPath);
                    ok &= ValidateRequiredArg(screenName, "screenName", RegexScreenName);
                    ok &= ValidateOptionalArg(mode, "mode", RegexMode);
                    ok &= ValidateRequiredArg(controlName, "controlName", RegexControlName);
                    ok &= ValidateOptionalArg(globalContext, "globalContext", RegexGlobalContext);
                    // Do the work
                    if (ok)
                    {
                        // The panel is built the same way as in AdClickedAsync. The display event
                        // is raised through EventingApp and not EventingUser, because the app
                        // shows the ad without a user action.
                        string panel = string.Empty;
                        if (!string.IsNullOrEmpty(flow))
                        {
                            panel += string.Format("/{0}.flow", flow);
                        }
                        if (!string.IsNullOrEmpty(screenPath))
                        {
                            panel += string.Format("/{0}", screenPath);
                        }
                        panel += string.Format("/{0}", screenName);
                        if (!string.IsNullOrEmpty(mode))
                        {
                            panel += string.Format("-{0}", mode);
                        }
                        panel += string.Format("#{0}", controlName);
                        EventingAd ad = new EventingAd(panel, new AdEventDetails(ToInternal(adType), product, name, variant));
                        EventContext context = CreateContext(localContext, globalContext);
                        EventingEvent ev = EventingApp.Displayed(ad, context);
                        await AutoTracker.Instance.PostEventAsync(ev);
                    }
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }
        }

        /// <summary>
        ///     Tracks a button event that occurred in the client software.
        /// </summary>
        /// <param name="flow">
        ///     identifies the flow or workflow where the button is pressed in the application.
        /// </param>
        /// <param name="screenPath">
        ///     identifies the screen path where the button is pressed.
        /// </param>
        /// <param name="screenName">
        ///     identifies the screen name where the button is pressed.
        /// </param>
        /// <param name="mode">
        ///     identifies the mode where the button is pressed.
        /// </param>
        /// <param name="controlName">
        ///     identifies the name of the control that tracked click event was triggered in the app.
        /// </param>
        /// <param name="localContext">
        ///     identifies the specific of the application context where this sequence is locally occurring.
        /// </param>
        /// <param name="globalContext">
        ///     identifies the global application context where this sequence is occurring.
        /// </param>
        public static async Task ButtonClickedAsync(string flow,
            string screenPath,
            string screenName,
            string mode,
            string controlName,
            IDictionary<string, string> localContext = null,
            string globalContext = null)
        {
            // The ok flag is declared outside the try, but it is only read inside.
            bool ok = true;
            try
            {
                using (Log.TraceMethod(string.Format("flow: {0}, screenPath: {1}, screenName: {2}, mode: {3}, controlName: {4}, localContext: {5}, globalContext: {6}",
                    SafeEnquote(flow),
                    SafeEnquote(screenPath),
                    SafeEnquote(screenName),
                    SafeEnquote(mode),
                    SafeEnquote(controlName),
                    SafeSize(localContext),
                    SafeEnquote(globalContext))))
                {
                    // Validate input data
                    ok &= ValidateOptionalArg(flow, "flow", RegexFlow);
                    ok &= ValidateOptionalArg(screenPath, "screenPath", RegexScreenPath);
                    ok &= ValidateRequiredArg(screenName, "screenName", RegexScreenName);
                    ok &= ValidateOptionalArg(mode, "mode", RegexMode);
                    ok &= ValidateRequiredArg(controlName, "controlName", RegexControlName);
                    ok &= ValidateOptionalArg(globalContext, "globalContext", RegexGlobalContext);
                    // Do the work
                    if (ok)
                    {
                        // The panel has the form "[/flow.flow][/path]/screen[-mode]#control". For
                        // example, screenName "print", controlName "start" and no optional parts
                        // give "/print#start".
                        string panel = string.Empty;
                        if (!string.IsNullOrEmpty(flow))
                        {
                            panel += string.Format("/{0}.flow", flow);
                        }
                        if (!string.IsNullOrEmpty(screenPath))
                        {
                            panel += string.Format("/{0}", screenPath);
                        }
                        panel += string.Format("/{0}", screenName);
                        if (!string.IsNullOrEmpty(mode))
                        {
                            panel += string.Format("-{0}", mode);
                        }
                        panel += string.Format("#{0}", controlName);
                        // No extra details are attached to button clicks. The panel string is the
                        // only payload besides the context.
                        EventingButton button = new EventingButton(panel, null);

                        EventContext context = CreateContext(localContext, globalContext);
                        EventingEvent ev = EventingUser.Clicked(button, context);
                        await AutoTracker.Instance.PostEventAsync(ev);
                    }
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }
        }

        /// <summary>
        ///     Tracks a checkbox event that occurred in the client software.
        /// </summary>
        /// <param name="isChecked">
        ///     identifies whether the checkbox is set at the time the checkbox state changes.
        /// </param>
        /// <param name="flow">
        ///     identifies the flow or workflow where the checkbox is pressed in the application.
        /// </param>
        /// <param name="screenPath">
        ///     identifies the screen path where the checkbox is pressed.
        /// </param>
        /// <param name="screenName">
        ///     identifies the screen name where the checkbox is pressed.
        /// </param>
        /// <param name="mode">
        ///     identifies the mode where the checkbox is pressed.
        /// </param>
        /// <param name="controlName">
        ///     identifies the name of the control that tracked click event was triggered in the app.
        /// </param>
        /// <param name="localContext">
        ///     identifies the specific of the application context where this sequence is locally occurring.
        /// </param>
        /// <param name="globalContext">
        ///     identifies the global application context where this sequence is occurring.
        /// </param>
        public static async Task CheckboxChangedAsync(bool isChecked,
            string flow,
            string screenPath,
            string screenName,
            string mode,
            string controlName,
            IDictionary<string, string> localContext = null,
            string globalContext = null)
        {
            bool ok = true;
            try
            {
                // The two format pieces are joined with no separator, so the log shows
                // "controlName: ..." immediately followed by "localContext: ...".
                using (Log.TraceMethod(string.Format("isChecked: {0}, flow: {1}, screenPath: {2}, screenName: {3}, mode: {4}, controlName: {5}" +
                    "localContext: {6}, globalContext: {7}",
                    isChecked,
                    SafeEnquote(flow),
                    SafeEnquote(screenPath),
                    SafeEnquote(screenName),
                    SafeEnquote(mode),
                    SafeEnquote(controlName),
                    SafeSize(localContext),
                    SafeEnquote(globalContext))))
                {
                    // Validate input data
                    ok &= ValidateOptionalArg(flow, "flow", RegexFlow);
                    ok &= ValidateOptionalArg(screenPath, "screenPath", RegexScreenPath);
                    ok &= ValidateRequiredArg(screenName, "screenName", RegexScreenName);
                    ok &= ValidateOptionalArg(mode, "mode", RegexMode);
                    ok &= ValidateRequiredArg(controlName, "controlName", RegexControlName);
                    ok &= ValidateOptionalArg(globalContext, "globalContext", RegexGlobalContext);
                    // Do the work
                    if (ok)
                    {
                        // The panel has the same form as for buttons. The checked state is not in
                        // the panel; it decides which event kind is raised below.
                        string panel = string.Empty;
                        if (!string.IsNullOrEmpty(flow))
                        {
                            panel += string.Format("/{0}.flow", flow);
                        }
                        if (!string.IsNullOrEmpty(screenPath))
                        {
                            panel += string.Format("/{0}", screenPath);
                        }
                        panel += string.Format("/{0}", screenName);
                        if (!string.IsNullOrEmpty(mode))
                        {
                            panel += string.Format("-{0}", mode);
                        }
                        panel += string.Format("#{0}", controlName);
                        EventingCheckbox checkbox = new EventingCheckbox(panel, null);

                        EventContext context = CreateContext(localContext, globalContext);
                        // A checkbox change becomes one of two separate event kinds, Checked or
                        // Unchecked, not one event carrying a flag.
                        EventingEvent ev = isChecked
                            ? EventingUser.Checked(checkbox, context)
                            : EventingUser.Unchecked(checkbox, context);
                        await AutoTracker.Instance.PostEventAsync(ev);
                    }
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }
        }

        /// <summary>
        ///     Tracks a form submitted event that occurred in the client software.
        /// </summary>
        /// <param name="orgName">
        ///     Identifies the name of the organization that owns the client software.
        /// </param>
        /// <param name="codeName">
        ///     Identifies the name of the product/file that owns form.
        /// </param>
        /// <param name="formName">
        ///     Identifies the name of the form that was submitted.
        /// </param>
        /// <param name="version">
        ///     Identifies the form version.
        /// </param>
        /// <param name="details">
        ///     Describes form specific details.
        /// </param>
        /// <param name="localContext">
        ///     Identifies the specific of the application context where this sequence is locally occurring.
        /// </param>
        /// <param name="globalContext">
        ///     Identifies the global application context where this sequence is occurring.
        /// </param>
        public static async Task FormSubmittedAsync(string orgName,
            string codeName,
            string formName,
            string version,
            IDictionary<string, string> details,
            IDictionary<string, string> localContext = null,
            string globalContext = null)
        {
            try
            {
                using (Log.TraceMethod(string.Format("orgName: {0}, codeName: {1}, formName: {2}, version: {3}, details: {4}, localContext: {5}, globalContext: {6}",
                    SafeEnquote(orgName),
                    SafeEnquote(codeName),
                    SafeEnquote(formName),
                    SafeEnquote(version),
                    SafeSize(details),
                    SafeSize(localContext),
                    SafeEnquote(globalContext))))
                {
                    // Validate input data
                    bool ok = true;
                    ok &= ValidateRequiredArg(orgName, "orgName", RegexOrgName);
                    ok &= ValidateRequiredArg(codeName, "codeName", RegexCodeName);
                    ok &= ValidateRequiredArg(formName, "formName", RegexFormName);
                    ok &= ValidateRequiredArg(version, "version", RegexVersion1Dot);
                    // A null details dictionary is refused. An empty dictionary is accepted and
                    // sent as an empty form.
                    if (details == null)
                    {
                        ok &= ReportValidationErr("invalid details arg: (null)");

                    }
                    ok &= ValidateOptionalArg(globalContext, "globalContext", RegexGlobalContext);
                    // Do the work
                    if (ok)
                    {
                        // For example, orgName "acme", codeName "app", formName "sign_up" and
                        // version "1.0" give "x-acme_app_form_sign_up/1.0". The org and code names
                        // allow no underscores, which keeps the segments apart.
                        GenericForm form = new GenericForm(string.Format("x-{0}_{1}_form_{2}/{3}", orgName, codeName, formName, version), details);
                        EventContext context = CreateContext(localContext, globalContext);
                        EventingEvent ev = EventingUser.Submitted(form, context);
                        await AutoTracker.Instance.PostEventAsync(ev);
                    }
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }
        }

        /// <summary>
        ///     Tracks a hyperlink event that occurred in the client software.
        /// </summary>
        /// <param name="flow">
        ///     identifies the flow or workflow where the hyperlink is clicked in the application.
        /// </param>
        /// <param name="screenPath">
        ///     identifies the screen path where the hyperlink is clicked.
        /// </param>
        /// <param name="screenName">
        ///     identifies the screen name where the hyperlink is clicked.
        /// </param>
        /// <param name="mode">
        ///     identifies the mode where the hyperlink is clicked.
        /// </param>
        /// <param name="controlName">
        ///     identifies the name of the control that tracked click event was triggered in the app.
        /// </param>
        /// <param name="localContext">
        ///     identifies the specific of the application context where this sequence is locally occurring.
        /// </param>
        /// <param name="globalContext">
        ///     identifies the global application context where this sequence is occurring.
        /// </param>
        public static async Task HyperlinkClickedAsync(string flow,
            string screenPath,
            string screenName,
            string mode,
            string controlName,
            IDictionary<string, string> localContext = null,
            string globalContext = null)
        {
            bool ok = true;
            try
            {
                using (Log.TraceMethod(string.Format("flow: {0}, screenPath: {1}, screenName: {2}, mode: {3}, controlName: {4}, localContext: {5}, globalContext: {6}",
                    SafeEnquote(flow),
                    SafeEnquote(screenPath),
                    SafeEnquote(screenName),
                    SafeEnquote(mode),
                    SafeEnquote(controlName),
                    SafeSize(localContext),
                    SafeEnquote(globalContext))))
                {
                    // Validate input data
                    ok &= ValidateOptionalArg(flow, "flow", RegexFlow);
                    ok &= ValidateOptionalArg(screenPath, "screenPath", RegexScreenPath);
                    ok &= ValidateRequiredArg(screenName, "screenName", RegexScreenName);
                    ok &= ValidateOptionalArg(mode, "mode", RegexMode);
                    ok &= ValidateRequiredArg(controlName, "controlName", RegexControlName);
                    ok &= ValidateOptionalArg(globalContext, "globalContext", RegexGlobalContext);
                    // Do the work
                    if (ok)
                    {
                        // The panel has the same form as for buttons, except that the control part
                        // gets a "url_" prefix. For example, "/help#url_faq".
                        string panel = string.Empty;
                        if (!string.IsNullOrEmpty(flow))
                        {
                            panel += string.Format("/{0}.flow", flow);
                        }
                        if (!string.IsNullOrEmpty(screenPath))
                        {
                            panel += string.Format("/{0}", screenPath);
                        }
                        panel += string.Format("/{0}", screenName);
                        if (!string.IsNullOrEmpty(mode))
                        {
                            panel += string.Format("-{0}", mode);
                        }
                        // The "url_" prefix tells hyperlink controls apart from button or tile
                        // controls that share a name on the same screen.
                        panel += string.Format("#url_{0}", controlName);
                        EventingHyperlink link = new EventingHyperlink(panel, null);

                        EventContext context = CreateContext(localContext, globalContext);
                        EventingEvent ev = EventingUser.Clicked(link, context);
                        await AutoTracker.Instance.PostEventAsync(ev);
                    }
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }
        }

        /// <summary>
        ///     Tracks a report generated event that occurred in the client software.
        /// </summary>
        /// <param name="orgName">
        ///     Identifies the name of the organization that owns the client software.
        /// </param>
        /// <param name="codeName">
        ///     Identifies the name of the product/file that owns report.
        /// </param>
        /// <param name="reportName">
        ///     Identifies the name of the report that was generated.
        /// </param>
        /// <param name="version">
        ///     Identifies the report version.
        /// </param>
        /// <param name="details">
        ///     Describes report specific details.
        /// </param>
        /// <param name="localContext">
        ///     Identifies the specific of the application context where this sequence is locally occurring.
        /// </param>
        /// <param name="globalContext">
        ///     Identifies the global application context where this sequence is occurring.
        /// </param>
        public static async Task ReportGeneratedAsync(string orgName,
            string codeName,
            string reportName,
            string version,
            IDictionary<string, string> details,
            IDictionary<string, string> localContext = null,
            string globalContext = null)
        {
            try
            {
                using (Log.TraceMethod(string.Format("orgName: {0}, codeName: {1}, reportName: {2}, version: {3}, details: {4}, localContext: {5}, globalContext: {6}",
                    SafeEnquote(orgName),
                    SafeEnquote(codeName),
                    SafeEnquote(reportName),
                    SafeEnquote(version),
                    SafeSize(details),
                    SafeSize(localContext),
                    SafeEnquote(globalContext))))
                {
                    // Validate input data
                    bool ok = true;
                    ok &= ValidateRequiredArg(orgName, "orgName", RegexOrgName);
                    ok &= ValidateRequiredArg(codeName, "codeName", RegexCodeName);
                    ok &= ValidateRequiredArg(reportName, "reportName", RegexReportName);
                    ok &= ValidateRequiredArg(version, "version", RegexVersion1Dot);
                    // A null details dictionary is refused. An empty one is accepted.
                    if (details == null)
                    {
                        ok &= ReportValidationErr("invalid details arg: (null)");

                    }
                    ok &= ValidateOptionalArg(globalContext, "globalContext", RegexGlobalContext);
                    // Do the work
                    if (ok)
                    {
                        // For example, "acme", "app", "usage" and "2.1" give
                        // "x-acme_app_report_usage/2.1". This has the same layout as form keys,
                        // with "report" in place of "form".
                        GenericReport report = new GenericReport(string.Format("x-{0}_{1}_report_{2}/{3}", orgName, codeName, reportName, version),
                            details);
                        EventContext context = CreateContext(localContext, globalContext);
                        // A report is raised through EventingApp (Generated), because the app
                        // produces it, whereas a form is raised through EventingUser (Submitted).
                        EventingEvent ev = EventingApp.Generated(report, context);
                        await AutoTracker.Instance.PostEventAsync(ev);
                    }
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }
        }

        /// <summary>
        ///     Tracks a screen event that occurred in the client software.
        /// </summary>
        /// <param name="flow">
        ///     Identifies the flow or workflow where the screen is displayed to the user.
        /// </param>
        /// <param name="screenPath">
        ///     Identifies the screen path where the screen is being displayed.
        /// </param>
        /// <param name="screenName">
        ///     Identifies the screen name where the screen is being displayed.
        /// </param>
        /// <param name="mode">
        ///     Identifies the mode where the screen is being displayed.
        /// </param>
        /// <param name="localContext">
        ///     Identifies the specific of the application context where this sequence is locally occurring.
        /// </param>
        /// <param name="globalContext">
        ///     Identifies the global application context where this sequence is occurring.
        /// </param>
        public static async Task ScreenDisplayedAsync(string flow,
            string screenPath,
            string screenName,
            string mode,
            IDictionary<string, string> localContext = null,
            string globalContext = null)
        {
            bool ok = true;
            try
            {
                using (Log.TraceMethod(string.Format("flow: {0}, screenPath: {1}, screenName: {2}, mode: {3}, localContext: {4}, globalContext: {5}",
                    SafeEnquote(flow),
                    SafeEnquote(screenPath),
                    SafeEnquote(screenName),
                    SafeEnquote(mode),
                    SafeSize(localContext),
                    SafeEnquote(globalContext))))
                {
                    // Validate input data
                    ok &= ValidateOptionalArg(flow, "flow", RegexFlow);
                    ok &= ValidateOptionalArg(screenPath, "screenPath", RegexScreenPath);
                    ok &= ValidateRequiredArg(screenName, "screenName", RegexScreenName);
                    ok &= ValidateOptionalArg(mode, "mode", RegexMode);
                    ok &= ValidateOptionalArg(globalContext, "globalContext", RegexGlobalContext);
                    // Do the work
                    if (ok)
                    {
                        // Screen panels have no "#control" part. The string ends at the screen
                        // name or the mode, for example "/setup.flow/home-dark".
                        string panel = string.Empty;
                        if (!string.IsNullOrEmpty(flow))
                        {
                            panel += string.Format("/{0}.flow", flow);
                        }
                        if (!string.IsNullOrEmpty(screenPath))
                        {
                            panel += string.Format("/{0}", screenPath);
                        }
                        panel += string.Format("/{0}", screenName);
                        if (!string.IsNullOrEmpty(mode))
                        {
                            panel += string.Format("-{0}", mode);
                        }
                        EventingScreen screen = new EventingScreen(panel, null);
                        EventContext context = CreateContext(localContext, globalContext);
                        EventingEvent ev = EventingApp.Displayed(screen, context);
                        await AutoTracker.Instance.PostEventAsync(ev);
                    }
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }
        }

        /// <summary>
        ///     Tracks a tile event that occurred in the client software.
        /// </summary>
        /// <param name="flow">
        ///     identifies the flow or workflow where the tile is clicked in the application.
        /// </param>
        /// <param name="screenPath">
        ///     identifies the screen path where the tile is clicked.
        /// </param>
        /// <param name="screenName">
        ///     identifies the screen name where the tile is clicked.
        /// </param>
        /// <param name="mode">
        ///     identifies the mode where the tile is clicked.
        /// </param>
        /// <param name="controlName">
        ///     identifies the name of the control that tracked click event was triggered in the app.
        /// </param>
        /// <param name="localContext">
        ///     identifies the specific of the application context where this sequence is locally occurring.
        /// </param>
        /// <param name="globalContext">
        ///     identifies the global application context where this sequence is occurring.
        /// </param>
        public static async Task TileClickedAsync(string flow,
            string screenPath,
            string screenName,
            string mode,
            string controlName,
            IDictionary<string, string> localContext = null,
            string globalContext = null)
        {
            bool ok = true;
            try
            {
                using (Log.TraceMethod(string.Format("flow: {0}, screenPath: {1}, screenName: {2}, mode: {3}, controlName: {4}, localContext: {5}, globalContext: {6}",
                    SafeEnquote(flow),
                    SafeEnquote(screenPath),
                    SafeEnquote(screenName),
                    SafeEnquote(mode),
                    SafeEnquote(controlName),
                    SafeSize(localContext),
                    SafeEnquote(globalContext))))
                {
                    // Validate input data
                    ok &= ValidateOptionalArg(flow, "flow", RegexFlow);
                    ok &= ValidateOptionalArg(screenPath, "screenPath", RegexScreenPath);
                    ok &= ValidateRequiredArg(screenName, "screenName", RegexScreenName);
                    ok &= ValidateOptionalArg(mode, "mode", RegexMode);
                    ok &= ValidateRequiredArg(controlName, "controlName", RegexControlName);
                    ok &= ValidateOptionalArg(globalContext, "globalContext", RegexGlobalContext);
                    // Do the work
                    if (ok)
                    {
                        // The panel has the same form as for buttons, for example
                        // "/home#tile_scan".
                        string panel = string.Empty;
                        if (!string.IsNullOrEmpty(flow))
                        {
                            panel += string.Format("/{0}.flow", flow);
                        }
                        if (!string.IsNullOrEmpty(screenPath))
                        {
                            panel += string.Format("/{0}", screenPath);
                        }
                        panel += string.Format("/{0}", screenName);
                        if (!string.IsNullOrEmpty(mode))
                        {
                            panel += string.Format("-{0}", mode);
                        }
                        panel += string.Format("#{0}", controlName);
                        EventingTile tile = new EventingTile(panel, null);
                        EventContext context = CreateContext(localContext, globalContext);
                        EventingEvent ev = EventingUser.Clicked(tile, context);
                        await AutoTracker.Instance.PostEventAsync(ev);
                    }
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }
        }

        /// <summary>
        ///     Tracks a URL launch event that occurred in the client software.
        /// </summary>
        /// <param name="url">
        ///     Identifies the hyperlink for the reference site.
        /// </param>
        /// <param name="localContext">
        ///     Identifies the specific of the application context where this sequence is locally occurring.
        /// </param>
        /// <param name="globalContext">
        ///     Identifies the global application context where this sequence is occurring.
        /// </param>
        public static async Task UrlLaunchedAsync(
            Uri url,
            IDictionary<string, string> localContext = null,
            string globalContext = null)
        {
            bool ok = true;
            try
            {
                using (Log.TraceMethod(string.Format("url: {0}, localContext: {1}, globalContext: {2}",
                    url?.ToString() ?? "(null)",
                    SafeSize(localContext),
                    SafeEnquote(globalContext))))
                {
                    // GetComponents keeps only the scheme, host, port and path. The query,
                    // fragment and user info are dropped, so they are never validated or sent. A
                    // null url gives null here, which the required check below then rejects.
                    string urlNoPii = url?.GetComponents(UriComponents.Scheme | UriComponents.Host | UriComponents.Port | UriComponents.Path, UriFormat.UriEscaped);
                    // Validate input data
                    ok &= ValidateRequiredArg(urlNoPii, "urlNoPii", RegexUrlNoQuery);
                    ok &= ValidateOptionalArg(globalContext, "globalContext", RegexGlobalContext);
                    // Do the work
                    if (ok)
                    {
                        EventingUrl eventingUrl = new EventingUrl(urlNoPii, null);
                        EventContext context = CreateContext(localContext, globalContext);
                        EventingEvent ev = EventingApp.Launched(eventingUrl, context);
                        await AutoTracker.Instance.PostEventAsync(ev);
                    }
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }
        }
        #endregion // Events

        #region Tasks
        #region Device Config
        /// <summary>
        ///     Tracks a completion event of a device config task sequence event that occurred in the client software.
        /// </summary>
        /// <param name="taskHandle">
        ///     Identifies the started task that you are tracking.
        /// </param>
        /// <param name="taskResult">
        ///     Identifies whether the task succeeded, failed, or is unknown (with optional spi/vendor extension for sub-status).
        /// </param>
        /// <param name="settingType">
        ///     Identifies the name of the device setting that was modified by this action.
        /// </param>
        public static async Task DeviceConfigCompletedAsync(DeviceConfigTaskHandle taskHandle, string taskResult, ConfigurationSettingType settingType)
        {
            try
            {
                using (Log.TraceMethod(string.Format("taskHandle: {0}, taskResult: {1}, setting: {2}", taskHandle, SafeEnquote(taskResult), settingType)))
                {
                    // Validate input data
                    bool ok = true;
                    // The "as" cast yields null both for an empty handle and for a handle that
                    // holds a different task type. Both cases are reported as the same validation
                    // error.
                    DeviceConfigTask task = taskHandle.InitiatedEventingTask as DeviceConfigTask;
                    if (task == null)
                    {
                        ok &= ReportValidationErr("null or invalid taskHandle arg");
                    }
                    ok &= ValidateRequiredArg(taskResult, "taskResult", RegexTaskResult);
                    // IsDefined keeps ToInternal(settingType) below from reaching its throwing
                    // default.
                    if (!Enum.IsDefined(typeof(ConfigurationSettingType), settingType))
                    {
                        ok &= ReportValidationErr(String.Format("invalid settingType arg: {0}", settingType));
                    }
                    // Do the work
                    if (ok)
                    {
                        var details = new DeviceConfigTaskDetails(ToInternal(settingType));
                        // This line dereferences task, and it is reached only when ok is true,
                        // which needs task to be non-null.
                        EventingEvent ev = task.Completed(taskResult, details);
                        // The task's Completed event is posted before the handle field is cleared.
                        await AutoTracker.Instance.PostEventAsync(ev);

                        // Done with the task, so clear out the handle
                        taskHandle.InitiatedEventingTask = null;
                    }
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }
        }

        /// <summary>
        ///     Tracks an initiated event of a device config task sequence event that occurred in the client software.
        /// </summary>
        /// <param name="localContext">
        ///     identifies the specific of the application context where this sequence is locally occurring.
        /// </param>
        /// <param name="globalContext">
        ///     identifies the global application context where this sequence is occurring.
        /// </param>
        public static async Task<DeviceConfigTaskHandle> DeviceConfigInitiatedAsync(
            IDictionary<string, string> localContext = null,
            string globalContext = null)
        {
            bool ok = true;
            // The default handle has a null task. If validation or posting fails, the caller gets
            // this empty handle back, and a later Completed call reports it as invalid.
            DeviceConfigTaskHandle taskHandle = new DeviceConfigTaskHandle();

            try
            {
                using (Log.TraceMethod(string.Format("localContext: {0}, globalContext: {1}",
                    SafeSize(localContext),
                    SafeEnquote(globalContext))))
                {
                    // Validate input data
                    ok &= ValidateOptionalArg(globalContext, "globalContext", RegexGlobalContext);
                    // Do the work
                    if (ok)
                    {
                        EventContext context = CreateContext(localContext, globalContext);
                        var task = new DeviceConfigTask(context);
                        EventingEvent ev = task.Initiated();
                        await AutoTracker.Instance.PostEventAsync(ev);
                        // The task is stored only after its Initiated event has been posted. If
                        // the post throws, the handle stays empty.
                        taskHandle.InitiatedEventingTask = task;
                    }
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }

            return taskHandle;
        }
        #endregion // Device Config

        #region Device Connect
        /// <summary>
        ///     Tracks a completion event of a device connect task sequence event that occurred in the client software.
        /// </summary>
        /// <param name="taskHandle">
        ///     Identifies the started task that you are tracking.
        /// </param>
        /// <param name="taskResult">
        ///     Identifies whether the task succeeded, failed, or is unknown (with optional spi/vendor extension for sub-status).
        /// </param>
        /// <param name="scenarioType">
        ///     Identifies the connect scenario (such as ADD or CONNECT or CONVERT or RECONFIGURE).
        /// </param>
        /// <param name="methodType">
        ///     Identifies the connect method (such as USB or WIFI or WIFI PLUS USB etc.).
        /// </param>
        public static async Task DeviceConnectCompletedAsync(DeviceConnectTaskHandle taskHandle, string taskResult, ConnectionScenarioType scenarioType, ConnectionMethodType methodType)
        {
            try
            {
                using (Log.TraceMethod(string.Format("taskHandle: {0}, taskResult: {1}, scenarioType: {2}, method: {3}",
                    taskHandle,
                    SafeEnquote(taskResult),
                    scenarioType,
                    methodType)))
                {
                    // Validate input data
                    bool ok = true;
                    // The "as" cast yields null both for an empty handle and for a handle of
                    // another task type.
                    DeviceConnectTask task = taskHandle.InitiatedEventingTask as DeviceConnectTask;
                    if (task == null)
                    {
                        ok &= ReportValidationErr("null or invalid taskHandle arg");
                    }
                    ok &= ValidateRequiredArg(taskResult, "taskResult", RegexTaskResult);
                    // IsDefined on both enums keeps the ToInternal calls below from throwing.
                    if (!Enum.IsDefined(typeof(ConnectionScenarioType), scenarioType))
                    {
                        ok &= ReportValidationErr(String.Format("invalid scenarioType arg: {0}", scenarioType));
                    }
                    if (!Enum.IsDefined(typeof(ConnectionMethodType), methodType))
                    {
                        ok &= ReportValidationErr(String.Format("invalid methodType arg: {0}", methodType));
                    }
                    // Do the work
                    if (ok)
                    {
                        var details = new DeviceConnectTaskDetails(ToInternal(scenarioType), ToInternal(methodType));
                        EventingEvent ev = task.Completed(taskResult, details);
                        // The task's Completed event is posted before the handle field is cleared.
                        await AutoTracker.Instance.PostEventAsync(ev);

                        // Done with the task, so clear out the handle
                        taskHandle.InitiatedEventingTask = null;
                    }
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }
        }

        /// <summary>
        ///     Tracks an initiated event of a device connect task sequence event that occurred in the client software.
        /// </summary>
        /// <param name="localContext">
        ///     identifies the specific of the application context where this sequence is locally occurring.
        /// </param>
        /// <param name="globalContext">
        ///     identifies the global application context where this sequence is occurring.
        /// </param>
        public static async Task<DeviceConnectTaskHandle> DeviceConnectInitiatedAsync(
            IDictionary<string, string> localContext = null,
            string globalContext = null)
        {
            bool ok = true;
            // The default handle has a null task and is returned if anything below fails.
            DeviceConnectTaskHandle taskHandle = new DeviceConnectTaskHandle();

            try
            {
                using (Log.TraceMethod(string.Format("localContext: {0}, globalContext: {1}",
                    SafeSize(localContext),
                    SafeEnquote(globalContext))))
                {
                    // Validate input data
                    ok &= ValidateOptionalArg(globalContext, "globalContext", RegexGlobalContext);
                    // Do the work
                    if (ok)
                    {
                        EventContext context = CreateContext(localContext, globalContext);
                        var task = new DeviceConnectTask(context);
                        EventingEvent ev = task.Initiated();
                        await AutoTracker.Instance.PostEventAsync(ev);
                        // The task is stored only after its Initiated event has been posted.
                        taskHandle.InitiatedEventingTask = task;
                    }
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }

            return taskHandle;
        }
        #endregion // Device Connect

        #region File Send To
        /// <summary>
        ///     Tracks a completion event of a file send to task sequence event that occurred in the client software.
        /// </summary>
        /// <param name="taskHandle">
        ///     Identifies the started task that you are tracking.
        /// </param>
        /// <param name="taskResult">
        ///     Identifies whether the task succeeded, failed, or is unknown (with optional spi/vendor extension for sub-status).
        /// </param>
        /// <param name="shortcutType">
        ///     Identifies the shortcut pushed to get the file.
        /// </param>
        /// <param name="shortcutVarianceType">
        ///     Identifies the variance of the shortcut pushed to get this file.
        /// </param>
        /// <param name="mimeType">
        ///     Identifies the format of the image.
        /// </param>
        /// <param name="destinationType">
        ///     Identifies the destination for send as.
        /// </param>
        /// <param name="pages">
        ///     Identifies the number of pages/items associated with the image.
        /// </param>
        public static async Task FileSendToCompletedAsync(FileSendToTaskHandle taskHandle,
            string taskResult,
            FileShortcutType shortcutType,
            FileShortcutVarianceType shortcutVarianceType,
            FileMimeType mimeType,
            FileDestinationType destinationType,
            int pages)
        {
            try
            {
                using (Log.TraceMethod(string.Format("taskHandle: {0}, taskResult: {1}, shortcutType: {2}, shortcutVarianceType: {3}, mimeType: {4}, destination: {5}, pages: {6}",
                    taskHandle,
                    SafeEnquote(taskResult),
                    shortcutType,
                    shortcutVarianceType,
                    mimeType,
                    destinationType,
                    pages)))
                {
                    // Validate input data
                    bool ok = true;
                    // The "as" cast yields null both for an empty handle and for a handle of
                    // another task type.
                    FileSendToTask task = taskHandle.InitiatedEventingTask as FileSendToTask;
                    if (task == null)
                    {
                        ok &= ReportValidationErr("null or invalid taskHandle arg");
                    }
                    ok &= ValidateRequiredArg(taskResult, "taskResult", RegexTaskResult);
                    if (!Enum.IsDefined(typeof(FileShortcutType), shortcutType))
                    {
                        ok &= ReportValidationErr(String.Format("invalid shortcutType arg: {0}", shortcutType));
                    }
                    if (!Enum.IsDefined(typeof(FileShortcutVarianceType), shortcutVarianceType))
                    {
                        ok &= ReportValidationErr(String.Format("invalid shortcutVarianceType arg: {0}", shortcutVarianceType));
                    }
                    if (!Enum.IsDefined(typeof(FileMimeType), mimeType))
                    {
                        ok &= ReportValidationErr(String.Format("invalid mimeType arg: {0}", mimeType));
                    }
                    if (!Enum.IsDefined(typeof(FileDestinationType), destinationType))
                    {
                        ok &= ReportValidationErr(String.Format("invalid destinationType arg: {0}", destinationType));
                    }
                    // A page count of zero is accepted; only negative counts are refused.
                    if (pages < 0)
                    {
                        ok &= ReportValidationErr(String.Format("invalid pages arg: {0}", pages));
                    }
                    // Do the work
                    if (ok)
                    {
                        // ToInternal maps by member name, not by number. For example,
                        // FileMimeType.ImageJpg is 3 here, while ScanMimeType.ImageJpg is 5.
                        var details = new FileSendToTaskDetails(ToInternal(shortcutType), ToInternal(shortcutVarianceType), ToInternal(mimeType), ToInternal(destinationType), pages);
                        EventingEvent ev = task.Completed(taskResult, details);
                        await AutoTracker.Instance.PostEventAsync(ev);
                    }

                    // Done with the task, so clear out the handle
                    taskHandle.InitiatedEventingTask = null;
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }
        }

        /// <summary>
        ///     Tracks an initiated event of a file send to task sequence event that occurred in the client software.
        /// </summary>
        /// <param name="localContext">
        ///     identifies the specific of the application context where this sequence is locally occurring.
        /// </param>
        /// <param name="globalContext">
        ///     identifies the global application context where this sequence is occurring.
        /// </param>
        public static async Task<FileSendToTaskHandle> FileSendToInitiatedAsync(
            IDictionary<string, string> localContext = null,
            string globalContext = null)
        {
            bool ok = true;
            // The default handle has a null task and is returned if anything below fails.
            FileSendToTaskHandle taskHandle = new FileSendToTaskHandle();

            try
            {
                using (Log.TraceMethod(string.Format("localContext: {0}, globalContext: {1}",
                    SafeSize(localContext),
                    SafeEnquote(globalContext))))
                {
                    // Validate input data
                    ok &= ValidateOptionalArg(globalContext, "globalContext", RegexGlobalContext);
                    // Do the work
                    if (ok)
                    {
                        EventContext context = CreateContext(localContext, globalContext);
                        var task = new FileSendToTask(context);
                        EventingEvent ev = task.Initiated();
                        await AutoTracker.Instance.PostEventAsync(ev);
                        // The task is stored only after its Initiated event has been posted.
                        taskHandle.InitiatedEventingTask = task;
                    }
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }

            return taskHandle;
        }
        #endregion // File Send To

        #region Print Basic
        /// <summary>
        ///     Tracks a completion event of a print basic task sequence event that occurred in the client software.
        /// </summary>
        /// <param name="taskHandle">
        ///     Identifies the started task that you are tracking.
        /// </param>
        /// <param name="taskResult">
        ///     Identifies whether the task succeeded, failed, or is unknown (with optional spi/vendor extension for sub-status).
        /// </param>
        /// <param name="subsystemType">
        ///     Identifies the printing subsystem technology (such as IPP or NATIVE or UNKNOWN).
        /// </param>
        /// <param name="itemType">
        ///     Identifies the information about the item being printed.
        /// </param>
        /// <param name="mimeType">
        ///     Identifies the source mime type
        /// </param>
        /// <param name="pageSizeType">
        ///     Identifies the page size that the item will be printed.
        /// </param>
        /// <param name="paperSize">
        ///     Identifies the size of paper in the selected paper handling method(s).
        /// </param>
        /// <param name="pages">
        ///     Identifies the number of pages being printed.
        /// </param>
        public static async Task PrintBasicCompletedAsync(PrintBasicTaskHandle taskHandle,
            string taskResult,
            PrintSubsystemType subsystemType,
            PrintItemType itemType,
            PrintMimeType mimeType,
            PrintPageSizeType pageSizeType,
            string paperSize,
            int pages)
        {
            try
            {
                using (Log.TraceMethod(string.Format("taskHandle: {0}, taskResult: {1}, subsystemType: {2}, itemType: {3}, mimeType: {4}, pageSizeType: {5}, paperSize: {6}, pages: {7}",
                    taskHandle,
                    SafeEnquote(taskResult),
                    subsystemType,
                    itemType,
                    mimeType,
                    pageSizeType,
                    SafeEnquote(paperSize),
                    pages)))
                {
                    // Validate input data
                    bool ok = true;
                    // The "as" cast yields null both for an empty handle and for a handle of
                    // another task type.
                    PrintBasicTask task = taskHandle.InitiatedEventingTask as PrintBasicTask;
                    if (task == null)
                    {
                        ok &= ReportValidationErr("null or invalid taskHandle arg");
                    }
                    ok &= ValidateRequiredArg(taskResult, "taskResult", RegexTaskResult);
                    if (!Enum.IsDefined(typeof(PrintSubsystemType), subsystemType))
                    {
                        ok &= ReportValidationErr(String.Format("invalid subsystemType arg: {0}", subsystemType));
                    }
                    if (!Enum.IsDefined(typeof(PrintItemType), itemType))
                    {
                        ok &= ReportValidationErr(String.Format("invalid itemType arg: {0}", itemType));
                    }
                    if (!Enum.IsDefined(typeof(PrintMimeType), mimeType))
                    {
                        ok &= ReportValidationErr(String.Format("invalid mimeType arg: {0}", mimeType));
                    }
                    if (!Enum.IsDefined(typeof(PrintPageSizeType), pageSizeType))
                    {
                        ok &= ReportValidationErr(String.Format("invalid pageSizeType arg: {0}", pageSizeType));
                    }
                    // paperSize is free text in the RegexPaperSize shape, for example "Letter". It
                    // is separate from the pageSizeType enum.
                    ok &= ValidateRequiredArg(paperSize, "paperSize", RegexPaperSize);
                    // A page count of zero is accepted; only negative counts are refused.
                    if (pages < 0)
                    {
                        ok &= ReportValidationErr(String.Format("invalid pages arg: {0}", pages));
                    }
                    // Do the work
                    if (ok)
                    {
                        var details = new PrintBasicTaskDetails(ToInternal(subsystemType), ToInternal(itemType), ToInternal(mimeType), ToInternal(pageSizeType), paperSize, pages);
                        EventingEvent ev = task.Completed(taskResult, details);
                        // The task's Completed event is posted before the handle field is cleared.
                        await AutoTracker.Instance.PostEventAsync(ev);

                        // Done with the task, so clear out the handle
                        taskHandle.InitiatedEventingTask = null;
                    }
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }
        }

        /// <summary>
        ///     Tracks an initiated event of a print basic task sequence event that occurred in the client software.
        /// </summary>
        /// <param name="localContext">
        ///     identifies the specific of the application context where this sequence is locally occurring.
        /// </param>
        /// <param name="globalContext">
        ///     identifies the global application context where this sequence is occurring.
        /// </param>
        public static async Task<PrintBasicTaskHandle> PrintBasicInitiatedAsync(
            IDictionary<string, string> localContext = null,
            string globalContext = null)
        {
            bool ok = true;
            // The default handle has a null task and is returned if anything below fails.
            PrintBasicTaskHandle taskHandle = new PrintBasicTaskHandle();

            try
            {
                using (Log.TraceMethod(string.Format("localContext: {0}, globalContext: {1}",
                    SafeSize(localContext),
                    SafeEnquote(globalContext))))
                {
                    // Validate input data
                    ok &= ValidateOptionalArg(globalContext, "globalContext", RegexGlobalContext);
                    // Do the work
                    if (ok)
                    {
                        EventContext context = CreateContext(localContext, globalContext);
                        var task = new PrintBasicTask(context);
                        EventingEvent ev = task.Initiated();
                        await AutoTracker.Instance.PostEventAsync(ev);
                        // The task is stored only after its Initiated event has been posted.
                        taskHandle.InitiatedEventingTask = task;
                    }
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }

            return taskHandle;
        }
        #endregion // Print Basic

        #region Scan Acquire
        /// <summary>
        ///     Tracks a completion event of a scan acquire task sequence event that occurred in the client software.
        /// </summary>
        /// <param name="taskHandle">
        ///     Identifies the started task that you are tracking.
        /// </param>
        /// <param name="taskResult">
        ///     Identifies whether the task succeeded, failed, or is unknown (with optional spi/vendor extension for sub-status).
        /// </param>
        /// <param name="shortcutType">
        ///     Identifies the shortcut pushed to get the image.
        /// </param>
        /// <param name="shortcutVarianceType">
        ///     Identifies the variance of the shortcut pushed to get the image.
        /// </param>
        /// <param name="itemType">
        ///     Identifies the type (document or photo) of the item scanned.
        /// </param>
        /// <param name="resolutionType">
        ///     Identifies the resolution the image was taken at.
        /// </param>
        /// <param name="colorModeType">
        ///     Identifies the color mode the image was taken at.
        /// </param>
        /// <param name="pageSizeType">
        ///     Identifies the page size of the image.
        /// </param>
        /// <param name="sourceType">
        ///     Identifies the source of the scan.
        /// </param>
        /// <param name="mimeType">
        ///     Identifies the format of the image.
        /// </param>
        /// <param name="features">
        ///     Identifies the features of the scan job.
        /// </param>
        /// <param name="pages">
        ///     Identifies the number of pages/items associated with the image.
        /// </param>
        public static async Task ScanAcquireCompletedAsync(ScanAcquireTaskHandle taskHandle,
            string taskResult,
            ScanShortcutType shortcutType,
            ScanShortcutVarianceType shortcutVarianceType,
            ScanItemType itemType,
            ScanResolutionType resolutionType,
            ScanColorModeType colorModeType,
            ScanPageSizeType pageSizeType,
            ScanSourceType sourceType,
            ScanMimeType mimeType,
            IDictionary<string, bool> features,
            int pages)
        {
            try
            {
                using (Log.TraceMethod(string.Format("taskHandle: {0}, taskResult: {1}, shortcutType: {2}, shortcutVarianceType: {3}, itemType: {4}, resolutionType: {5}, colorModeType: {6}, pageSizeType: {7}, sourceType: {8}, mimeType: {9}, features: {10}, pages: {11}",
                    taskHandle,
                    SafeEnquote(taskResult),
                    shortcutType,
                    shortcutVarianceType,
                    itemType,
                    resolutionType,
                    colorModeType,
                    pageSizeType,
                    sourceType,
                    mimeType,
                    SafeSize(features),
                    pages)))
                {
                    // Validate input data
                    bool ok = true;
                    // The "as" cast yields null both for an empty handle and for a handle of
                    // another task type.
                    ScanAcquireTask task = taskHandle.InitiatedEventingTask as ScanAcquireTask;
                    if (task == null)
                    {
                        ok &= ReportValidationErr("null or invalid taskHandle arg");
                    }
                    ok &= ValidateRequiredArg(taskResult, "taskResult", RegexTaskResult);
                    if (!Enum.IsDefined(typeof(ScanShortcutType), shortcutType))
                    {
                        ok &= ReportValidationErr(String.Format("invalid shortcutType arg: {0}", shortcutType));
                    }
                    if (!Enum.IsDefined(typeof(ScanShortcutVarianceType), shortcutVarianceType))
                    {
                        ok &= ReportValidationErr(String.Format("invalid shortcutVarianceType arg: {0}", shortcutVarianceType));
                    }
                    if (!Enum.IsDefined(typeof(ScanItemType), itemType))
                    {
                        ok &= ReportValidationErr(String.Format("invalid itemType arg: {0}", itemType));
                    }
                    if (!Enum.IsDefined(typeof(ScanResolutionType), resolutionType))
                    {
                        ok &= ReportValidationErr(String.Format("invalid resolutionType arg: {0}", resolutionType));
                    }
                    if (!Enum.IsDefined(typeof(ScanColorModeType), colorModeType))
                    {
                        ok &= ReportValidationErr(String.Format("invalid scanSource arg: {0}", colorModeType));
                    }
                    if (!Enum.IsDefined(typeof(ScanPageSizeType), pageSizeType))
                    {
                        ok &= ReportValidationErr(String.Format("invalid pageSizeType arg: {0}", pageSizeType));
                    }
                    if (!Enum.IsDefined(typeof(ScanSourceType), sourceType))
                    {
                        ok &= ReportValidationErr(String.Format("invalid sourceType arg: {0}", sourceType));
                    }
                    if (!Enum.IsDefined(typeof(ScanMimeType), mimeType))
                    {
                        ok &= ReportValidationErr(String.Format("invalid mimeType arg: {0}", mimeType));
                    }
                    // A null features dictionary is refused. An empty one is accepted.
                    if (features == null)
                    {
                        ok &= ReportValidationErr("features is null");
                    }
                    // A page count of zero is accepted; only negative counts are refused.
                    if (pages < 0)
                    {
                        ok &= ReportValidationErr(String.Format("invalid pages arg: {0}", pages));
                    }
                    // Do the work
                    if (ok)
                    {
                        // All eight enums passed IsDefined above, so none of these ToInternal
                        // calls can reach a throwing default.
                        var details = new ScanAcquireTaskDetails(ToInternal(shortcutType), ToInternal(shortcutVarianceType), ToInternal(itemType), ToInternal(resolutionType), ToInternal(colorModeType), ToInternal(pageSizeType), ToInternal(sourceType), ToInternal(mimeType), features, pages);
                        EventingEvent ev = task.Completed(taskResult, details);
                        await AutoTracker.Instance.PostEventAsync(ev);
                    }

                    // Done with the task, so clear out the handle
                    taskHandle.InitiatedEventingTask = null;
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }
        }

        /// <summary>
        ///     Tracks an initiated event of a scan acquire task sequence event that occurred in the client software.
        /// </summary>
        /// <param name="localContext">
        ///     identifies the specific of the application context where this sequence is locally occurring.
        /// </param>
        /// <param name="globalContext">
        ///     identifies the global application context where this sequence is occurring.
        /// </param>
        public static async Task<ScanAcquireTaskHandle> ScanAcquireInitiatedAsync(
            IDictionary<string, string> localContext = null,
            string globalContext = null)
        {
            bool ok = true;
            // The default handle has a null task and is returned if anything below fails.
            ScanAcquireTaskHandle taskHandle = new ScanAcquireTaskHandle();

            try
            {
                using (Log.TraceMethod(string.Format("localContext: {0}, globalContext: {1}",
                    SafeSize(localContext),
                    SafeEnquote(globalContext))))
                {
                    // Validate input data
                    ok &= ValidateOptionalArg(globalContext, "globalContext", RegexGlobalContext);
                    // Do the work
                    if (ok)
                    {
                        EventContext context = CreateContext(localContext, globalContext);
                        var task = new ScanAcquireTask(context);
                        EventingEvent ev = task.Initiated();
                        await AutoTracker.Instance.PostEventAsync(ev);
                        // The task is stored only after its Initiated event has been posted.
                        taskHandle.InitiatedEventingTask = task;
                    }
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }

            return taskHandle;
        }
        #endregion // Scan Acquire

        #region Software Installation
        /// <summary>
        ///     Tracks a completion event of a software install task sequence event that occurred in the client software.
        /// </summary>
        /// <param name="taskHandle">
        ///     Identifies the started task that you are tracking.
        /// </param>
        /// <param name="taskResult">
        ///     Identifies whether the task succeeded, failed, or is unknown (with optional spi/vendor extension for sub-status).
        /// </param>
        /// <param name="installerType">
        ///     Identifies the installation type.
        /// </param>
        /// <param name="name">
        ///     Identifies the name of the software installed on the product.
        /// </param>
        /// <param name="version">
        ///     Identifies the version of the software installed on the product.
        /// </param>
        public static async Task SoftwareInstallCompletedAsync(SoftwareInstallTaskHandle taskHandle, string taskResult, SoftwareInstallType installerType, string name, string version)
        {
            try
            {
                using (Log.TraceMethod(String.Format("taskHandle: {0}, taskResult: {1}, installerType: {2}, name: {3}, version: {4}",
                    taskHandle,
                    SafeEnquote(taskResult),
                    installerType,
                    SafeEnquote(name),
                    SafeEnquote(version))))
                {
                    // Validate input data
                    bool ok = true;
                    // The "as" cast yields null both for an empty handle and for a handle of
                    // another task type.
                    SwInstallTask task = taskHandle.InitiatedEventingTask as SwInstallTask;
                    if (task == null)
                        ok &= ReportValidationErr("null or invalid taskHandle arg");
                    ok &= ValidateRequiredArg(taskResult, "taskResult", RegexTaskResult);
                    if (!Enum.IsDefined(typeof(SoftwareInstallType), installerType))
                    {
                        ok &= ReportValidationErr(String.Format("invalid installerType arg: {0}", installerType));
                    }
                    // The name is only checked for null. An empty name or any other text is
                    // accepted as is.
                    if (name == null)
                    {
                        ok &= ReportValidationErr("SW name must not be null");
                    }
                    ok &= ValidateRequiredArg(version, "version", RegexInstallerVersion);
                    // Do the work
                    if (ok)
                    {
                        // ToInternal maps SoftwareInstallType by name, so the member numbers (Exe
                        // = 1, Msi = 2) have no effect on the mapping.
                        var details = new SwInstallTaskDetails(ToInternal(installerType), name, version);
                        EventingEvent ev = task.Completed(taskResult, details);
                        await AutoTracker.Instance.PostEventAsync(ev);
                    }

                    // Done with the task, so clear out the handle
                    taskHandle.InitiatedEventingTask = null;
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }
        }

        /// <summary>
        ///     Tracks an initiated event of a software install task sequence event that occurred in the client software.
        /// </summary>
        /// <param name="localContext">
        ///     identifies the specific of the application context where this sequence is locally occurring.
        /// </param>
        /// <param name="globalContext">
        ///     identifies the global application context where this sequence is occurring.
        /// </param>
        public static async Task<SoftwareInstallTaskHandle> SoftwareInstallInitiatedAsync(
            IDictionary<string, string> localContext = null,
            string globalContext = null)
        {
            bool ok = true;
            // The default handle has a null task and is returned if anything below fails.
            SoftwareInstallTaskHandle taskHandle = new SoftwareInstallTaskHandle();

            try
            {
                using (Log.TraceMethod(string.Format("localContext: {0}, globalContext: {1}",
                    SafeSize(localContext),
                    SafeEnquote(globalContext))))
                {
                    // Validate input data
                    ok &= ValidateOptionalArg(globalContext, "globalContext", RegexGlobalContext);
                    // Do the work
                    if (ok)
                    {
                        EventContext context = CreateContext(localContext, globalContext);
                        var task = new SwInstallTask(context);
                        EventingEvent ev = task.Initiated();
                        await AutoTracker.Instance.PostEventAsync(ev);
                        // The task is stored only after its Initiated event has been posted.
                        taskHandle.InitiatedEventingTask = task;
                    }
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }

            return taskHandle;
        }
        #endregion // Software Installation

        #region File Download
        /// <summary>
        ///     Tracks a completion event of a file download task sequence event that occurred in the client software.
        /// </summary>
        /// <param name="taskHandle">
        ///     Identifies the started task that you are tracking.
        /// </param>
        /// <param name="taskResult">
        ///     Identifies whether the task succeeded, failed, or is unknown (with optional spi/vendor extension for sub-status).
        /// </param>
        /// <param name="downloadName">
        ///     Identifies the Name of the File that will be downloaded.
        /// </param>
        /// <param name="downloadUrl">
        ///     Identifies the source url where software will be downloaded.
        /// </param>
        /// <param name="downloadSize">
        ///     OPTIONAL. Identifies the size of the software being downloaded.
        /// </param>
        public static async Task FileDownloadCompletedAsync(FileDownloadTaskHandle taskHandle, string taskResult, string downloadName, string downloadUrl, double downloadSize = 0)
        {
            try
            {
                using (Log.TraceMethod(String.Format("taskHandle: {0}, taskResult: {1}, downloadName: {2}, downloadUrl: {3}, downloadSize: {4}",
                    taskHandle,
                    SafeEnquote(taskResult),
                    SafeEnquote(downloadName),
                    SafeEnquote(downloadUrl),
                    SafeEnquote(downloadSize.ToString()))))
                {
                    // Validate input data
                    bool ok = true;
                    // The "as" cast yields null both for an empty handle and for a handle of
                    // another task type.
                    FileDownloadTask task = taskHandle.InitiatedEventingTask as FileDownloadTask;
                    if (task == null)
                        ok &= ReportValidationErr("null or invalid taskHandle arg");
                    ok &= ValidateRequiredArg(taskResult, "taskResult", RegexTaskResult);
                    // The download name is only checked for null; any text, including "", is
                    // accepted.
                    if (downloadName == null)
                    {
                        ok &= ReportValidationErr("Download file name must not be null");
                    }
                    ok &= ValidateRequiredArg(downloadUrl, "downloadUrl", RegexFileDownloadUrl);
                    // Do the work
                    if (ok)
                    {
                        // downloadSize is passed through unchecked. The default of 0 is sent when
                        // the caller omits it.
                        var details = new FileDownloadTaskDetails(downloadName, downloadUrl, downloadSize);
                        EventingEvent ev = task.Completed(taskResult, details);
                        await AutoTracker.Instance.PostEventAsync(ev);
                    }

                    // Done with the task, so clear out the handle
                    taskHandle.InitiatedEventingTask = null;
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }
        }

        /// <summary>
        ///     Tracks an initiated event of a File Download task sequence event that occurred in the client software.
        /// </summary>
        /// <param name="localContext">
        ///     identifies the specific of the application context where this sequence is locally occurring.
        /// </param>
        /// <param name="globalContext">
        ///     identifies the global application context where this sequence is occurring.
        /// </param>
        public static async Task<FileDownloadTaskHandle> FileDownloadInitiatedAsync(
            IDictionary<string, string> localContext = null,
            string globalContext = null)
        {
            bool ok = true;
            // The default handle has a null task and is returned if anything below fails.
            FileDownloadTaskHandle taskHandle = new FileDownloadTaskHandle();

            try
            {
                using (Log.TraceMethod(string.Format("localContext: {0}, globalContext: {1}",
                    SafeSize(localContext),
                    SafeEnquote(globalContext))))
                {
                    // Validate input data
                    ok &= ValidateOptionalArg(globalContext, "globalContext", RegexGlobalContext);
                    // Do the work
                    if (ok)
                    {
                        EventContext context = CreateContext(localContext, globalContext);
                        var task = new FileDownloadTask(context);
                        EventingEvent ev = task.Initiated();
                        await AutoTracker.Instance.PostEventAsync(ev);
                        // The task is stored only after its Initiated event has been posted.
                        taskHandle.InitiatedEventingTask = task;
                    }
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }
            return taskHandle;
        }
        #endregion // File Download
        #endregion // Tasks

        #endregion // Public Functions

        #region Private Functions

        #region Logging
        private static string GetAppName()
        {
            return Assembly.GetExecutingAssembly().GetName().Name;
        }

        /// <summary>
        /// All validation and exception reporting ends here. It logs one line and always returns
        /// false, so callers can write "ok &amp;= ReportValidationErr(...)". When a debugger is
        /// attached it breaks right away, so a bad argument stops a debug session at the point of
        /// the report.
        /// </summary>
        private static bool ReportError(string errorType, string detail, string funcName, string filename, int lineNum)
        {
            string message = string.Format("{0} in {1}: {2}. {3}({4})",
                errorType,
                funcName,
                detail,
                filename,
                lineNum);
            // GetAppName reads the executing assembly, which is this library and not the host app.
            // So every error line carries the same prefix whichever app made the call.
            Log.Error("{0}: {1}", GetAppName(), message);
            // This only fires with a debugger attached. In normal runs, failed validation is
            // silent apart from the log, and the public call still completes normally.
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
            return false;
        }

        /// <summary>
        /// The Caller* attributes are filled in by the compiler at each call site. The logged
        /// function, file and line point at the public API method that caught the exception, not at
        /// this helper.
        /// </summary>
        private static void ReportException(Exception ex,
            [CallerMemberName] string funcName = "",
            [CallerFilePath] string filename = "",
            [CallerLineNumber] int lineNum = 0)
        {
            ReportError(ErrTypeException, ex.ToString(), funcName, filename, lineNum);
        }

        private static void ReportUnkException(
            [CallerMemberName] string funcName = "",
            [CallerFilePath] string filename = "",
            [CallerLineNumber] int lineNum = 0)
        {
            ReportError(ErrTypeUnkException, DetailsUnavailable, funcName, filename, lineNum);
        }

        /// <summary>
        /// The Caller* attributes record the public method that found the bad input. The false it
        /// returns is meant to be combined with &amp;= into that method's ok flag.
        /// </summary>
        private static bool ReportValidationErr(string detail,
            [CallerMemberName] string funcName = "",
            [CallerFilePath] string filename = "",
            [CallerLineNumber] int lineNum = 0)
        {
            return ReportError(ErrTypeValidation, detail, funcName, filename, lineNum);
        }

        private static bool ValidateOptionalArg(string arg,
            string argName,
            Regex regexp,
            [CallerMemberName] string funcName = "",
            [CallerFilePath] string filename = "",
            [CallerLineNumber] int lineNum = 0)
        {
            // A null argument passes without being logged. An empty string is not null, so it must
            // still match the pattern; patterns that end in ")?$" accept it. On a mismatch,
            // ReportError logs and returns false, which becomes the result.
            return arg == null ||
                regexp.IsMatch(arg) ||
                ReportError(ErrTypeValidation,
                    string.Format("invalid [optional] {0} arg: {1}", argName, SafeEnquote(arg)),
                    funcName, filename, lineNum);
        }

        private static bool ValidateRequiredArg(string arg,
            string argName,
            Regex regexp,
            [CallerMemberName] string funcName = "",
            [CallerFilePath] string filename = "",
            [CallerLineNumber] int lineNum = 0)
        {
            // The && binds tighter than ||, so this reads as (arg is non-null and matches) or
            // report. ReportError always returns false, so a null or non-matching value is logged
            // once and yields false. A null argument fails here, unlike ValidateOptionalArg.
            return arg != null &&
                regexp.IsMatch(arg) ||
                ReportError(ErrTypeValidation,
                    string.Format("invalid [REQUIRED] {0} arg: {1}", argName, SafeEnquote(arg)),
                    funcName, filename, lineNum);
        }
        #endregion // Logging

        #region Ad Enums
        /// <summary>
        /// This maps the public enum to the internal one by member name. The default branch throws
        /// for undefined values; callers check IsDefined first, and any throw would be caught by
        /// the calling method's catch.
        /// </summary>
        private static AdEventDetails.CampaignType ToInternal(AdType value)
        {
            switch (value)
            {
                case AdType.Unknown:
                    {
                        return AdEventDetails.CampaignType.Unknown;
                    }
                case AdType.Banner:
                    {
                        return AdEventDetails.CampaignType.Banner;
                    }
                case AdType.Hyperlink:
                    {
                        return AdEventDetails.CampaignType.Hyperlink;
                    }
                case AdType.Tile:
                    {
                        return AdEventDetails.CampaignType.Tile;
                    }
                case AdType.VirtualAlert:
                    {
                        return AdEventDetails.CampaignType.VirtualAlert;
                    }
                default:
                    {
                        throw new ArgumentOutOfRangeException("value", (int)value, $"[Undefined AdType: {(int)value}]");
                    }
            }
        }
        #endregion // Ad Enums

        #region Device Task Enums
        /// <summary>
        /// This maps by member name. Undefined values throw; callers check IsDefined first.
        /// </summary>
        private static DeviceConfigTaskDetails.ConfigurationSetting ToInternal(ConfigurationSettingType value)
        {
            switch (value)
            {
                case ConfigurationSettingType.Unknown:
                    {
                        return DeviceConfigTaskDetails.ConfigurationSetting.Unknown;
                    }
                case ConfigurationSettingType.PbutConsentEnable:
                    {
                        return DeviceConfigTaskDetails.ConfigurationSetting.PbutConsentEnable;
                    }
                case ConfigurationSettingType.WebServicesRegistration:
                    {
                        return DeviceConfigTaskDetails.ConfigurationSetting.WebServicesRegistration;
                    }
                default:
                    {
                        throw new ArgumentOutOfRangeException("value", (int)value, $"[Undefined ConfigurationSettingType: {(int)value}]");
                    }
            }
        }

        /// <summary>
        /// This maps each of the eleven connection methods by name. Adding a public member needs a
        /// matching case here, or valid input would throw.
        /// </summary>
        private static DeviceConnectTaskDetails.ConnectionMethod ToInternal(ConnectionMethodType value)
        {
            switch (value)
            {
                case ConnectionMethodType.Unknown:
                    {
                        return DeviceConnectTaskDetails.ConnectionMethod.Unknown;
                    }
                case ConnectionMethodType.AlreadyOnNetwork:
                    {
                        return DeviceConnectTaskDetails.ConnectionMethod.AlreadyOnNetwork;
                    }
                case ConnectionMethodType.AutoWirelessConnect:
                    {
                        return DeviceConnectTaskDetails.ConnectionMethod.AutoWirelessConnect;
                    }
                case ConnectionMethodType.Ethernet:
                    {
                        return DeviceConnectTaskDetails.ConnectionMethod.Ethernet;
                    }
                case ConnectionMethodType.FrontPanelSetupOfWireless:
                    {
                        return DeviceConnectTaskDetails.ConnectionMethod.FrontPanelSetupOfWireless;
                    }
                case ConnectionMethodType.Later:
                    {
                        return DeviceConnectTaskDetails.ConnectionMethod.Later;
                    }
                case ConnectionMethodType.PressWirelessButton:
                    {
                        return DeviceConnectTaskDetails.ConnectionMethod.PressWirelessButton;
                    }
                case ConnectionMethodType.Usb:
                    {
                        return DeviceConnectTaskDetails.ConnectionMethod.Usb;
                    }
                case ConnectionMethodType.UsbPlusWifi:
                    {
                        return DeviceConnectTaskDetails.ConnectionMethod.UsbPlusWifi;
                    }
                case ConnectionMethodType.UsbSetupOfWireless:
                    {
                        return DeviceConnectTaskDetails.ConnectionMethod.UsbSetupOfWireless;
                    }
                case ConnectionMethodType.UsbToWifi:
                    {
                        return DeviceConnectTaskDetails.ConnectionMethod.UsbToWifi;
                    }
                case ConnectionMethodType.WifiDirect:
                    {
                        return DeviceConnectTaskDetails.ConnectionMethod.WifiDirect;
                    }
                default:
                    {
                        throw new ArgumentOutOfRangeException("value", (int)value, $"[Undefined ConnectionMethodType: {(int)value}]");
                    }
            }
        }

        /// <summary>
        /// This maps by member name. Undefined values throw; callers check IsDefined first.
        /// </summary>
        private static DeviceConnectTaskDetails.ConnectionScenario ToInternal(ConnectionScenarioType value)
        {
            switch (value)
            {
                case ConnectionScenarioType.Unknown:
                    {
                        return DeviceConnectTaskDetails.ConnectionScenario.Unknown;
                    }
                case ConnectionScenarioType.Add:
                    {
                        return DeviceConnectTaskDetails.ConnectionScenario.Add;
                    }
                case ConnectionScenarioType.Connect:
                    {
                        return DeviceConnectTaskDetails.ConnectionScenario.Connect;
                    }
                case ConnectionScenarioType.Convert:
                    {
                        return DeviceConnectTaskDetails.ConnectionScenario.Convert;
                    }
                case ConnectionScenarioType.Reconfigure:
                    {
                        return DeviceConnectTaskDetails.ConnectionScenario.Reconfigure;
                    }
                default:
                    {
                        throw new ArgumentOutOfRangeException("value", (int)value, $"[Undefined ConnectionScenarioType: {(int)value}]");
                    }
            }
        }
        #endregion // Device Task Enums

        #region General Enums
        /// <summary>
        /// This maps by member name. A new HowType member without a case here would pass IsDefined
        /// in StartupAsync and then throw here, so startup would be skipped.
        /// </summary>
        private static OnRamp.HowType ToInternal(HowType value)
        {
            switch (value)
            {
                case HowType.Unknown:
                    {
                        return OnRamp.HowType.Unknown;
                    }
                case HowType.CdExe:
                    {
                        return OnRamp.HowType.CdExe;
                    }
                case HowType.DesktopShortcut:
                    {
                        return OnRamp.HowType.DesktopShortcut;
                    }
                case HowType.DesktopToast:
                    {
                        return OnRamp.HowType.DesktopToast;
                    }
                case HowType.DxpLink:
                    {
                        return OnRamp.HowType.DxpLink;
                    }
                case HowType.FolderExe:
                    {
                        return OnRamp.HowType.FolderExe;
                    }
                case HowType.PnpInf:
                    {
                        return OnRamp.HowType.PnpInf;
                    }
                case HowType.SmvLink:
                    {
                        return OnRamp.HowType.SmvLink;
                    }
                case HowType.StartMenuShortcut:
                    {
                        return OnRamp.HowType.StartMenuShortcut;
                    }
                case HowType.UdcTile:
                    {
                        return OnRamp.HowType.UdcTile;
                    }
                default:
                    {
                        throw new ArgumentOutOfRangeException("value", (int)value, $"[Undefined HowType: {(int)value}]");
                    }
            }
        }

        /// <summary>
        /// The Exe and Msi cases match by name, so their public numbers (1 and 2) need not match
        /// the internal enum's numbers.
        /// </summary>
        private static SwInstallTaskDetails.InstallType ToInternal(SoftwareInstallType value)
        {
            switch (value)
            {
                case SoftwareInstallType.Unknown:
                    {
                        return SwInstallTaskDetails.InstallType.Unknown;
                    }
                case SoftwareInstallType.Msi:
                    {
                        return SwInstallTaskDetails.InstallType.Msi;
                    }
                case SoftwareInstallType.Exe:
                    {
                        return SwInstallTaskDetails.InstallType.Exe;
                    }
                default:
                    {
                        throw new ArgumentOutOfRangeException("value", (int)value, $"[Undefined InstallType: {(int)value}]");
                    }
            }
        }

        /// <summary>
        /// This maps by member name. A new WhyType member needs a case here, or StartupAsync would
        /// throw and be skipped.
        /// </summary>
        private static OnRamp.WhyType ToInternal(WhyType value)
        {
            switch (value)
            {
                case WhyType.Unknown:
                    {
                        return OnRamp.WhyType.Unknown;
                    }
                case WhyType.AddDevice:
                    {
                        return OnRamp.WhyType.AddDevice;
                    }
                case WhyType.AddSoftware:
                    {
                        return OnRamp.WhyType.AddSoftware;
                    }
                case WhyType.ReconfigureDevice:
                    {
                        return OnRamp.WhyType.ReconfigureDevice;
                    }
                case WhyType.StartApp:
                    {
                        return OnRamp.WhyType.StartApp;
                    }
                case WhyType.ViewDevice:
                    {
                        return OnRamp.WhyType.ViewDevice;
                    }
                case WhyType.ViewDeviceError:
                    {
                        return OnRamp.WhyType.ViewDeviceError;
                    }
                case WhyType.ViewDeviceSupplies:
                    {
                        return OnRamp.WhyType.ViewDeviceSupplies;
                    }
                default:
                    {
                        throw new ArgumentOutOfRangeException("value", (int)value, $"[Undefined WhyType: {(int)value}]");
                    }
            }
        }
        #endregion // General Enums

        #region File Task Enums
        /// <summary>
        /// This maps by member name. Undefined values throw; callers check IsDefined first.
        /// </summary>
        private static FileSendToTaskDetails.Destination ToInternal(FileDestinationType value)
        {
            switch (value)
            {
                case FileDestinationType.Unknown:
                    {
                        return FileSendToTaskDetails.Destination.Unknown;
                    }
                case FileDestinationType.CloudBox:
                    {
                        return FileSendToTaskDetails.Destination.CloudBox;
                    }
                case FileDestinationType.CloudDropBox:
                    {
                        return FileSendToTaskDetails.Destination.CloudDropBox;
                    }
                case FileDestinationType.CloudGoogleDrive:
                    {
                        return FileSendToTaskDetails.Destination.CloudGoogleDrive;
                    }
                case FileDestinationType.CloudOneDrive:
                    {
                        return FileSendToTaskDetails.Destination.CloudOneDrive;
                    }
                case FileDestinationType.EmailMapi:
                    {
                        return FileSendToTaskDetails.Destination.EmailMapi;
                    }
                case FileDestinationType.EmailSmtp:
                    {
                        return FileSendToTaskDetails.Destination.EmailSmtp;
                    }
                case FileDestinationType.Folder:
                    {
                        return FileSendToTaskDetails.Destination.Folder;
                    }
                default:
                    {
                        throw new ArgumentOutOfRangeException("value", (int)value, $"[Undefined FileDestinationType: {(int)value}]");
                    }
            }
        }

        /// <summary>
        /// The public numbers differ from ScanMimeType (for example, Rtf is 7 here and 3 there).
        /// This switch maps by name, so only the names must line up with the internal enum.
        /// </summary>
        private static FileSendToTaskDetails.MimeType ToInternal(FileMimeType value)
        {
            switch (value)
            {
                case FileMimeType.Unknown:
                    {
                        return FileSendToTaskDetails.MimeType.Unknown;
                    }
                case FileMimeType.ApplicationPdf:
                    {
                        return FileSendToTaskDetails.MimeType.ApplicationPdf;
                    }
                case FileMimeType.ApplicationRtf:
                    {
                        return FileSendToTaskDetails.MimeType.ApplicationRtf;
                    }
                case FileMimeType.ApplicationPdfSearchable:
                    {
                        return FileSendToTaskDetails.MimeType.ApplicationPdfSearchable;
                    }
                case FileMimeType.ImageBmp:
                    {
                        return FileSendToTaskDetails.MimeType.ImageBmp;
                    }
                case FileMimeType.ImageJpg:
                    {
                        return FileSendToTaskDetails.MimeType.ImageJpg;
                    }
                case FileMimeType.ImagePng:
                    {
                        return FileSendToTaskDetails.MimeType.ImagePng;
                    }
                case FileMimeType.ImageTiff:
                    {
                        return FileSendToTaskDetails.MimeType.ImageTiff;
                    }
                case FileMimeType.TextAnsi:
                    {
                        return FileSendToTaskDetails.MimeType.TextAnsi;
                    }
                case FileMimeType.TextUnicode:
                    {
                        return FileSendToTaskDetails.MimeType.TextUnicode;
                    }
                case FileMimeType.TextUtf8:
                    {
                        return FileSendToTaskDetails.MimeType.TextUtf8;
                    }
                default:
                    {
                        throw new ArgumentOutOfRangeException("value", (int)value, $"[Undefined FileMimeType: {(int)value}]");
                    }
            }
        }

        /// <summary>
        /// This maps by member name. Undefined values throw; callers check IsDefined first.
        /// </summary>
        private static FileSendToTaskDetails.Shortcut ToInternal(FileShortcutType value)
        {
            switch (value)
            {
                case FileShortcutType.Unknown:
                    {
                        return FileSendToTaskDetails.Shortcut.Unknown;
                    }
                case FileShortcutType.EmailJpg:
                    {
                        return FileSendToTaskDetails.Shortcut.EmailJpg;
                    }
                case FileShortcutType.EmailPdf:
                    {
                        return FileSendToTaskDetails.Shortcut.EmailPdf;
                    }
                case FileShortcutType.EveryDayScan:
                    {
                        return FileSendToTaskDetails.Shortcut.EveryDayScan;
                    }
                case FileShortcutType.SaveJpg:
                    {
                        return FileSendToTaskDetails.Shortcut.SaveJpg;
                    }
                case FileShortcutType.SavePdf:
                    {
                        return FileSendToTaskDetails.Shortcut.SavePdf;
                    }
                case FileShortcutType.SaveText:
                    {
                        return FileSendToTaskDetails.Shortcut.SaveText;
                    }
                case FileShortcutType.SendCloud:
                    {
                        return FileSendToTaskDetails.Shortcut.SendCloud;
                    }
                case FileShortcutType.User:
                    {
                        return FileSendToTaskDetails.Shortcut.User;
                    }
                default:
                    {
                        throw new ArgumentOutOfRangeException("value", (int)value, $"[Undefined FileShortcutType: {(int)value}]");
                    }
            }
        }

        /// <summary>
        /// This maps by member name. Undefined values throw; callers check IsDefined first.
        /// </summary>
        private static FileSendToTaskDetails.ShortcutVariance ToInternal(FileShortcutVarianceType value)
        {
            switch (value)
            {
                case FileShortcutVarianceType.Unknown:
                    {
                        return FileSendToTaskDetails.ShortcutVariance.Unknown;
                    }
                case FileShortcutVarianceType.Modified:
                    {
                        return FileSendToTaskDetails.ShortcutVariance.Modified;
                    }
                case FileShortcutVarianceType.ModifiedOneOff:
                    {
                        return FileSendToTaskDetails.ShortcutVariance.ModifiedOneOff;
                    }
                case FileShortcutVarianceType.Original:
                    {
                        return FileSendToTaskDetails.ShortcutVariance.Original;
                    }
                case FileShortcutVarianceType.OriginalOneOff:
                    {
                        return FileSendToTaskDetails.ShortcutVariance.OriginalOneOff;
                    }
                case FileShortcutVarianceType.User:
                    {
                        return FileSendToTaskDetails.ShortcutVariance.User;
                    }
                case FileShortcutVarianceType.UserOneOff:
                    {
                        return FileSendToTaskDetails.ShortcutVariance.UserOneOff;
                    }
                default:
                    {
                        throw new ArgumentOutOfRangeException("value", (int)value, $"[Undefined FileShortcutVarianceType: {(int)value}]");
                    }
            }
        }
        #endregion // File Task Enums

        #region Print Task Enums
        /// <summary>
        /// This maps by member name. Undefined values throw; callers check IsDefined first.
        /// </summary>
        private static PrintBasicTaskDetails.SourceItemType ToInternal(PrintItemType value)
        {
            switch (value)
            {
                case PrintItemType.Unknown:
                    {
                        return PrintBasicTaskDetails.SourceItemType.Unknown;
                    }
                case PrintItemType.Document:
                    {
                        return PrintBasicTaskDetails.SourceItemType.Document;
                    }
                case PrintItemType.PhotoMulti:
                    {
                        return PrintBasicTaskDetails.SourceItemType.PhotoMulti;
                    }
                case PrintItemType.PhotoSingle:
                    {
                        return PrintBasicTaskDetails.SourceItemType.PhotoSingle;
                    }
                default:
                    {
                        throw new ArgumentOutOfRangeException("value", (int)value, $"[Undefined PrintItemType: {(int)value}]");
                    }
            }
        }

        /// <summary>
        /// This maps by member name. Undefined values throw; callers check IsDefined first.
        /// </summary>
        private static PrintBasicTaskDetails.SourceMimeType ToInternal(PrintMimeType value)
        {
            switch (value)
            {
                case PrintMimeType.Unknown:
                    {
                        return PrintBasicTaskDetails.SourceMimeType.Unknown;
                    }
                case PrintMimeType.ApplicationPdf:
                    {
                        return PrintBasicTaskDetails.SourceMimeType.ApplicationPdf;
                    }
                case PrintMimeType.Image:
                    {
                        return PrintBasicTaskDetails.SourceMimeType.Image;
                    }
                default:
                    {
                        throw new ArgumentOutOfRangeException("value", (int)value, $"[Undefined PrintMimeType: {(int)value}]");
                    }
            }
        }

        /// <summary>
        /// Public names such as Size3p5x5 map to internal names with an uppercase P and X, such as
        /// Size3P5X5.
        /// </summary>
        private static PrintBasicTaskDetails.SourceItemPrintSize ToInternal(PrintPageSizeType value)
        {
            switch (value)
            {
                case PrintPageSizeType.Unknown:
                    {
                        return PrintBasicTaskDetails.SourceItemPrintSize.Unknown;
                    }
                case PrintPageSizeType.Full:
                    {
                        return PrintBasicTaskDetails.SourceItemPrintSize.Full;
                    }
                case PrintPageSizeType.Size3p5x5:
                    {
                        return PrintBasicTaskDetails.SourceItemPrintSize.Size3P5X5;
                    }
                case PrintPageSizeType.Size4x6:
                    {
                        return PrintBasicTaskDetails.SourceItemPrintSize.Size4X6;
                    }
                case PrintPageSizeType.Size5x7:
                    {
                        return PrintBasicTaskDetails.SourceItemPrintSize.Size5X7;
                    }
                case PrintPageSizeType.Size8x10:
                    {
                        return PrintBasicTaskDetails.SourceItemPrintSize.Size8X10;
                    }
                case PrintPageSizeType.Size9x13Cm:
                    {
                        return PrintBasicTaskDetails.SourceItemPrintSize.Size9X13Cm;
                    }
                case PrintPageSizeType.Size10x15Cm:
                    {
                        return PrintBasicTaskDetails.SourceItemPrintSize.Size10X15Cm;
                    }
                case PrintPageSizeType.Size13x18Cm:
                    {
                        return PrintBasicTaskDetails.SourceItemPrintSize.Size13X18Cm;
                    }
                default:
                    {
                        throw new ArgumentOutOfRangeException("value", (int)value, $"[Undefined PrintPageSizeType: {(int)value}]");
                    }
            }
        }

        /// <summary>
        /// This maps by member name. Undefined values throw; callers check IsDefined first.
        /// </summary>
        private static PrintBasicTaskDetails.SubsystemType ToInternal(PrintSubsystemType value)
        {
            switch (value)
            {
                case PrintSubsystemType.Unknown:
                    {
                        return PrintBasicTaskDetails.SubsystemType.Unknown;
                    }
                case PrintSubsystemType.Ipp:
                    {
                        return PrintBasicTaskDetails.SubsystemType.Ipp;
                    }
                case PrintSubsystemType.Native:
                    {
                        return PrintBasicTaskDetails.SubsystemType.Native;
                    }
                default:
                    {
                        throw new ArgumentOutOfRangeException("value", (int)value, $"[Undefined PrintSubsystemType: {(int)value}]");
                    }
            }
        }
        #endregion // Print Task Enums

        #region Scan Task Enums
        /// <summary>
        /// This maps by member name. Undefined values throw; callers check IsDefined first.
        /// </summary>
        private static ScanAcquireTaskDetails.ColorMode ToInternal(ScanColorModeType value)
        {
            switch (value)
            {
                case ScanColorModeType.Unknown:
                    {
                        return ScanAcquireTaskDetails.ColorMode.Unknown;
                    }
                case ScanColorModeType.Auto:
                    {
                        return ScanAcquireTaskDetails.ColorMode.Auto;
                    }
                case ScanColorModeType.BlackAndWhite:
                    {
                        return ScanAcquireTaskDetails.ColorMode.BlackAndWhite;
                    }
                case ScanColorModeType.Color:
                    {
                        return ScanAcquireTaskDetails.ColorMode.Color;
                    }
                case ScanColorModeType.Grayscale:
                    {
                        return ScanAcquireTaskDetails.ColorMode.Grayscale;
                    }
                case ScanColorModeType.Halftone:
                    {
                        return ScanAcquireTaskDetails.ColorMode.Halftone;
                    }
                default:
                    {
                        throw new ArgumentOutOfRangeException("value", (int)value, $"[Undefined ScanColorModeType: {(int)value}]");
                    }
            }
        }

        /// <summary>
        /// This maps by member name. Undefined values throw; callers check IsDefined first.
        /// </summary>
        private static ScanAcquireTaskDetails.ItemType ToInternal(ScanItemType value)
        {
            switch (value)
            {
                case ScanItemType.Unknown:
                    {
                        return ScanAcquireTaskDetails.ItemType.Unknown;
                    }
                case ScanItemType.Document:
                    {
                        return ScanAcquireTaskDetails.ItemType.Document;
                    }
                case ScanItemType.Photo:
                    {
                        return ScanAcquireTaskDetails.ItemType.Photo;
                    }
                default:
                    {
                        throw new ArgumentOutOfRangeException("value", (int)value, $"[Undefined ScanItemType: {(int)value}]");
                    }
            }
        }

        /// <summary>
        /// This maps by member name. Undefined values throw; callers check IsDefined first.
        /// </summary>
        private static ScanAcquireTaskDetails.MimeType ToInternal(ScanMimeType value)
        {
            switch (value)
            {
                case ScanMimeType.Unknown:
                    {
                        return ScanAcquireTaskDetails.MimeType.Unknown;
                    }
                case ScanMimeType.ApplicationPdf:
                    {
                        return ScanAcquireTaskDetails.MimeType.ApplicationPdf;
                    }
                case ScanMimeType.ApplicationPdfSearchable:
                    {
                        return ScanAcquireTaskDetails.MimeType.ApplicationPdfSearchable;
                    }
                case ScanMimeType.ApplicationRtf:
                    {
                        return ScanAcquireTaskDetails.MimeType.ApplicationRtf;
                    }
                case ScanMimeType.ImageBmp:
                    {
                        return ScanAcquireTaskDetails.MimeType.ImageBmp;
                    }
                case ScanMimeType.ImageJpg:
                    {
                        return ScanAcquireTaskDetails.MimeType.ImageJpg;
                    }
                case ScanMimeType.ImagePng:
                    {
                        return ScanAcquireTaskDetails.MimeType.ImagePng;
                    }
                case ScanMimeType.ImageTiff:
                    {
                        return ScanAcquireTaskDetails.MimeType.ImageTiff;
                    }
                case ScanMimeType.TextAnsi:
                    {
                        return ScanAcquireTaskDetails.MimeType.TextAnsi;
                    }
                case ScanMimeType.TextUnicode:
                    {
                        return ScanAcquireTaskDetails.MimeType.TextUnicode;
                    }
                case ScanMimeType.TextUtf8:
                    {
                        return ScanAcquireTaskDetails.MimeType.TextUtf8;
                    }
                default:
                    {
                        throw new ArgumentOutOfRangeException("value", (int)value, $"[Undefined ScanMimeType: {(int)value}]");
                    }
            }
        }

        /// <summary>
        /// This maps by member name. Undefined values throw; callers check IsDefined first.
        /// </summary>
        private static ScanAcquireTaskDetails.PageSize ToInternal(ScanPageSizeType value)
        {
            switch (value)
            {
                case ScanPageSizeType.Unknown:
                    {
                        return ScanAcquireTaskDetails.PageSize.Unknown;
                    }
                case ScanPageSizeType.A4:
                    {
                        return ScanAcquireTaskDetails.PageSize.A4;
                    }
                case ScanPageSizeType.Auto:
                    {
                        return ScanAcquireTaskDetails.PageSize.Auto;
                    }
                case ScanPageSizeType.Custom:
                    {
                        return ScanAcquireTaskDetails.PageSize.Custom;
                    }
                case ScanPageSizeType.EntireArea:
                    {
                        return ScanAcquireTaskDetails.PageSize.EntireArea;
                    }
                case ScanPageSizeType.ExtraLong:
                    {
                        return ScanAcquireTaskDetails.PageSize.ExtraLong;
                    }
                case ScanPageSizeType.Legal:
                    {
                        return ScanAcquireTaskDetails.PageSize.Legal;
                    }
                case ScanPageSizeType.Letter:
                    {
                        return ScanAcquireTaskDetails.PageSize.Letter;
                    }
                case ScanPageSizeType.Long:
                    {
                        return ScanAcquireTaskDetails.PageSize.Long;
                    }
                case ScanPageSizeType.Size4x6:
                    {
                        return ScanAcquireTaskDetails.PageSize.Size4X6;
                    }
                case ScanPageSizeType.Size5x7:
                    {
                        return ScanAcquireTaskDetails.PageSize.Size5X7;
                    }
                case ScanPageSizeType.Size8x10:
                    {
                        return ScanAcquireTaskDetails.PageSize.Size8X10;
                    }
                case ScanPageSizeType.Snap:
                    {
                        return ScanAcquireTaskDetails.PageSize.Snap;
                    }
                default:
                    {
                        throw new ArgumentOutOfRangeException("value", (int)value, $"[Undefined ScanPageSizeType: {(int)value}]");
                    }
            }
        }

        /// <summary>
        /// This maps by member name. Undefined values throw; callers check IsDefined first.
        /// </summary>
        private static ScanAcquireTaskDetails.Resolution ToInternal(ScanResolutionType value)
        {
            switch (value)
            {
                case ScanResolutionType.Unknown:
                    {
                        return ScanAcquireTaskDetails.Resolution.Unknown;
                    }
                case ScanResolutionType.Dpi75:
                    {
                        return ScanAcquireTaskDetails.Resolution.Dpi75;
                    }
                case ScanResolutionType.Dpi100:
                    {
                        return ScanAcquireTaskDetails.Resolution.Dpi100;
                    }
                case ScanResolutionType.Dpi200:
                    {
                        return ScanAcquireTaskDetails.Resolution.Dpi200;
                    }
                case ScanResolutionType.Dpi240:
                    {
                        return ScanAcquireTaskDetails.Resolution.Dpi240;
                    }
                case ScanResolutionType.Dpi300:
                    {
                        return ScanAcquireTaskDetails.Resolution.Dpi300;
                    }
                case ScanResolutionType.Dpi400:
                    {
                        return ScanAcquireTaskDetails.Resolution.Dpi400;
                    }
                case ScanResolutionType.Dpi500:
                    {
                        return ScanAcquireTaskDetails.Resolution.Dpi500;
                    }
                case ScanResolutionType.Dpi600:
                    {
                        return ScanAcquireTaskDetails.Resolution.Dpi600;
                    }
                case ScanResolutionType.Dpi1200:
                    {
                        return ScanAcquireTaskDetails.Resolution.Dpi1200;
                    }
                case ScanResolutionType.Dpi2400:
                    {
                        return ScanAcquireTaskDetails.Resolution.Dpi2400;
                    }
                case ScanResolutionType.Dpi4800:
                    {
                        return ScanAcquireTaskDetails.Resolution.Dpi4800;
                    }
                default:
                    {
                        throw new ArgumentOutOfRangeException("value", (int)value, $"[Undefined ScanResolutionType: {(int)value}]");
                    }
            }
        }

        /// <summary>
        /// This maps by member name. Undefined values throw; callers check IsDefined first.
        /// </summary>
        private static ScanAcquireTaskDetails.Shortcut ToInternal(ScanShortcutType value)
        {
            switch (value)
            {
                case ScanShortcutType.Unknown:
                    {
                        return ScanAcquireTaskDetails.Shortcut.Unknown;
                    }
                case ScanShortcutType.EmailJpg:
                    {
                        return ScanAcquireTaskDetails.Shortcut.EmailJpg;
                    }
                case ScanShortcutType.EmailPdf:
                    {
                        return ScanAcquireTaskDetails.Shortcut.EmailPdf;
                    }
                case ScanShortcutType.EveryDayScan:
                    {
                        return ScanAcquireTaskDetails.Shortcut.EveryDayScan;
                    }
                case ScanShortcutType.SaveJpg:
                    {
                        return ScanAcquireTaskDetails.Shortcut.SaveJpg;
                    }
                case ScanShortcutType.SavePdf:
                    {
                        return ScanAcquireTaskDetails.Shortcut.SavePdf;
                    }
                case ScanShortcutType.SaveText:
                    {
                        return ScanAcquireTaskDetails.Shortcut.SaveText;
                    }
                case ScanShortcutType.SendCloud:
                    {
                        return ScanAcquireTaskDetails.Shortcut.SendCloud;
                    }
                case ScanShortcutType.User:
                    {
                        return ScanAcquireTaskDetails.Shortcut.User;
                    }
                default:
                    {
                        throw new ArgumentOutOfRangeException("value", (int)value, $"[Undefined ScanShortcutType: {(int)value}]");
                    }
            }
        }

        /// <summary>
        /// This maps by member name. Undefined values throw; callers check IsDefined first.
        /// </summary>
        private static ScanAcquireTaskDetails.ShortcutVariance ToInternal(ScanShortcutVarianceType value)
        {
            switch (value)
            {
                case ScanShortcutVarianceType.Unknown:
                    {
                        return ScanAcquireTaskDetails.ShortcutVariance.Unknown;
                    }
                case ScanShortcutVarianceType.Modified:
                    {
                        return ScanAcquireTaskDetails.ShortcutVariance.Modified;
                    }
                case ScanShortcutVarianceType.ModifiedOneOff:
                    {
                        return ScanAcquireTaskDetails.ShortcutVariance.ModifiedOneOff;
                    }
                case ScanShortcutVarianceType.Original:
                    {
                        return ScanAcquireTaskDetails.ShortcutVariance.Original;
                    }
                case ScanShortcutVarianceType.OriginalOneOff:
                    {
                        return ScanAcquireTaskDetails.ShortcutVariance.OriginalOneOff;
                    }
                case ScanShortcutVarianceType.User:
                    {
                        return ScanAcquireTaskDetails.ShortcutVariance.User;
                    }
                case ScanShortcutVarianceType.UserOneOff:
                    {
                        return ScanAcquireTaskDetails.ShortcutVariance.UserOneOff;
                    }
                default:
                    {
                        throw new ArgumentOutOfRangeException("value", (int)value, $"[Undefined ScanShortcutVarianceType: {(int)value}]");
                    }
            }
        }

        /// <summary>
        /// The cases are listed in a different order from the enum declaration. Order has no effect
        /// in a switch, because each case matches by value.
        /// </summary>
        private static ScanAcquireTaskDetails.Source ToInternal(ScanSourceType value)
        {
            switch (value)
            {
                case ScanSourceType.Unknown:
                    {
                        return ScanAcquireTaskDetails.Source.Unknown;
                    }
                case ScanSourceType.AdfSimplex:
                    {
                        return ScanAcquireTaskDetails.Source.AdfSimplex;
                    }
                case ScanSourceType.AdfDuplexBook:
                    {
                        return ScanAcquireTaskDetails.Source.AdfDuplexBook;
                    }
                case ScanSourceType.AdfDuplexTablet:
                    {
                        return ScanAcquireTaskDetails.Source.AdfDuplexTablet;
                    }
                case ScanSourceType.Flatbed:
                    {
                        return ScanAcquireTaskDetails.Source.Flatbed;
                    }
                default:
                    {
                        throw new ArgumentOutOfRangeException("value", (int)value, $"[Undefined ScanSourceType: {(int)value}]");
                    }
            }
        }
        #endregion // Scan Task Enums

        #region Event/Actors Context (Server Routing)
        /// <summary>
        /// This picks the global context for one event. A non-empty per-call value wins; otherwise
        /// the value from SetGlobalContext is used. If SetGlobalContext never succeeded, that
        /// stored value is null. A null localContext gives an event with no local part.
        /// </summary>
        private static EventContext CreateContext(IDictionary<string, string> localContext = null, string globalContext = null)
        {
            // IsNullOrEmpty means an explicit "" falls back to the stored context, the same as
            // null. ValidateOptionalArg would have refused "" anyway.
            if (!string.IsNullOrEmpty(globalContext))
            {
                return localContext == null
                    ? new EventContext(new GlobalContext(globalContext))
                    : new EventContext(new GlobalContext(globalContext), new LocalContext(localContext));
            }
            return localContext == null
                ? new EventContext(new GlobalContext(_globalContext))
                : new EventContext(new GlobalContext(_globalContext), new LocalContext(localContext));
        }
        #endregion // Event/Actors Context (Server Routing)
        #endregion // Private Functions

        #region Friendly to-string
        /// <summary>
        /// A null value is shown as (null), and any other value is quoted, so an empty string
        /// appears as "" in the logs.
        /// </summary>
        private static string SafeEnquote(string text)
        {
            return text != null ? $"\"{text}\"" : "(null)";
        }

        /// <summary>
        /// Only the count is logged, never the keys or values, for example "[3 item(s)]".
        /// </summary>
        private static string SafeSize(IDictionary<string, bool> dictionary)
        {
            return dictionary != null ? $"[{dictionary.Count} item(s)]" : "(null)";
        }

        /// <summary>
        /// Only the count of entries is logged, not their contents.
        /// </summary>
        private static string SafeSize(IDictionary<string, string> dictionary)
        {
            return dictionary != null ? $"[{dictionary.Count} item(s)]" : "(null)";
        }

        /// <summary>
        /// Only the list length is logged, not the devices.
        /// </summary>
        private static string SafeSize(IList<DiscoveredDeviceInfo> list)
        {
            return list != null ? $"[{list.Count} item(s)]" : "(null)";
        }
        #endregion // Friendly to-string
    }
}
