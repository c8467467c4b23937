using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Xml.Linq;
using IXVEVO.PdsmqManaged.Extra.Collection;
using IXVEVO.PdsmqOldManaged.Core.RestApi;
using IXVEVO.PdsmqManaged.Extra.Eventing.EventingTasks;
using IXVEVO.PdsmqOldManaged.Core.Utils;
using IXVEVO.PdsmqOldManaged.Extra.Eventing.EventingTasks;
using IXVEVO.PdsmqOldManaged.Extra.Tracking;
using Newtonsoft.Json.Linq;
using Xunit;

// Tests run one at a time: the settings are read once per process, after UseTestSettings.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// The C# compiler recognizes ModuleInitializer by its full name, so this internal copy is
    /// enough to make UseTestSettings run when the test module loads.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace IXVEVO.Pdsmq.Tests
{
    /// <summary>
    /// Before anything reads the settings, points the factory settings at a copy of the library's
    /// PdsmqConfig.xml whose ServerUrl is a stand-in server on this machine, started for the run.
    /// </summary>
    internal static class TestServer
    {
        /// <summary>
        /// Written into the settings copy and checked by the server on each request, so the
        /// tracker's requests pass.
        /// </summary>
        internal const string Token = "api-tests-token";
        /// <summary>
        /// InNewDomain sets this on child domains; its presence makes the initializer there return
        /// at once, so no second server starts and no second settings copy is written.
        /// </summary>
        internal const string ChildDomainKey = "pdsmq-tests-child";

        /// <summary>
        /// Shared by every test; Arrived reads messages back from it.
        /// </summary>
        internal static PdsmqServer.Server Server;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void UseTestSettings()
        {
            if (AppDomain.CurrentDomain.GetData(ChildDomainKey) != null) return;

            // The override comes first: making the server logs, and the first log line reads the settings.
            var port = FreePort();
            var config = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PdsmqConfig.xml"));
            // Only ServerUrl and ValidationToken change; every other key, such as ProjectName and
            // EventQueue, keeps the library's value.
            config.Root.Element("ServerUrl").Value = $"http://127.0.0.1:{port}/";
            config.Root.Element("ValidationToken").Value = Token;
            // Named after the port, so runs that use different ports write different files.
            var path = Path.Combine(Path.GetTempPath(), $"pdsmq-tests-{port}.PdsmqConfig.xml");
            config.Save(path);
            Settings.FactorySettingsPathOverride = path;

            Server = new PdsmqServer.Server(port, Token);
            Server.Start();
        }

        /// <summary>
        /// Starts a stand-in server on a free port of 127.0.0.1.
        /// </summary>
        internal static PdsmqServer.Server Start(string token)
        {
            var server = new PdsmqServer.Server(FreePort(), token);
            server.Start();
            return server;
        }

        private static int FreePort()
        {
            // Port 0 lets the operating system pick a free port; the probe is stopped so the
            // server can bind that port next.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint) probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }

    public class ApiTests
    {
        /// <summary>
        /// Sent as local context by one button click; UserInterfaceEvents checks it arrives under
        /// app_event_local_context as step "1".
        /// </summary>
        private static readonly Dictionary<string, string> Local = new Dictionary<string, string> { { "step", "1" } };

        /// <summary>
        /// Runs the calls, flushes, and reads back from the server each message the tracker sent.
        /// </summary>
        private static async Task<List<(string Queue, JObject Body)>> Arrived(Func<Task> calls)
        {
            // Filled from StatusChanged handlers, which need not run on the test thread, so the
            // queue is a concurrent one.
            var sent = new ConcurrentQueue<Message>();
            EventHandler<StatusChangedEventArgs> onStatus = (s, e) =>
            {
                // Only messages reported Sent are kept; those dropped while opted out never reach
                // here.
                foreach (var m in e.Messages.Where(m => m.Status == Message.StatusType.Sent)) sent.Enqueue(m);
            };
            AutoTracker.Instance.StatusChanged += onStatus;
            try
            {
                await calls();
                // The flush makes buffered posts go out while the handler is still attached; a
                // message sent after the finally block would be missed.
                await Api.FlushAsync();
            }
            finally
            {
                AutoTracker.Instance.StatusChanged -= onStatus;
            }

            // A separate REST client reads each message back by project, queue and id, so the
            // asserts check what the server stored.
            var rest = new PdsmqRestApi(TestServer.Server.BaseUrl, TestServer.Token);
            var arrived = new List<(string, JObject)>();
            foreach (var m in sent)
            {
                var response = await rest.GetMessageByIdAsync(m.ProjectId, m.QueueName, m.MessageId);
                arrived.Add((m.QueueName, JObject.Parse(response.Body)));
            }
            return arrived;
        }

        private static async Task<List<(string Queue, JObject Body)>> InSession(Func<Task> calls)
        {
            await Api.SetUserOptInAsync(true);
            await Api.StartupAsync("ApiTests", Api.WhyType.StartApp, Api.HowType.DesktopShortcut);
            try
            {
                // Started is sent during Arrived's flush and is filtered out here; stopped comes
                // after Arrived returns and is never collected.
                return (await Arrived(calls)).Where(a => (string) a.Body["app_event_object_type"] != "session").ToList();
            }
            finally
            {
                // In finally, so a failing test still leaves the shared tracker stopped for the
                // next one.
                await Api.ShutdownAsync();
            }
        }

        /// <summary>
        /// Gives for example "user clicked button": actor, action and object type joined by spaces.
        /// </summary>
        private static string[] Events(IEnumerable<(string Queue, JObject Body)> arrived) =>
            arrived.Select(a => $"{a.Body["app_event_actor"]} {a.Body["app_event_action"]} {a.Body["app_event_object_type"]}").ToArray();

        /// <summary>
        /// Runs a static method in a new AppDomain, where the settings are read anew.
        /// </summary>
        internal static object InNewDomain(CrossAppDomainDelegate method, string subfolder = null)
        {
            // The child gets the parent's setup information, so it loads the same assemblies and
            // settings files.
            var domain = AppDomain.CreateDomain("settings", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // Set before DoCallBack loads the module, so the child's initializer sees the key
                // and returns.
                domain.SetData(TestServer.ChildDomainKey, true);
                domain.SetData("subfolder", subfolder);
                domain.DoCallBack(method);
                // The callback stores its result under "result"; a callback that stores none gives
                // null.
                return domain.GetData("result");
            }
            finally
            {
                // In finally, so the child is unloaded even when the callback throws.
                AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// DoCallBack only waits for a synchronous method, so the task's Result is taken here and
        /// the bool is stored as domain data.
        /// </summary>
        private static void ReadOptIn() =>
            AppDomain.CurrentDomain.SetData("result", Api.GetUserOptInAsync().Result);

        private static void OptInUnderSubfolder()
        {
            // Set before anything in this fresh domain reads the settings; the test then looks for
            // the file under CommonApplicationData\IXVEVO\PdsmqApiTests\PDSMQ.
            Api.SetLocalSubfolderPath((string) AppDomain.CurrentDomain.GetData("subfolder"));
            Api.SetUserOptInAsync(true).Wait();
        }

        [Fact]
        public async Task Session_PostsStartedSystemInfoAndStopped()
        {
            // Opted in before startup, so StartupAsync applies it to the new client and the
            // started event is posted.
            await Api.SetUserOptInAsync(true);
            var arrived = await Arrived(async () =>
            {
                // trackSystemInfo adds a record on the sys_info_base queue; session events are
                // kept here, unlike in InSession.
                await Api.StartupAsync("ApiTests", Api.WhyType.ViewDevice, Api.HowType.UdcTile, trackSystemInfo: true, trackPrintQueueInfo: true);
                await Api.ShutdownAsync();
            });

            var events = arrived.Where(a => a.Queue == "app_event").Select(a => a.Body).ToArray();
            Assert.Equal(new[] { "started", "stopped" }, events.Select(e => (string) e["app_event_action"]));
            // Api takes why before how, but the label is how/why: UdcTile and ViewDevice give
            // "udc_tile/view_device".
            Assert.Equal("udc_tile/view_device", (string) events[0]["app_event_object_label"]);
            var systemInfo = arrived.Single(a => a.Queue == "sys_info_base").Body;
            Assert.Equal(Environment.ProcessorCount.ToString(), (string) systemInfo["sys_info_processorcount"]);
            Assert.True(AutoTracker.Instance.IsStopped);
        }

        [Fact]
        public async Task FlushAsync_SendsWhatIsBuffered()
        {
            var arrived = await InSession(() => Api.ButtonClickedAsync("setup", null, "home", null, "btn-ok"));

            // Flow "setup", screen "home" and control "btn-ok" combine into
            // "/setup.flow/home#btn-ok".
            Assert.Equal("/setup.flow/home#btn-ok", (string) arrived.Single().Body["app_event_object_label"]);
        }

        [Fact]
        public async Task OptIn_IsKeptInLocalSettings_AndNothingIsPostedWhileOptedOut()
        {
            var arrived = await InSession(async () =>
            {
                // The "hidden" screen is posted while opted out and is dropped. A new domain reads
                // the saved value, which shows it reached the local settings file and was not only
                // held in memory.
                await Api.SetUserOptInAsync(false);
                Assert.False(await Api.GetUserOptInAsync());
                Assert.False((bool) InNewDomain(ReadOptIn));
                await Api.ScreenDisplayedAsync(null, null, "hidden", null);
                await Api.SetUserOptInAsync(true);
                Assert.True((bool) InNewDomain(ReadOptIn));
                await Api.ScreenDisplayedAsync(null, null, "shown", null);
            });

            Assert.Equal("/shown", (string) arrived.Single().Body["app_event_object_label"]);
        }

        [Fact]
        public async Task GlobalContext_TravelsWithLaterEvents()
        {
            var arrived = await InSession(async () =>
            {
                // The first tile carries the global context; the second passes its own, which wins
                // for that event.
                Api.SetGlobalContext("CA.fr");
                await Api.TileClickedAsync(null, null, "home", null, "tile1");
                await Api.TileClickedAsync(null, null, "home", null, "tile2", null, "US.en");
            });

            Assert.Equal(new[] { "CA.fr", "US.en" }, arrived.Select(a => (string) a.Body["app_event_global_context"]));
        }

        [Fact]
        public void LocalSubfolder_SetBeforeSettingsAreRead_HoldsTheLocalSettingsFile()
        {
            // Where the local settings land when the subfolder is PdsmqApiTests; removed in
            // finally so runs do not see each other's file.
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "IXVEVO", "PdsmqApiTests");
            try
            {
                InNewDomain(OptInUnderSubfolder, "PdsmqApiTests");

                var file = XDocument.Load(Path.Combine(folder, "PDSMQ", "PdsmqLocalSettings.xml"));
                Assert.Equal("True", file.Root.Element(Api.KeyUserOptIn).Value);
            }
            finally
            {
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
        }

        [Fact]
        public async Task UserInterfaceEvents_PostOneEventEach()
        {
            var arrived = await InSession(async () =>
            {
                await Api.AdClickedAsync(Api.AdType.Banner, "product", "spring", "a", null, null, "home", null, "ad1");
                await Api.AdClosedAsync(Api.AdType.Banner, "product", "spring", "a", null, null, "home", null, "ad1");
                await Api.AdDisplayedAsync(Api.AdType.Banner, "product", "spring", "a", null, null, "home", null, "ad1");
                await Api.ButtonClickedAsync(null, null, "home", null, "ok", Local);
                await Api.CheckboxChangedAsync(true, null, null, "home", null, "agree");
                await Api.FormSubmittedAsync("org", "code", "signup", "1.0", new Dictionary<string, string>());
                await Api.HyperlinkClickedAsync(null, null, "home", null, "help");
                await Api.ReportGeneratedAsync("org", "code", "usage", "1.0", new Dictionary<string, string>());
                await Api.ScreenDisplayedAsync(null, null, "home", null);
                await Api.TileClickedAsync(null, null, "home", null, "tile");
                await Api.UrlLaunchedAsync(new Uri("https://downloads.example/help"));
            });

            // One event arrives per call; arrived[3] is the button click that carried Local.
            Assert.Equal(new[]
            {
                "user clicked ad", "user closed ad", "app displayed ad", "user clicked button", "user checked checkbox",
                "user submitted form", "user clicked hyperlink", "app generated report", "app displayed screen",
                "user clicked tile", "app launched url"
            }, Events(arrived));
            Assert.Equal("1", (string) arrived[3].Body["app_event_local_context"]["step"]);
        }

        [Fact]
        public async Task InvalidArguments_AreRefusedAndPostNothing()
        {
            var arrived = await InSession(async () =>
            {
                // Each call here fails an argument check, so nothing arrives. They are a control
                // name starting with '-', a null screen name, and a form name of three words where
                // the moniker rule allows one or two. The fourth is null LEDM details.
                await Api.ButtonClickedAsync(null, null, "home", null, "-bad");
                await Api.ScreenDisplayedAsync(null, null, null, null);
                await Api.FormSubmittedAsync("org", "code", "sign_up_now", "1.0", new Dictionary<string, string>());
                await Api.TrackLedmDetailsAsync(null);
                // A long name ending in a space is refused at once, not after endless backtracking.
                var longName = new string('a', 40) + " ";
                // Each call runs on the thread pool with a 10-second limit, so a hang fails the
                // assertion instead of stalling the run. An exception from the call would come out
                // of Wait as an AggregateException.
                Assert.True(Task.Run(() => Api.StartupAsync(longName, Api.WhyType.StartApp, Api.HowType.DesktopShortcut)).Wait(TimeSpan.FromSeconds(10)));
                Assert.True(Task.Run(() => Api.AdClickedAsync(Api.AdType.Unknown, "product", longName, "variant", null, null, "home", null, "ok")).Wait(TimeSpan.FromSeconds(10)));
            });

            Assert.Empty(arrived);
        }

        [Fact]
        public async Task TaskEvents_PostInitiatedAndCompletedPairs()
        {
            var arrived = await InSession(async () =>
            {
                await Api.DeviceConfigCompletedAsync(await Api.DeviceConfigInitiatedAsync(), "success", Api.ConfigurationSettingType.PbutConsentEnable);
                await Api.DeviceConnectCompletedAsync(await Api.DeviceConnectInitiatedAsync(), "error_42", Api.ConnectionScenarioType.Add, Api.ConnectionMethodType.AlreadyOnNetwork);
                await Api.FileSendToCompletedAsync(await Api.FileSendToInitiatedAsync(), "success", Api.FileShortcutType.EmailPdf,
                    Api.FileShortcutVarianceType.Modified, Api.FileMimeType.ApplicationPdf, Api.FileDestinationType.CloudBox, 2);
                await Api.PrintBasicCompletedAsync(await Api.PrintBasicInitiatedAsync(), "success", Api.PrintSubsystemType.Ipp,
                    Api.PrintItemType.Document, Api.PrintMimeType.ApplicationPdf, Api.PrintPageSizeType.Full, "a4", 3);
                await Api.ScanAcquireCompletedAsync(await Api.ScanAcquireInitiatedAsync(), "success", Api.ScanShortcutType.EmailPdf,
                    Api.ScanShortcutVarianceType.Modified, Api.ScanItemType.Document, Api.ScanResolutionType.Dpi100, Api.ScanColorModeType.Auto,
                    Api.ScanPageSizeType.A4, Api.ScanSourceType.AdfDuplexBook, Api.ScanMimeType.ApplicationPdf, new Dictionary<string, bool>(), 1);
                await Api.SoftwareInstallCompletedAsync(await Api.SoftwareInstallInitiatedAsync(), "unknown", Api.SoftwareInstallType.Msi, "driver", "1.2.3");
                await Api.FileDownloadCompletedAsync(await Api.FileDownloadInitiatedAsync(), "success", "driver.zip", "https://downloads.example/driver.zip", 10);
            });

            // Seven tasks, each an initiated and a completed event, give 14 arrivals in pairs;
            // arrived[3] is the completed event of the second task, DeviceConnect, which carries
            // "error_42".
            Assert.Equal(14, arrived.Count);
            for (var i = 0; i < 14; i += 2)
            {
                var initiated = arrived[i].Body;
                var completed = arrived[i + 1].Body;
                Assert.Equal("initiated", (string) initiated["app_event_action"]);
                Assert.Equal("completed", (string) completed["app_event_action"]);
                // The task guid in local context ties each completed event to its initiated one.
                Assert.Equal(initiated["app_event_local_context"]["_app_event_task_guid"], completed["app_event_local_context"]["_app_event_task_guid"]);
                Assert.NotEmpty(completed["app_event_details"]);
            }
            Assert.Equal("error_42", (string) arrived[3].Body["app_event_task_result"]);
        }

        [Fact]
        public async Task DataRecords_ArePostedToTheirQueues()
        {
            var arrived = await InSession(async () =>
            {
                // ToDictionary throws on a repeated key, so each of the three queues must receive
                // exactly one message.
                await Api.TrackDiscoveredPrintersAsync(new[] { new DiscoveredDeviceInfo(modelName: "Model 1"), new DiscoveredDeviceInfo(devBiid: "bad") });
                await Api.TrackLedmDetailsAsync(new Dictionary<string, string> { { "pages", "42" } });
                await Api.TrackSystemInformationAsync();
            });

            var byQueue = arrived.ToDictionary(a => a.Queue, a => a.Body);
            Assert.Equal(3, byQueue.Count);
            Assert.Equal("Model 1", (string) byQueue["sys_printer_discoverylist"]["sys_printer_discovery_modelname"]);
            Assert.Equal("42", (string) byQueue["dev_detail_ledm"]["pages"]);
            Assert.Equal("sys_info_base/1.0.0", (string) byQueue["sys_info_base"]["schema"]);
        }

        [Fact]
        public async Task PublicTaskClasses_PostThroughTheTracker()
        {
            var generic = new GenericTask();
            var image = new ImageAcquireTask();
            // PrintTask's and SaveTask's constructors are marked obsolete as errors: made as compiled callers make them
            var print = (PrintTask) Activator.CreateInstance(typeof(PrintTask), new object[] { null });
            var save = (SaveTask) Activator.CreateInstance(typeof(SaveTask), new object[] { null });
            var scan = new ScanSendToTask();
            var arrived = await InSession(async () =>
            {
                // All initiated events go first, then the completed ones in the same order, so
                // arrived[i] and arrived[i + 5] belong to the same task.
                foreach (var initiated in new[] { generic.Initiated(), image.Initiated(), print.Initiated(), save.Initiated(), scan.Initiated() })
                    await AutoTracker.Instance.PostEventAsync(initiated);
                await AutoTracker.Instance.PostEventAsync(generic.Completed("success", new GenericTaskDetails("x-org_code_task_sync/1.0")));
                await AutoTracker.Instance.PostEventAsync(image.Completed("success", new ImageAcquireTaskDetails(
                    ImageAcquireTaskDetails.ItemType.Document, 2.5f, ImageAcquireTaskDetails.Source.Camera, ImageAcquireTaskDetails.MimeType.ApplicationPdf, 1)));
                await AutoTracker.Instance.PostEventAsync(print.Completed("success", new PrintTaskDetails("app", PrintTaskDetails.PrintType.Document, 2)));
                await AutoTracker.Instance.PostEventAsync(save.Completed("success", new SaveTaskDetails("app", SaveTaskDetails.SaveType.Document, 3)));
                await AutoTracker.Instance.PostEventAsync(scan.Completed("success", new ScanSendToTaskDetails(ScanSendToTaskDetails.Shortcut.SavePdf,
                    ScanSendToTaskDetails.ShortcutVariance.Original, ScanSendToTaskDetails.MimeType.Unknown, ScanSendToTaskDetails.Destination.Folder, 4)));
            });

            // Five tasks times initiated and completed give 10.
            Assert.Equal(10, arrived.Count);
            for (var i = 0; i < 5; i++)
            {
                Assert.Equal(arrived[i].Body["app_event_object_label"], arrived[i + 5].Body["app_event_object_label"]);
                Assert.Equal("success", (string) arrived[i + 5].Body["app_event_task_result"]);
                Assert.NotEmpty(arrived[i + 5].Body["app_event_details"]);
            }
        }

        [Fact]
        public async Task AttachedRootFrame_PostsEachPageAsDisplayedScreen()
        {
            var frame = new System.Windows.Controls.Frame();
            var arrived = await InSession(() =>
            {
                AutoTracker.Instance.Attach(frame);
                // The stub frame raises Navigated at once. After Detach the second navigation
                // posts nothing, so exactly one screen arrives.
                frame.Navigate(new HomePage());
                AutoTracker.Instance.Detach();
                frame.Navigate(new HomePage());
                return Task.CompletedTask;
            });

            Assert.Equal("/HomePage", (string) arrived.Single().Body["app_event_object_label"]);
        }

        /// <summary>
        /// Only its type name matters: OnNavigated labels the screen "/HomePage".
        /// </summary>
        private sealed class HomePage
        {
        }
    }
}
