/*
 * Turns a push message's JSON text into a typed message object chosen by its messageType field.
 * "refreshAccount" maps the data property to a RefreshAccountMessage. Any other type is logged and
 * yields null.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Utilizr.Logging;

namespace SharedDesktop.Realtime
{
    public static class MessageFactory
    {
        public static object DeserialiseMessage(string json)
        {
            var jo = JObject.Parse(json);
            string messageType = jo["messageType"].Value<string>();
            Log.Info("PUSH", "Message received: {0}", jo);
            switch (messageType)
            {
                case "refreshAccount":
                    // The payload is read from "data", not from the root object.
                    return jo.GetValue("data").ToObject<RefreshAccountMessage>();
                default:
                    break;
            }

            Log.Info("PUSH", "Unable to decode message: {0}", jo);
            return null;
        }
    }

    /// <summary>
    /// Carries no fields, so the message only signals that an account refresh was requested.
    /// </summary>
    public class RefreshAccountMessage
    {
        public RefreshAccountMessage()
        {
        }
    }
}
