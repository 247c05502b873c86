/*
 * A STOMP-over-websocket client driven by a 20 ms timer. Start builds the headers from the
 * subclass hooks and then starts the timer. On each tick the timer reconnects if needed and drains
 * sendQueue. Each drained request is recorded in pendingRequests under its clientRequestId before
 * it is sent. Incoming frames arrive through the callbacks handed to TalverixStompWebSocket.
 * Responses are matched to their pending requests, and pushed messages are acknowledged when they
 * carry a deliveryId and then routed to AbsMessageHandler. Every listener call goes through
 * TalverixClient.Dispatcher. Send only enqueues, so nothing leaves until Start has run the timer.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Timers;
using Talverix.Core.Public;
using TalverixAndroidFake;
using System.Threading;

namespace Talverix.Core.Internal
{
    internal abstract class RealtimeServiceSocket :
        ILongRunningSocket
    {

        /// <summary>
        /// Send and ProcessSendQueue both lock on this queue itself, so it can be filled from any
        /// thread.
        /// </summary>
        internal Queue<AbsRealtimeServiceRequest> sendQueue = new Queue<AbsRealtimeServiceRequest>();
        internal AbsRealtimeServiceMessageHandler AbsMessageHandler { get; set; }
        /// <summary>
        /// The map is keyed by clientRequestId. Entries are added on the timer thread and removed
        /// when responses arrive, which is why a concurrent dictionary is used.
        /// </summary>
        internal IDictionary<string, AbsRealtimeServiceRequest> pendingRequests =
            new ConcurrentDictionary<string, AbsRealtimeServiceRequest>();

        /// <summary>
        /// The timer interval, in milliseconds.
        /// </summary>
        private const short TimerElapsedTime = 20;

        private string Tag;
        private string WebsocketType;
        private IDictionary<string, string> _websocketHandshakeHeaders;
        private IDictionary<string, string> _perStompMessageHeaders;

        internal TalverixStompWebSocket TalverixStompWS;
        internal IJSON JsonConverter;

        private System.Timers.Timer RealtimeTimerTask;

        public TalverixConnectionStatusListener ConnectionStatusListener { get; set; }

        internal abstract IDictionary<string, string> PerStompMessageHeaders();
        internal abstract IDictionary<string, string> WebsocketHandshakeHeaders(string accessToken);
        internal abstract void OnAfterCallbackCall(TalverixJNode jsonData);

        internal RealtimeServiceSocket(string serverUrl, IJSON jsonConverter, string websocketType)
        {
            WebsocketType = websocketType;
            JsonConverter = jsonConverter;
            Tag = websocketType.Equals("realtime") ? "Realtime life cycle" : "Connectivity life cycle";
            // These four callbacks route the socket's open, close, message and error events into
            // this class.
            TalverixStompWS = new TalverixStompWebSocket(serverUrl, websocketType, OnConnectionOpened, OnConnectionClosed, OnTalverixRealtimeMessage, OnConnctionError);
        }

         void OnConnectionOpened()
        {
            if (ConnectionStatusListener != null && ConnectionStatusListener.OnOpen != null)
                TalverixClient.Dispatcher.Dispatch(() => ConnectionStatusListener.OnOpen());
        }
         void OnConnectionClosed()
        {
            if (ConnectionStatusListener != null && ConnectionStatusListener.OnClose != null)
                TalverixClient.Dispatcher.Dispatch(() => ConnectionStatusListener.OnClose());
        }
         void OnConnctionError(string errorMessage)
        {
            // Errors on a realtime socket are not reported once Stop has disabled the timer. A
            // connectivity socket reports every error.
            if (WebsocketType.Equals("realtime") && !IsLooperRunning())
                return;

            if (ConnectionStatusListener != null && ConnectionStatusListener.OnError != null)
                TalverixClient.Dispatcher.Dispatch(() => ConnectionStatusListener.OnError(errorMessage));
        }

        /// <summary>
        /// Returns null when no request is pending under the id.
        /// </summary>
        internal virtual AbsRealtimeServiceRequest GetAndRemovePending(string requestId)
        {
            AbsRealtimeServiceRequest pendingRequest;
            pendingRequests.TryGetValue(requestId, out pendingRequest);
            if (pendingRequest != null)
                pendingRequests.Remove(requestId);

            return pendingRequest;
        }

        internal virtual void OnTalverixRealtimeMessage(string message)
        {
            var jsonNode = JsonConverter.ParseJson(message);
            var type = jsonNode["_type"].AsString;
            // This drops the first character of the type, so a type of "aFoo" is routed as "Foo".
            var typeString = type.Substring(1);

            // Responses return here and skip both the delivery acknowledgement and push handling.
            if (type.EndsWith("Response"))
            {
                var requestId = jsonNode["clientRequestId"].AsString;
                OnResponse(requestId, jsonNode);
                return;
            }

             // The acknowledgement goes through Send, so it gets its own clientRequestId and later
             // its own pending entry.
             if (jsonNode["deliveryId"] != null)
             {
                 var deliveryRequest = new DeliveryRequet(jsonNode["deliveryId"].AsString);
                 Send(deliveryRequest);
             }

            OnPushedMessage(typeString, jsonNode);
        }

        internal void OnResponse(string requestId, TalverixJNode responseJson)
        {
            // Responses whose id is not pending, for example because they were already handled,
            // are dropped without notice.
            if (!pendingRequests.ContainsKey(requestId))
                return;

            var request = GetAndRemovePending(requestId);
            if (request != null)
            {
                TalverixClient.Dispatcher.Dispatch(request.CallbackAzNoArgumentAction(responseJson));
                // This subclass hook runs on the receiving thread once Dispatch returns.
                OnAfterCallbackCall(responseJson);
            }

        }

        internal virtual void OnPushedMessage(string typeString, TalverixJNode jsonNode)
        {
            // The handler picks the listener that matches typeString and wraps it as an action for
            // the dispatcher.
            TalverixClient.Dispatcher.Dispatch(AbsMessageHandler.AppropriateListenerAsParameterlessAction(typeString, jsonNode));
        }

        /// <summary>
        /// Runs once per timer tick. Errors are logged here so that one failed tick does not stop
        /// later ticks.
        /// </summary>
        void ProcessQueues()
        {
            try
            {
                ConnectIfRequired();
                ProcessSendQueue();
            }
            catch (Exception e)
            {
                Timber.Tag(Tag).Log(LogLevel.Error, e, "error in main loop");
            }
        }

        private void ConnectIfRequired()
        {
            if (!TalverixStompWS.IsOpen())
            {
                // The headers come from Start. Before Start they are null.
                TalverixStompWS.Connect(_websocketHandshakeHeaders, _perStompMessageHeaders);
            }
        }

        private void ProcessSendQueue()
        {
            // While the socket is closed, requests stay queued until a later tick finds it open.
            if (!TalverixStompWS.IsOpen())
                return;

            // Count is read outside the lock. Only this loop dequeues, and TimerCallback keeps
            // ticks of the same timer from overlapping.
            while (sendQueue.Count > 0)
            {
                lock (sendQueue)
                {
                    var request = sendQueue.Dequeue();
                    // The shared per-message headers are copied, so adding "destination" does not
                    // change them for later messages.
                    IDictionary<string, string> headers = new Dictionary<string, string>(_perStompMessageHeaders);
                    headers.Add("destination", request.Destination);
                    StompMessage message = new StompMessage("SEND", headers, request.JsonData.ToString());
                    // A request becomes pending before it is sent, so its response, read on the
                    // receive thread, cannot arrive before the entry exists.
                    pendingRequests.Add(request.JsonData["clientRequestId"].AsString, request);
                    TalverixStompWS.SendMessage(message);
                }

            }
        }

        public virtual void Send(AbsRealtimeServiceRequest realtimeRequest)
        {
            // A fresh Guid is made on every call and overwrites any earlier id, so sending the
            // same request object again gives it a new key.
            string clientRequestId = Guid.NewGuid().ToString();

            realtimeRequest.JsonData["clientRequestId"] = clientRequestId;
            lock (sendQueue)
            {
                sendQueue.Enqueue(realtimeRequest);
            }
        }

        public void Start(string accessToken)
        {
            // Calling Stop first lets a restart drop the old timer and disconnect before new
            // headers are built.
            Stop();
            _websocketHandshakeHeaders = WebsocketHandshakeHeaders(accessToken);
            _perStompMessageHeaders = PerStompMessageHeaders();

            // AutoReset makes the timer fire every 20 ms on thread-pool threads until it is
            // stopped.
            RealtimeTimerTask = new System.Timers.Timer(TimerElapsedTime) { Enabled = true, AutoReset = true };
            RealtimeTimerTask.Elapsed += TimerCallback;
            RealtimeTimerTask.Start();
        }

        public bool IsSocketConnected()
        {
            return (IsLooperRunning() && TalverixStompWS.IsOpen());
        }

        public bool IsLooperRunning()
        {
            // True only between Start and Stop.
            return ((null != RealtimeTimerTask) && RealtimeTimerTask.Enabled);
        }

        public void Stop()
        {
            if (null != RealtimeTimerTask)
            {
                // The queue and the pending requests are kept, so requests queued now go out after
                // the next Start.
                RealtimeTimerTask.Stop();
                RealtimeTimerTask = null;
            }

            // A STOMP DISCONNECT is sent only if the socket is still open.
            if (null != TalverixStompWS && TalverixStompWS.IsOpen())
                TalverixStompWS.SendDisconnectStompMessage();
        }

        void TimerCallback(Object state, ElapsedEventArgs e)
        {
            // The state here is the sender, the Timer. A tick that finds the previous tick of the
            // same timer still running returns at once rather than waiting.
            if (!Monitor.TryEnter(state))
                return;

            try{
                ProcessQueues();
            }
            catch (Exception ex)
            {
                Timber.Tag(Tag).Log(LogLevel.Exception,ex);
            } 
            finally
            {
                Monitor.Exit(state);
            }
        }
    }
}
