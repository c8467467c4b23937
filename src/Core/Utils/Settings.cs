namespace IXVEVO.PdsmqOldManaged.Core.Utils
{
  using System;
  using System.Collections.Concurrent;
  using System.Diagnostics;
  using System.IO;
  using System.Linq;
  using System.Reflection;
  using System.Security.AccessControl;
  using System.Security.Principal;
  using System.Threading;
  using System.Threading.Tasks;
  using System.Xml;
  using System.Xml.Linq;
  using IXVEVO.PdsmqOldManaged.Common;
  using IXVEVO.PdsmqOldManaged.Core.Logging;

  /// <summary>
  /// This class provides a convenient, synchronized interface to factory and local settings.
  /// </summary>
  public sealed class Settings
  {
    private const string CurrentSchemaVersion = "4.0";
    private const string FactorySettingsFilename = "PdsmqConfig.xml";
    private const string LocalSettingsFilename = "PdsmqLocalSettings.xml";
    private const string LocalSettingsFilename100 = "PDSLocalSettings.xml";
    private const string RootElement = "PdsmqConfig";
    private const string RootElement100 = "PDSConfig";
    private const string SchemaVersionAttribute = "version";
    private static string _factorySettingsPathOverride;
    private static Settings _instance;
    private static string _localSettingsPathOverride;
    private static string _localSettingsSubfolder;

    /// <summary>
    /// Evaluated once per process; setting FactorySettingsPathOverride after the first access has
    /// no effect.
    /// </summary>
    private static readonly Lazy<string> FactorySettingsPathLazy = new Lazy<string>(() =>
    {
      var path = FactorySettingsPathOverride;

      if (string.IsNullOrEmpty(path))
      {
        // Use the entry assembly so this get resolved using the activation
        // context of the application; without this, when shimmed, System.Windows.Forms.Application.StartupPath
        // resolves to "%LOCALAPPDATA%\Apps\2.0\" which is seems to not match reality and thus causes
        // failures to locate embedded settings.

        if (Assembly.GetEntryAssembly() != null)
        {
          // Looks for "<entry exe name>.PdsmqConfig.xml" beside the application first, so each
          // executable sharing the folder can carry its own factory settings.
          path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location) + '.' + FactorySettingsFilename);
        }
        else 
        {
          // With no entry assembly (for example under a native host), the name comes from the
          // process's main module and the path is relative until GetFullPath below.
          path = Path.GetFileNameWithoutExtension(Process.GetCurrentProcess().MainModule.FileName) + '.' + FactorySettingsFilename;
        }

        if (!File.Exists(path))
        {
          // Falls back to the shared PdsmqConfig.xml in the base directory when no per-executable
          // file exists.
          path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FactorySettingsFilename);
        }
      }

      path = Path.GetFullPath(path);
      Log.Debug("FactorySettingsPath is '{0}'", path);

      // Applies to override paths too, so a bad override fails here rather than later at load
      // time.
      if (!File.Exists(path))
      {
        throw new FileNotFoundException("No factory settings file found", path);
      }

      return path;
    });

    /// <summary>
    /// Evaluated once per process, so LocalSettingsPathOverride and LocalSettingsSubfolder must be
    /// set before the first GetInstanceAsync call.
    /// </summary>
    private static readonly Lazy<string> LocalSettingsPathLazy = new Lazy<string>(() => 
    {
      // An empty subfolder is skipped by Path.Combine, giving
      // "%PROGRAMDATA%\IXVEVO\PDSMQ\PdsmqLocalSettings.xml".
      string path = string.IsNullOrEmpty(LocalSettingsPathOverride)
        ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"IXVEVO", string.IsNullOrEmpty(LocalSettingsSubfolder) ? string.Empty : LocalSettingsSubfolder, @"PDSMQ", LocalSettingsFilename)
        : LocalSettingsPathOverride;

      path = Path.GetFullPath(path);
      Log.Debug("LocalSettingsPath is '{0}'", path);

      return path;
    });

    private static readonly LogHelper Log = new LogHelper(typeof(Settings).FullName);
    private static readonly SemaphoreSlim GetInstanceLock = new SemaphoreSlim(1);

    private static string FactorySettingsPath
    {
      get
      {
        return FactorySettingsPathLazy.Value;
      }
    }

    internal static string FactorySettingsPathOverride
    {
      get
      {
        return _factorySettingsPathOverride;
      }

      set
      {
        _factorySettingsPathOverride = ThrowIf.PropNull(value, nameof(FactorySettingsPathOverride));
      }
    }

    private static string LocalSettingsPath
    {
      get
      {
        return LocalSettingsPathLazy.Value;
      }
    }

    internal static string LocalSettingsPathOverride
    {
      get
      {
        return _localSettingsPathOverride;
      }

      set
      {
        _localSettingsPathOverride = ThrowIf.PropNull(value, nameof(LocalSettingsPathOverride));
      }
    }

    /// <summary>
    /// Optional subfolder (below "%PROGRAMDATA%\IXVEVO\") to further specialize path to local settings.
    /// </summary>
    public static string LocalSettingsSubfolder
    {
      get
      {
        return _localSettingsSubfolder;
      }

      set
      {
        _localSettingsSubfolder = ThrowIf.PropNull(value, nameof(LocalSettingsSubfolder));
      }
    }

    private XElement FactoryRoot { get; }

    private XElement LocalRoot { get; }

    /// <summary>
    /// Reports whether in-memory settings differ from those on disk.
    /// </summary>
    public bool Modified { get; private set; }

    private Settings(XElement factoryRoot, XElement localRoot)
    {
      this.FactoryRoot = factoryRoot;
      this.LocalRoot = localRoot;
    }

    /// <summary>
    /// Get value of a factory setting or <paramref name="defaultValue"/> if setting not found.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="defaultValue"></param>
    /// <returns></returns>
    public string GetFactoryValue(string key, string defaultValue = null)
    {
      try
      {
        var element = this.FactoryRoot.Element(key);

        if (element != null)
        {
          return element.Value;
        }
      }
      catch (Exception ex)
      {
        Log.Warn("Unable to get value of factory setting '{0}'", key);
        Log.Warn(ex);

        if (Debugger.IsAttached)
        {
          Debugger.Break();
        }
      }

      return defaultValue;
    }

    /// <summary>
    /// Get value of a local setting or <paramref name="defaultValue"/> if setting not found.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="defaultValue"></param>
    /// <returns></returns>
    public string GetLocalValue(string key, string defaultValue = null)
    {
      try
      {
        var element = this.LocalRoot.Element(key);

        if (element != null)
        {
          return element.Value;
        }
      }
      catch (Exception ex)
      {
        Log.Warn("Unable to get value of local setting '{0}'", key);
        Log.Warn(ex);

        if (Debugger.IsAttached)
        {
          Debugger.Break();
        }
      }

      return defaultValue;
    }

    /// <summary>
    /// Get value of a setting from factory and local settings or <paramref name="defaultValue"/> if setting not found.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="defaultValue"></param>
    /// <returns></returns>
    public string GetValue(string key, string defaultValue = null)
    {
      // A local entry wins even if its value is empty; the default applies only when neither file
      // has the key.
      return this.GetLocalValue(key) ?? this.GetFactoryValue(key, defaultValue);
    }

    /// <summary>
    /// Creates a new instance of this class (if necessary) then returns it.
    /// </summary>
    /// <returns></returns>
    public static async Task<Settings> GetInstanceAsync()
    {
      // Double-checked locking: the unlocked test avoids the semaphore once created, and the
      // second test stops two waiting callers from both loading.
      if (_instance == null)
      {
        await GetInstanceLock.WaitAsync();

        try
        {
          if (_instance == null)
          {
            var factoryRoot = await GetFactorySettingsRootAsync().ConfigureAwait(false);
            // Factory settings load first so a missing or mismatched factory file throws before
            // any local file is migrated or deleted.
            var localRoot = await GetLocalSettingsRootAsync().ConfigureAwait(false);

            _instance = new Settings(factoryRoot, localRoot);

            // Creates the settings folder with its permissions even when nothing is modified, so
            // later saves can succeed for non-admin users.
            await _instance.SaveLocalSettingsAsync().ConfigureAwait(false);
          }
        }
        finally
        {
          GetInstanceLock.Release();
        }
      }

      return _instance;
    }

    /// <summary>
    /// Sets value of a local setting. If no change is effected to in-memory settings,
    /// the instance is not marked as being 'dirty' and thus will not be saved.
    /// Returns <c>true</c> if the in-memory settings were changed, <c>false</c> otherwise.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public bool SetLocalValue(string key, string value)
    {
      // Only direct children of the root are matched; nested elements with the same name are
      // ignored.
      var element = this.LocalRoot.Elements().FirstOrDefault(e => e.Name == key);
      string oldValue = null;

      if (element != null)
      {
        oldValue = element.Value;
        element.Value = value;
      }
      else
      {
        this.LocalRoot.Add(new XElement(key) { Value = value });
      }

      // Modified stays true once set, so the return value also reports earlier unsaved changes,
      // not just this call. Adding a key with a null value counts as no change.
      this.Modified |= oldValue != value;
      return this.Modified;
    }

    /// <summary>
    /// Saves local settings to disk (if modified). Returns a continuation <see cref="Task"/>.
    /// </summary>
    /// <returns></returns>
    public Task SaveLocalSettingsAsync()
    {
      try
      {
        // Save failures are logged and swallowed; Modified stays true so a later call retries.
        EnsureFolderExists(LocalSettingsPath);

        if (this.Modified)
        {
          this.LocalRoot.Document.Save(LocalSettingsPath);
          this.Modified = false;
        }
      }
      catch (Exception ex)
      {
        Log.Error("SaveLocalSettingsAsync cannot write to {0}", LocalSettingsPath);
        Log.Error(ex);

        if (Debugger.IsAttached)
        {
          Debugger.Break();
        }
      }

      return Task.FromResult<object>(null);
    }

    private static Task<XElement> GetFactorySettingsRootAsync()
    {
      XDocument document;

      try
      {
        document = XDocument.Load(FactorySettingsPath);
      }
      catch (FileNotFoundException ex)
      {
        throw new FileNotFoundException("Factory settings file not found", ex.FileName);
      }
      catch (XmlException ex)
      {
        throw new FileFormatException(new Uri(FactorySettingsPath), "Error parsing factory settings file", ex);
      }

      var root = document.Element(RootElement);

      if (root == null)
      {
        throw new FileFormatException(new Uri(FactorySettingsPath), string.Format("Expected root element <{0}> not found in factory settings file", RootElement));
      }

      var versionAttribute = root.Attribute(SchemaVersionAttribute);

      if (versionAttribute == null)
      {
        throw new FileFormatException(new Uri(FactorySettingsPath), "Expected 'version=\"...\"' attribute on root element not found in factory settings file");
      }

      if (versionAttribute.Value != CurrentSchemaVersion)
      {
        throw new FileFormatException(new Uri(FactorySettingsPath), string.Format("Factory settings version mismatch; expected: '{0}', actual: '{1}'", CurrentSchemaVersion, versionAttribute.Value));
      }

      return Task.FromResult(root);
    }

    private static Task<XElement> GetLocalSettingsRootAsync()
    {
      var filename = LocalSettingsPath;

      // In case of an update of the application, the 10.0 local settings
      // could exists and the new one doesn't.
      if (string.IsNullOrEmpty(LocalSettingsPathOverride) && !File.Exists(filename))
      {
        filename = Path.Combine(Path.GetDirectoryName(filename), LocalSettingsFilename100);
      }

      XDocument document;

      if (File.Exists(filename))
      {
        try
        {
          document = XDocument.Load(filename);
        }
        catch (XmlException ex)
        {
          throw new FileFormatException(new Uri(filename), "Error parsing local settings file", ex);
        }

        // Only files with the old <PDSConfig> root are renamed and stamped with the current
        // version; a file already rooted at <PdsmqConfig> is used as is without a version check.
        var root = document.Element(RootElement100);

        if (root != null)
        {
          root.Name = RootElement;
          root.SetAttributeValue(SchemaVersionAttribute, CurrentSchemaVersion);

          // Writes the migrated content under the new name before deleting the old file, so a
          // failed save leaves the old file in place.
          if (string.IsNullOrEmpty(LocalSettingsPathOverride) && filename.EndsWith(LocalSettingsFilename100))
          {
            document.Save(LocalSettingsPath);
            File.Delete(filename);
          }
        }
      }
      else
      {
        var root = new XElement(RootElement);
        root.SetAttributeValue(SchemaVersionAttribute, CurrentSchemaVersion);
        document = new XDocument(root);
      }

      // Returns null when the file's root is neither the old nor the current element name;
      // GetLocalValue then logs and returns the default, while SetLocalValue throws.
      return Task.FromResult(document.Element(RootElement));
    }

    private static void EnsureFolderExists(string path)
    {
      var dir = Path.GetDirectoryName(path);

      // Permissions are applied only when this call creates the folder; an existing folder is left
      // unchanged.
      if (Directory.Exists(dir))
      {
        return;
      }

      var di = Directory.CreateDirectory(dir);
      var ds = di.GetAccessControl();
      bool modified;

      // Give all users the ability to modify files;
      // technically only the local settings need to be
      // user-writable, but this folder is expected to
      // have just two files and they should be practically
      // identical in their permissions.
      ds.ModifyAccessRule(
        AccessControlModification.Add,
        new FileSystemAccessRule(
          new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null),
          FileSystemRights.Modify,
          InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
          PropagationFlags.InheritOnly,
          AccessControlType.Allow),
        out modified);
      di.SetAccessControl(ds);
    }
  }
}
