using System;
using System.Text.RegularExpressions;
using IXVEVO.PdsmqOldManaged.Core;
using IXVEVO.PdsmqOldManaged.Core.Serialization;
using IXVEVO.PdsmqOldManaged.Properties;

namespace IXVEVO.PdsmqOldManaged.Extra.Eventing.EventingTasks
{
    /// <summary>
    ///     Represents an eventing task device details object with all of the relevant information
    /// </summary>
    public sealed class SwInstallTaskDetails : EventDetails
    {
        private const string SchemaNameAndVersion = "app_event_task_sw_install/1.0.0";

        private static readonly Regex InstallVersionRegex = new Regex("^[0-9]+\\.[0-9]+\\.[0-9]+(\\.[0-9]+)?$");

        public enum InstallType
        {
            Unknown,
            Exe,
            Msi
        }

        /// <summary>
        /// The version is checked before anything is added, so a bad version leaves no partial
        /// dictionary. A null installName is stored as given.
        /// </summary>
        public SwInstallTaskDetails(InstallType installType, string installName, string installVersion)
        {
            // A null installVersion makes IsMatch throw ArgumentNullException.
            if (!InstallVersionRegex.IsMatch(installVersion))
            {
                throw new ArgumentException(
                    "Install version is not formatted correctly. Must be of form version-3dots (MSI version or EXE file version)",
                    "installVersion");
            }

            Dictionary.Add("install_name", installName);
            Dictionary.Add("install_type", installType.ToSchemaString());
            Dictionary.Add("install_version", installVersion);
            Dictionary.Add("schema", SchemaNameAndVersion);
        }
    }

    /// <summary>
    ///     Public extension methods
    /// </summary>
    public static class SwInstallTaskDetailsExtensions
    {
        /// <summary>
        /// This is public, unlike the other ToSchemaString helpers, so callers outside the assembly
        /// can use it.
        /// </summary>
        public static string ToSchemaString(this SwInstallTaskDetails.InstallType value)
        {
            switch (value)
            {
                case SwInstallTaskDetails.InstallType.Unknown:
                    return "unknown";
                case SwInstallTaskDetails.InstallType.Exe:
                    return "exe";
                case SwInstallTaskDetails.InstallType.Msi:
                    return "msi";
                default:
                    throw new ArgumentOutOfRangeException("value",
                        string.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
        }
    }

    /// <summary>
    ///     Represents an eventing task defined as a sw_install task.
    /// </summary>
    /// <remarks>
    ///     This is designed to track a software installer that could be an MSI or an EXE.  It is generic
    ///     enough to capture all of the software install cases on the OXP platform.  For more complex installers, source
    ///     events may be outputted by the installer to all the for:
    ///     source/app_sw_install_custom/1.0.0 (where custom means whatever you want: download|install|postinstall|etc..)
    /// </remarks>
    public sealed class SwInstallTask : EventingTask
    {
        public SwInstallTask(EventContext eventContext = null)
            : base("task", "task_sw_install", eventContext)
        {
        }

        //! Definition of starting event
        public override EventingEvent Initiated()
        {
            return base.Initiated();
        }

        //! Definition of completing event
        public CompletionEvent Completed(string taskResult, SwInstallTaskDetails details)
        {
            return base.Completed(taskResult, details);
        }
    }
}
