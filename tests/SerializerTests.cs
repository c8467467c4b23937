/*
 * Tests JsonSerializer output and its session-id handling. Serialize must merge the common pairs
 * into each dictionary and write a nested PdsmqDictionary as a JSON object. While session ids are
 * managed, it must add one, keep it within the timeout, and raise Started and Expired events when
 * it renews. Keys that collide with a common key or the session key must throw
 * DuplicateKeyException.
 */
using System.Collections.Generic;
using System.Data.Linq;
using System.Threading;
using IXVEVO.PdsmqOldManaged.Core.Serialization;
using Newtonsoft.Json.Linq;
using Xunit;

namespace IXVEVO.Pdsmq.Tests
{
    public class SerializerTests
    {
        /// <summary>
        /// JSON key under which the serializer writes the session id.
        /// </summary>
        private const string SessionIdKey = "app_session_uuid";

        [Fact]
        public void Serialize_WritesMergedPairsWithNestedDictionaryAsJsonObject()
        {
            // Session management is off so that the expected object needs no session id entry.
            var serializer = new JsonSerializer(manageSessionId: false);
            serializer.AddCommonKvp("app_name", "demo");
            var dictionary = new PdsmqDictionary
            {
                {"action", "clicked"},
                {"label", null},
                {"details", new PdsmqDictionary(new Dictionary<string, string> {{"ocr", "True"}})}
            };

            var json = JObject.Parse(serializer.Serialize(dictionary));

            // The expected object includes the common pair app_name and keeps the null label as a
            // JSON null.
            var expected = JObject.Parse(
                "{\"action\":\"clicked\",\"label\":null,\"details\":{\"ocr\":\"True\"},\"app_name\":\"demo\"}");
            Assert.True(JToken.DeepEquals(expected, json), json.ToString());
        }

        [Fact]
        public void SessionId_IsAddedKeptWithinTimeoutRenewedOnExpiryAndRemovedWhenNotManaged()
        {
            // The default constructor is expected to manage session ids.
            var serializer = new JsonSerializer();
            var changes = new List<SessionStateChangedEventArgs.StateChangeType>();
            serializer.SessionStateChanged += (sender, e) => changes.Add(e.ChangeType);

            var first = SessionId(serializer);
            Assert.False(string.IsNullOrEmpty(first));
            // A second call within the timeout returns the same id, and only one Started event has
            // fired.
            Assert.Equal(first, SessionId(serializer));
            Assert.Equal(new[] {SessionStateChangedEventArgs.StateChangeType.Started}, changes.ToArray());
            // Turning management off and on again must still produce a session id.
            serializer.ManageSessionId = false;
            serializer.ManageSessionId = true;
            Assert.False(string.IsNullOrEmpty(SessionId(serializer)));

            // A zero timeout plus a 20ms sleep guarantees expiry, so the next call raises Expired
            // and then Started with a new id.
            serializer.SessionIdTimeoutMsec = 0;
            Thread.Sleep(20);
            var renewed = SessionId(serializer);
            Assert.NotEqual(first, renewed);
            Assert.Equal(new[]
            {
                SessionStateChangedEventArgs.StateChangeType.Started,
                SessionStateChangedEventArgs.StateChangeType.Expired,
                SessionStateChangedEventArgs.StateChangeType.Started
            }, changes.ToArray());

            serializer.ManageSessionId = false;
            // With management off, the key must be absent rather than null-valued.
            Assert.Null(JObject.Parse(serializer.Serialize(new PdsmqDictionary {{"k", "v"}}))[SessionIdKey]);
        }

        [Fact]
        public void Serialize_KeyCollidingWithCommonKey_ThrowsDuplicateKeyException()
        {
            var serializer = new JsonSerializer();
            serializer.AddCommonKvp("app_name", "demo");

            // While ids are managed, the session key is reserved, so a caller-supplied value
            // collides; app_name collides the same way through the plain Dictionary overload.
            Assert.Throws<DuplicateKeyException>(() =>
                serializer.Serialize(new PdsmqDictionary {{SessionIdKey, "mine"}}));
            Assert.Throws<DuplicateKeyException>(() =>
                serializer.Serialize(new Dictionary<string, string> {{"app_name", "other"}}));
        }

        /// <summary>
        /// Serializes a one-pair dictionary and reads back just the session id written alongside
        /// it.
        /// </summary>
        private static string SessionId(AbstractSerializer serializer)
        {
            return (string) JObject.Parse(serializer.Serialize(new PdsmqDictionary {{"k", "v"}}))[SessionIdKey];
        }
    }
}
