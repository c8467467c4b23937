/*
 * Describes an app session for the event model. An OnRamp pairs how the app was entered with why,
 * and renders the pair as a "how/why" label; a Subsession carries a fresh random id. Two internal
 * extension methods map each HowType and WhyType member to its lowercase, underscore-joined schema
 * word, and the label is built from those words. Both mappings throw ArgumentOutOfRangeException
 * for a value outside the declared members. So an OnRamp built from a cast integer fails only when
 * its label is asked for, not when it is constructed.
 */
using System;
using IXVEVO.PdsmqOldManaged.Properties;

namespace IXVEVO.PdsmqOldManaged.Extra.Eventing
{
    /// <summary>
    ///     Holds the types that describe an app session: how and why it was entered (<see cref="OnRamp"/>)
    ///     and the subsessions within it.
    /// </summary>
    public static class SessionTracker
    {
        /// <summary>
        ///     How and why the user entered the app; its string form is the session events' object label.
        /// </summary>
        public sealed class OnRamp
        {
            /// <summary>
            /// Member order fixes the underlying integers, so Unknown is 0 and a default HowType is
            /// Unknown; the words sent to the server come from the switch below, not from these
            /// names.
            /// </summary>
            public enum HowType
            {
                Unknown,
                CdExe,
                DesktopShortcut,
                DesktopToast,
                DxpLink,
                FolderExe,
                PnpInf,
                SmvLink,
                StartMenuShortcut,
                UdcTile
            }

            /// <summary>
            /// As with HowType, Unknown is 0 and each member needs a matching case in the WhyType
            /// mapping, or its label throws.
            /// </summary>
            public enum WhyType
            {
                Unknown,
                AddDevice,
                AddSoftware,
                ReconfigureDevice,
                StartApp,
                ViewDevice,
                ViewDeviceError,
                ViewDeviceSupplies
            }

            /// <summary>
            /// Stores both values unchecked; an undefined value is caught only when ToString builds
            /// the label.
            /// </summary>
            public OnRamp(HowType how, WhyType why)
            {
                How = how;
                Why = why;
            }

            /// <summary>
            /// Only the constructor sets these, so an OnRamp keeps the same label for its whole
            /// life.
            /// </summary>
            public HowType How { get; private set; }
            public WhyType Why { get; private set; }

            /// <summary>
            /// "how/why" in schema words, for example "desktop_shortcut/start_app". An undefined enum
            /// value throws ArgumentOutOfRangeException.
            /// </summary>
            public override string ToString()
            {
                return How.ToSchemaString() + "/" + Why.ToSchemaString();
            }
        }

        /// <summary>
        ///     A part of a session; events posted with it carry its id as app_subsession_uuid.
        /// </summary>
        public sealed class Subsession
        {
            public Subsession()
            {
                // Guid.NewGuid gives a random id, so two subsessions practically never share one;
                // nothing else sets it.
                Id = Guid.NewGuid();
            }

            public Guid Id { get; private set; }
        }
    }

    /// <summary>
    ///     Private extension methods
    /// </summary>
    internal static class OnRampExtensions
    {
        /// <summary>
        /// Each member maps to its name split at capitals and joined by underscores in lowercase,
        /// e.g. StartMenuShortcut gives "start_menu_shortcut" and CdExe gives "cd_exe".
        /// </summary>
        internal static string ToSchemaString(this SessionTracker.OnRamp.HowType value)
        {
            switch (value)
            {
                case SessionTracker.OnRamp.HowType.Unknown:
                    return "unknown";
                case SessionTracker.OnRamp.HowType.CdExe:
                    return "cd_exe";
                case SessionTracker.OnRamp.HowType.DesktopShortcut:
                    return "desktop_shortcut";
                case SessionTracker.OnRamp.HowType.DesktopToast:
                    return "desktop_toast";
                case SessionTracker.OnRamp.HowType.DxpLink:
                    return "dxp_link";
                case SessionTracker.OnRamp.HowType.FolderExe:
                    return "folder_exe";
                case SessionTracker.OnRamp.HowType.PnpInf:
                    return "pnp_inf";
                case SessionTracker.OnRamp.HowType.SmvLink:
                    return "smv_link";
                case SessionTracker.OnRamp.HowType.StartMenuShortcut:
                    return "start_menu_shortcut";
                case SessionTracker.OnRamp.HowType.UdcTile:
                    return "udc_tile";
                default:
                    // Reached only by a cast integer that names no member, e.g. (HowType)10, since
                    // the ten members hold 0 to 9; the message is the resource format filled with
                    // that number.
                    throw new ArgumentOutOfRangeException("value",
                        string.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
        }

        /// <summary>
        /// Same scheme as HowType, e.g. ViewDeviceSupplies gives "view_device_supplies"; (WhyType)8
        /// and above fall to the throwing default.
        /// </summary>
        internal static string ToSchemaString(this SessionTracker.OnRamp.WhyType value)
        {
            switch (value)
            {
                case SessionTracker.OnRamp.WhyType.Unknown:
                    return "unknown";
                case SessionTracker.OnRamp.WhyType.AddDevice:
                    return "add_device";
                case SessionTracker.OnRamp.WhyType.AddSoftware:
                    return "add_software";
                case SessionTracker.OnRamp.WhyType.ReconfigureDevice:
                    return "reconfigure_device";
                case SessionTracker.OnRamp.WhyType.StartApp:
                    return "start_app";
                case SessionTracker.OnRamp.WhyType.ViewDevice:
                    return "view_device";
                case SessionTracker.OnRamp.WhyType.ViewDeviceError:
                    return "view_device_error";
                case SessionTracker.OnRamp.WhyType.ViewDeviceSupplies:
                    return "view_device_supplies";
                default:
                    throw new ArgumentOutOfRangeException("value",
                        string.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
        }
    }
}
