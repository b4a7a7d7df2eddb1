/*
 * Pairs a Socket.IO event name with a SOCKETIO_EVENT value and an optional callback. OnCallback
 * reads the event's string "data" field, passes it through SocketIOManager.Decode, parses the
 * result with LitJson and hands it to the callback with the enum value.
 */
using UnityEngine;
using LitJson;
using SocketIO;
using Global;
using System;

public class CustomSocketIOEvent
{
    public string eventName;
    public Global.SOCKETIO_EVENT sioEvent;
    public Action<Global.SOCKETIO_EVENT, JsonData> eventCallback;
    public CustomSocketIOEvent(Global.SOCKETIO_EVENT sioEvent, string eventName)
    {
        this.sioEvent = sioEvent;
        this.eventName = eventName;
    }
    public CustomSocketIOEvent(Global.SOCKETIO_EVENT sioEvent, string eventName, Action<Global.SOCKETIO_EVENT, JsonData> eventCallback)
    {
        this.sioEvent = sioEvent;
        this.eventName = eventName;
        this.eventCallback = eventCallback;
    }

    /// <summary>
    /// Does nothing without a callback. If "data" is missing or is not a string, the callback still
    /// runs, with null.
    /// </summary>
    public void OnCallback(SocketIOEvent e)
    {
        if (this.eventCallback != null)
        {
            if (e.data != null && e.data.keys.Contains("data") && e.data["data"].IsString)
            {
                string b64_jsonString = e.data["data"].str;

                JsonData _jsonData = JsonMapper.ToObject( SocketIOManager.Instance.Decode(b64_jsonString));
                this.eventCallback(this.sioEvent, _jsonData);
            }
            else
            {
                this.eventCallback(this.sioEvent, null);
            }
        }
    }

}
