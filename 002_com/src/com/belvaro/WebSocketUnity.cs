/*
 * Wraps a WebSocketSharp socket for use from Unity. Socket events arrive on background threads,
 * are copied into this namespace's EventArgs types and queued under a lock; Update takes one per
 * frame and raises the public handlers on the main thread. A liveness check runs about once a
 * second while enabled. If nothing has arrived for 4 seconds, the connection is marked not alive,
 * and onDisconnectEvent fires on each check while it stays so; otherwise a "ping" is sent. "pong"
 * replies only refresh the timer and are never passed on. Connect replaces any earlier socket, and
 * OnDisable closes the socket on a thread of its own.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WebSocketSharp;

namespace com.belvaro
{
    /// <summary>
    /// Copies of WebSocketSharp's event data, built on the socket thread and delivered to handlers
    /// from Update.
    /// </summary>
    public class MessageEventArgs : System.EventArgs {
        public string Data {set;get;}
        public byte[] RawData {set;get;}
        public Opcode Type {set;get;}
    }
    public class ErrorEventArgs : System.EventArgs {
        public Exception Exception {set;get;}
        public string Message {set;get;}
    }
    public class CloseEventArgs : System.EventArgs {
        public ushort Code {set;get;}
        public string Reason {set;get;}
        public bool WasClean {set;get;}
    }

    // Anonatational class which has additional event where you can handle disconnect
    // WebSocket does not have a handler for lost connection, so we use Ping - Pong mechanism here
    public class WebSocketUnity : MonoBehaviour
    {

        public EventHandler onOpenEvent;
        public EventHandler onMessageEvent;
        public EventHandler onErrorEvent;
        public EventHandler onCloseEvent;
        public EventHandler onDisconnectEvent;

        WebSocket _ws;

        /// <summary>
        /// Starts at 0, so the first liveness check runs once RealTime passes one second.
        /// </summary>
        float _lastConnectTest = 0;
        bool _isAliveTestThreadActive = false;

        /// <summary>
        /// Written from socket threads and read in Update.
        /// </summary>
        float _lastMessageTime;

        bool _isAlive;

        /// <summary>
        /// Filled by socket threads and drained by Update; every enqueue and dequeue holds
        /// _queueLock.
        /// </summary>
        Queue<Action> _wsEventsQueue = new Queue<Action>();
        object _queueLock = new object();

        bool _isAliveTestEnabled = true;

        public bool IsAlive { get { return _isAlive; } }
        public bool IsAliveTestEnabled {
            get {
                return _isAliveTestEnabled;
            }
            set {
                _isAliveTestEnabled = value;
            }
        }

        public void Connect(string url)
        {

            // Closes any previous socket so only one connection feeds the queue; its handlers come
            // off first, so that its late events don't reach the new connection.
            if (_ws != null)
            {
                _ws.OnOpen -= _ws_OnOpen;
                _ws.OnMessage -= _ws_OnMessage;
                _ws.OnError -= _ws_OnError;
                _ws.OnClose -= _ws_OnClose;
            }
            OnDisable();

            // A new queue drops events still waiting from the previous connection.
            _wsEventsQueue = new Queue<Action>();

            // Until OnOpen arrives, the liveness check treats the socket as not alive and raises
            // onDisconnectEvent on each check.
            _isAlive = false;

            _ws = new WebSocket(url);
            _ws.OnOpen += _ws_OnOpen;
            _ws.OnMessage += _ws_OnMessage;
            _ws.OnError += _ws_OnError;
            _ws.OnClose += _ws_OnClose;
            _ws.WaitTime = TimeSpan.FromSeconds(5);

            // The package's ConnectAsync, SendAsync and CloseAsync use delegate BeginInvoke, which .NET
            // does not run: Connect and Close, which wait for the server, go to a thread of their own;
            // Send is made at once, on an open socket only, as Send throws on any other.
            System.Threading.Tasks.Task.Factory.StartNew(_ws.Connect, System.Threading.Tasks.TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Data sent while connecting or after close is dropped silently, pings included.
        /// </summary>
        public void Send(string data)
        {
            if (_ws != null && _ws.ReadyState == WebSocketState.Open)
            {
                _ws.Send(data);
            }
        }

        void _ws_OnOpen(object sender, System.EventArgs e)
        {
            // Opening counts as a message, so the 4-second window starts here.
            _isAlive = true;
            _lastMessageTime = RealTime;
            lock (_queueLock)
            {
                _wsEventsQueue.Enqueue(() =>
                {
                    OnWsOpen(e);
                });
            }
        }

        void _ws_OnMessage(object sender, WebSocketSharp.MessageEventArgs e)
        {
            _isAlive = true;
            _lastMessageTime = RealTime;
            if (e.Data != "pong")
            {
                lock (_queueLock)
                {
                    var me = new com.belvaro.MessageEventArgs();
                    me.Data = e.Data;
                    me.RawData = e.RawData;
                    me.Type = e.Type;
                    _wsEventsQueue.Enqueue(() =>
                    {
                        OnWsMessage(me);
                    });
                }
            }
        }

        void _ws_OnError(object sender, WebSocketSharp.ErrorEventArgs e)
        {
            lock (_queueLock)
            {
                var args = new com.belvaro.ErrorEventArgs();
                args.Exception = e.Exception;
                args.Message = e.Message;
                _wsEventsQueue.Enqueue(() =>
                {
                    OnWsError(args);
                });
            }
        }

        void _ws_OnClose(object sender, WebSocketSharp.CloseEventArgs e)
        {
            lock (_queueLock)
            {
                var args = new com.belvaro.CloseEventArgs();
                args.Code = e.Code;
                args.Reason = e.Reason;
                args.WasClean = e.WasClean;
                _wsEventsQueue.Enqueue(() =>
                {
                    OnWsClose(args);
                });
            }
        }

        void Update()
        {
            Action action = null;
            lock (_queueLock)
            {
                // One event is handled per frame: three messages arriving together reach handlers
                // over the next three frames. The action runs outside the lock.
                if (_wsEventsQueue.Count > 0)
                {
                    action = _wsEventsQueue.Dequeue();
                }
            }
            if (action != null)
            {
                action();
            }

            // Example: with the last message at 10.0, a check at 14.5 finds 14.5 > 14.0 and marks
            // the connection not alive.
            if (_isAliveTestEnabled && (RealTime > _lastConnectTest + 1f))
            {
                if (_ws == null)
                {
                    // With no socket, the check time is not updated, so the check is tried again
                    // next frame.
                    return;
                }

                _lastConnectTest = RealTime;

                if (_isAlive)
                {
                    if (RealTime > _lastMessageTime + 4f)
                    {
                        _isAlive = false;
                    }
                }

                // This fires on every check while not alive, roughly once a second, not just once.
                if ((!_isAlive) && (onDisconnectEvent != null))
                {
                    onDisconnectEvent(this, null);
                }

                // отправляем пинг только если соединение ожило
                if (_isAlive)
                {
                    Send("ping");
                }

            }
        }

        void OnWsOpen(System.EventArgs e)
        {
            if (onOpenEvent != null)
            {
                onOpenEvent(this, e);
            }
        }

        void OnWsMessage(MessageEventArgs e)
        {
            if (onMessageEvent != null)
            {
                onMessageEvent(this, e);
            }
        }
        
        void OnWsError(ErrorEventArgs e)
        {
            if (onErrorEvent != null)
            {
                onErrorEvent(this, e);
            }
        }
        
        void OnWsClose(CloseEventArgs e)
        {
            if (onCloseEvent != null)
            {
                onCloseEvent(this, e);
            }
        }

        /// <summary>
        /// Wall-clock seconds since this class was first used, usable from background threads where
        /// Unity's Time cannot be read. (From a 2016 epoch, a float had only 32-second steps by 2024.)
        /// </summary>
        static readonly DateTime Epoch = DateTime.UtcNow;
        float RealTime {
            get {
                return (float)(DateTime.UtcNow - Epoch).TotalSeconds;
            }
        }


        /// <summary>
        /// Unity calls this when the component is disabled, and Connect calls it too. Setting _ws
        /// to null at once makes Send drop data and stops the liveness check. Handlers are not
        /// removed here, so this socket's close events can still be queued.
        /// </summary>
        public void OnDisable()
        {
            if (_ws != null)
            {
                System.Threading.Tasks.Task.Factory.StartNew(_ws.Close, System.Threading.Tasks.TaskCreationOptions.LongRunning);
                _ws = null;
            }
        }

        void OnLevelWasLoaded(int level)
        {
            // Setting the time 15 seconds ahead delays the timeout after a scene load: a load at
            // 100 is not marked dead before 119.
            _lastMessageTime = RealTime + 15f;
        }

    }
}
