// Stand-in for Firebase Cloud Messaging (the push service): the app gets a new registration token
// when it subscribes to TokenReceived, and the host delivers messages with Entregar.
using System;
using System.Collections.Generic;

namespace Firebase.Messaging
{
    public class FirebaseNotification
    {
        public string Title, Body, Tag;
    }

    public class FirebaseMessage
    {
        public FirebaseNotification Notification;
        public IDictionary<string, string> Data = new Dictionary<string, string>();
    }

    public class TokenReceivedEventArgs : EventArgs
    {
        public string Token;
    }

    public class MessageReceivedEventArgs : EventArgs
    {
        public FirebaseMessage Message;
    }

    public static class FirebaseMessaging
    {
        static readonly string token = Guid.NewGuid().ToString("N");

        public static event EventHandler<TokenReceivedEventArgs> TokenReceived
        {
            add => value(null, new TokenReceivedEventArgs { Token = token });
            remove { }
        }

        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

        public static void Entregar(FirebaseMessage mensaje)
        {
            MessageReceived?.Invoke(null, new MessageReceivedEventArgs { Message = mensaje });
        }
    }
}
