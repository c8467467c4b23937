/*
 * Checks how eventing objects, actors, tasks and their detail records are flattened into
 * PdsmqDictionary maps keyed by strings. Context builds an event context with a global locale and
 * a local screen entry. Nested unwraps one inner dictionary, because the local context and the
 * details are stored as nested PdsmqDictionary values. The tests cover the label each object
 * contributes and the task GUID and duration that link an initiated event to its completed one.
 * They also cover culture-invariant number text and the arguments that constructors and Completed
 * refuse.
 */
using System;
using System.Collections.Generic;
using IXVEVO.PdsmqOldManaged.Core.Serialization;
using IXVEVO.PdsmqOldManaged.Extra.Eventing;
using IXVEVO.PdsmqOldManaged.Extra.Eventing.EventingActors;
using IXVEVO.PdsmqOldManaged.Extra.Eventing.EventingObjects;
using IXVEVO.PdsmqOldManaged.Extra.Eventing.EventingTasks;
using Xunit;
using static IXVEVO.PdsmqOldManaged.Extra.Eventing.SessionTracker;

namespace IXVEVO.Pdsmq.Tests
{
    public class EventingTests
    {
        private static EventContext Context() =>
            new EventContext(new GlobalContext("US.en"), new LocalContext(new Dictionary<string, string> {{"screen", "home"}}));

        private static IDictionary<string, object> Nested(PdsmqDictionary d, string key) =>
            ((PdsmqDictionary)d.Dictionary[key]).Dictionary;

        [Fact]
        public void ActorEvent_FromObject_CarriesEverything()
        {
            var details = new EventDetails(new Dictionary<string, string> {{"color", "blue"}});
            var subsession = new Subsession();
            // Passing a Subsession adds its id to the record, and no session id key is written.
            var d = EventingUser.Clicked(new EventingButton("/home#ok", details), Context()).ToPdsmqDictionary(subsession).Dictionary;

            Assert.Equal("user", d["app_event_actor"]);
            Assert.Equal("clicked", d["app_event_action"]);
            Assert.Equal("button", d["app_event_object_type"]);
            Assert.Equal("/home#ok", d["app_event_object_label"]);
            Assert.Equal("US.en", d["app_event_global_context"]);
            Assert.Equal("home", ((PdsmqDictionary)d["app_event_local_context"]).Dictionary["screen"]);
            Assert.Equal("blue", ((PdsmqDictionary)d["app_event_details"]).Dictionary["color"]);
            // The creation time is stored as a string and must parse to a positive number.
            Assert.True(double.Parse((string)d["app_event_creation_time"]) > 0);
            Assert.Equal(subsession.Id.ToString(), d["app_subsession_uuid"]);
            Assert.False(d.ContainsKey("app_session_uuid"));
        }

        [Fact]
        public void SessionEvent_LabelIsOnRamp()
        {
            // A started event given no context still gets a label: the on-ramp how and why values
            // joined by a slash.
            var ev = EventingApp.Started(new OnRamp(OnRamp.HowType.DesktopShortcut, OnRamp.WhyType.StartApp), null, new StartupDetails());

            Assert.Equal("desktop_shortcut/start_app", ev.ToPdsmqDictionary().Dictionary["app_event_object_label"]);
        }

        [Fact]
        public void Task_InitiatedAndCompleted_ShareGuid_CarryResultDetailsAndDuration()
        {
            var task = new FileDownloadTask(Context());
            // Both events come from one task, so both carry its GUID in their local context, and
            // the completed event can report the time elapsed since the initiated one.
            var initiated = task.Initiated();
            var completed = task.Completed("success", new FileDownloadTaskDetails("driver.exe", "https://example.com/driver.exe"));
            var i = initiated.ToPdsmqDictionary();
            var c = completed.ToPdsmqDictionary();

            Assert.Equal("initiated", i.Dictionary["app_event_action"]);
            Assert.Equal("completed", c.Dictionary["app_event_action"]);
            Assert.Equal("task_file_download", c.Dictionary["app_event_object_label"]);
            Assert.Equal(task.TaskGuid.ToString(), Nested(i, "app_event_local_context")["_app_event_task_guid"]);
            Assert.Equal(task.TaskGuid.ToString(), Nested(c, "app_event_local_context")["_app_event_task_guid"]);
            Assert.Equal("success", c.Dictionary["app_event_task_result"]);
            // The duration is the difference of the two creation times, parsed back from its
            // string. For example, events created at 10.0 and 12.5 give 2.5.
            Assert.Equal(completed.CreationTime - initiated.CreationTime, double.Parse((string)c.Dictionary["app_event_task_duration"]));
            Assert.Equal("driver.exe", Nested(c, "app_event_details")["download_name"]);
            Assert.Equal("app_event_task_file_download/1.0.0", Nested(c, "app_event_details")["schema"]);
        }

        [Fact]
        public void TaskDetails_WriteFractionsInvariantUnderACommaDecimalCulture()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // German culture writes a comma as the decimal separator, so these expected values
            // prove the details use invariant formatting.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                var download = new FileDownloadTaskDetails("driver.exe", "https://example.com/driver.exe", 1.5);
                var image = new ImageAcquireTaskDetails(ImageAcquireTaskDetails.ItemType.Photo, 12.34f,
                    ImageAcquireTaskDetails.Source.Camera, ImageAcquireTaskDetails.MimeType.ImageJpg, 1);

                Assert.Equal("1.5", download.Dictionary.Dictionary["download_size"]);
                // A megapixel value of 12.34 is written with one decimal place, as 12.3.
                Assert.Equal("12.3", image.Dictionary.Dictionary["image_acquire_megapixels"]);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void Task_CopiesContext_CallersContextUnchanged()
        {
            var context = Context();
            var task = new DeviceConfigTask(context);

            // The task adds its GUID to a copy of the local context, so the caller's dictionary
            // stays without it.
            Assert.False(context.LocalContext.Dictionary.ContainsKey("_app_event_task_guid"));
            Assert.True(task.EventContext.LocalContext.Dictionary.ContainsKey("_app_event_task_guid"));
        }

        [Fact]
        public void Task_InvalidResult_Refused()
        {
            var task = new DeviceConfigTask();
            task.Initiated();
            var details = new DeviceConfigTaskDetails(DeviceConfigTaskDetails.ConfigurationSetting.PbutConsentEnable);

            // Completed accepts only known result strings, even after Initiated. An unknown result
            // throws ArgumentException, and null throws ArgumentNullException.
            Assert.Throws<ArgumentException>(() => task.Completed("error_x", details));
            Assert.Throws<ArgumentNullException>(() => task.Completed(null, details));
        }

        [Fact]
        public void FormAndReport_CarryMonikerAsLabelAndDetails()
        {
            var formDetails = new Dictionary<string, string> {{"plan", "basic"}};
            // The form's moniker becomes both the object label and a moniker entry in the details,
            // alongside the caller's own entries.
            var form = EventingUser.Submitted(new GenericForm("x-acme_app_form_sign_up/1.0", formDetails), Context()).ToPdsmqDictionary();
            var report = EventingApp.Generated(new GenericReport("x-acme_app_report_usage/2.1", new Dictionary<string, string>())).ToPdsmqDictionary();

            Assert.Equal("form", form.Dictionary["app_event_object_type"]);
            Assert.Equal("x-acme_app_form_sign_up/1.0", form.Dictionary["app_event_object_label"]);
            Assert.Equal("x-acme_app_form_sign_up/1.0", Nested(form, "app_event_details")["moniker"]);
            Assert.Equal("basic", Nested(form, "app_event_details")["plan"]);
            // The caller's dictionary still holds its single entry, so the details were built
            // without adding to it.
            Assert.Single(formDetails);
            Assert.Equal("report", report.Dictionary["app_event_object_type"]);
            Assert.Equal("x-acme_app_report_usage/2.1", report.Dictionary["app_event_object_label"]);
            Assert.Equal("app_event_report_generic/1.0.0", Nested(report, "app_event_details")["schema"]);
        }

        [Fact]
        public void InvalidMonikers_Refused()
        {
            var none = new Dictionary<string, string>();

            // A report moniker is refused for a form. A version written as 1x0 is refused, while
            // 1.0 and 2.1 are accepted above.
            Assert.Throws<ArgumentException>(() => new GenericForm("x-acme_app_report_usage/1.0", none));
            Assert.Throws<ArgumentException>(() => new GenericReport("x-acme_app_report_usage/1x0", none));
        }

        [Fact]
        public void HyperlinkAndUrlLabels_RefusedByPattern()
        {
            // A hyperlink label without the leading path is refused, but the same label under a
            // slash path is accepted and kept as given. A URL label with a query string is
            // refused.
            Assert.Throws<ArgumentException>(() => new EventingHyperlink("Landing#url_Help"));
            Assert.Throws<ArgumentException>(() => new EventingUrl("https://example.com/a?q=1"));
            Assert.Equal("/Setup.flow/Landing#url_Help", new EventingHyperlink("/Setup.flow/Landing#url_Help").ObjectLabel);
        }
    }
}
