/*
 * Wraps the GameSparks connection for the scene. Update runs each frame and turns the SDK's
 * Available and Authenticated flags into OnConnected, OnDisconnected and OnAuthenticated events,
 * raised only when a flag changes. Server data goes through ForwardMessage, which calls every
 * delegate registered with SubscribeEvent for the data's "type" string. That data is either a
 * pushed message caught by the hook set in Start or the ScriptData of a log-event response. Event
 * requests are either sent at once and counted in waitingResponses, or queued and sent one per
 * frame, each only after the previous queued one has answered. The static senders go through
 * _instance, so Awake must have run first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using GameSparks.Api.Responses;
using GameSparks.Api.Messages;
using GameSparks.Core;
using GameSparks.Api;
using GameSparks.Api.Requests;

[System.Serializable]
public class GameClient : MonoBehaviour
{
	private static GameClient _instance;
	
	public bool debug = true;
	
	List<GSData> messageQueue = new List<GSData>();

	public static GameClient instance { get { return _instance; } }
	
	/// <summary>
	/// Set only by Update, after it sees more than five outstanding counted requests; cleared once
	/// every one of them has been answered.
	/// </summary>
	bool waiting = false;
	public bool IsWaiting { get { return waiting; } }
	
	/// <summary>
	/// Last state seen by Update; events fire only when GS reports something different from this
	/// copy.
	/// </summary>
	private bool connected = false;
	public static bool IsConnected
	{
		get 
		{ 
			return GS.Available; 
		}
	}
	
	private bool authenticated = false;
	public static bool IsAuthenticated
	{
		get {
				return GS.Authenticated;
		} 
	}
	
	
	#region Events
	
	/// <summary>
	/// Maps a message "type" string to its delegates; lookups by type add an empty list for a type
	/// not yet present, so entries are never removed.
	/// </summary>
	private static Dictionary<string, List<EventDelegate>> subscriptionList = new Dictionary<string, List<EventDelegate>>();

	public delegate void EventDelegate(GSData data);
	
	public class EventRequestQueueItem
	{
		public string eventName;
		public string attribute;
		public GSRequestData data;
	}
	private static Queue<EventRequestQueueItem> eventRequestQueue = new Queue<EventRequestQueueItem>();
	/// <summary>
	/// False while a queued request is in flight; the queued request's reply callback sets it back
	/// to true.
	/// </summary>
	private bool canPopQueue = true;
	
	public delegate void BoolDelegate(bool authenticated);
	public static event BoolDelegate OnAuthenticated;
	
	public delegate void VoidDelegate();
	public static event VoidDelegate OnConnected;
	public static event VoidDelegate OnDisconnected;
	public static event VoidDelegate OnLoginError;
	
	#endregion
	
	protected void Awake()
	{
		// Only the first instance is kept as _instance; later instances still run their own
		// Update.
		if(_instance == null)
			_instance = this;
		if(LevelLoader.instance != null && LevelLoader.instance.offline)
			Destroy(gameObject);
	}
	
	/// <summary>
	/// The assignment replaces any handler already set, so pushed messages reach only the instance
	/// whose Start ran last.
	/// </summary>
	protected void Start()
	{
		// hook to all messages
		GSMessageHandler._AllMessages = HandleGameSparksMessageReceived;
	}
	
	void OnApplicationPause(bool pauseStatus) 
	{
		// Clearing both flags makes the next Update raise OnConnected and OnAuthenticated(true)
		// again if GS is still available and logged in.
		if(LevelLoader.reloadOnPause && pauseStatus)
		{
			connected = false;
			authenticated = false;
		}
	}
	
	/// <summary>
	/// Requests sent through the callback overload of SendEventRequest that still await a reply or
	/// error; queued requests are not counted here.
	/// </summary>
	int waitingResponses = 0;
	protected void Update()
	{
		if(GS.Available)
		{
			if(!connected)
			{
				connected = true;
				if(OnConnected != null) OnConnected();
			}
		}
		else
		{
			if(connected)
			{
				connected = false;
				if(OnDisconnected != null) OnDisconnected();
			}
		}
		
		// Authentication changes are tracked only while connected; a drop in connection leaves
		// authenticated as it was.
		if(connected)
		{
			if(GS.Authenticated)
			{
				if(!authenticated)
				{
					authenticated = true;
					if(OnAuthenticated != null) OnAuthenticated(authenticated);
				}
			}
			else
			{
				if(authenticated)
				{
					authenticated = false;
					if(OnAuthenticated != null) OnAuthenticated(authenticated);
				}
			}
		}
	
		if(messageQueue.Count > 0)
		{
			foreach(GSData msg in messageQueue)
			{
				ForwardMessage(msg);
			}
			messageQueue.Clear();
		}
		
		// Blocking has hysteresis: six outstanding replies block the screen, and it stays blocked
		// until the count falls all the way to 0, not back to 5.
		if(waiting)
		{
			if(waitingResponses == 0)
			{
				waiting = false;
				BusyPanel.Unblock();
			}
		}
		else
		{
			if(waitingResponses > 5)
			{
				waiting = true;
				BusyPanel.Block();
			}
			else if(canPopQueue && eventRequestQueue.Count > 0)
			{
				// At most one queued item is sent per frame, and only while no more than five
				// counted requests are outstanding and no queued request is in flight.
				Debug.Log("Dequeued Message. Remaining: " + eventRequestQueue.Count);
				EventRequestQueueItem item = eventRequestQueue.Dequeue();
				SendQueuedEventRequest(item.eventName, item.attribute, item.data);
			}
		}
	}
	
	public static void RequestDeviceAuthentication()
	{
		// Device and user-name logins share the same success and error handlers.
		DeviceAuthenticationRequest request = new DeviceAuthenticationRequest();
		request.Send((response) => 
		{
			HandleAuthRequestResponse(response);
		}, (response) =>
		{
			HandleAuthRequestError(response);
		});
	}
	
	public static void RequestAuthentication(string username, string password)
	{
		AuthenticationRequest request = new AuthenticationRequest();
		request.SetUserName(username);	
		request.SetPassword(password);
		request.Send((response) => 
		{
			HandleAuthRequestResponse(response);
		}, (response) =>
		{
			HandleAuthRequestError(response);
		});
	}
	
	static void HandleAuthRequestResponse(GSTypedResponse response)
	{
		Debug.Log("[GameClient]: HandleAuthRequestResponse");
		// Game.instance must exist when the reply arrives; the ids are read from the raw response
		// data.
		Game.instance.playerId = response.BaseData.GetString("userId");
		Game.instance.displayName = response.BaseData.GetString("displayName");
	}
	
	static void HandleAuthRequestError(GSTypedResponse response)
	{
		Debug.Log("[GameClient]: HandleAuthRequestError");
		
        // The only reaction to a failed login is this event; no retry is made here.
        if (GameClient.OnLoginError != null) OnLoginError();
	}
	
	/// <summary>
	/// Sends without a screen block and without touching waitingResponses, yet its reply is still
	/// forwarded to subscribers.
	/// </summary>
	public static void SendEventRequest(string eventName)
	{
		if(LevelLoader.instance != null && LevelLoader.instance.offline) return;
		
		LogEventRequest request = new LogEventRequest();
		request.SetEventKey(eventName);
		request.Send((responseMsg) => 
		{
			HandleEventRequestResponse(responseMsg);
		}, (errorResponseMsg) =>
		{
			HandleEventRequestError(errorResponseMsg);
		});
	}
	
	/// <summary>
	/// No offline check happens here; it happens when Update pops the item. In offline mode the
	/// send returns before closing canPopQueue, so the queue drains one item per frame.
	/// </summary>
	public static void QueueEventRequest(string eventName, string attribute, GSRequestData data)
	{
		EventRequestQueueItem item = new EventRequestQueueItem();
		item.eventName = eventName;
		item.attribute = attribute;
		item.data = data;
		
		eventRequestQueue.Enqueue(item);
	}
	
	static void SendQueuedEventRequest(string eventName, string attribute, GSRequestData data)
	{
		if(LevelLoader.instance != null && LevelLoader.instance.offline) return;
		
		LogEventRequest request = new LogEventRequest();
		request.SetEventKey(eventName);
		if(!string.IsNullOrEmpty(attribute) && data != null)
			request.SetEventAttribute(attribute, data);
		
		// The queue stays closed until this request is answered; the one callback gets errors too,
		// so a failed send reopens it as well.
		_instance.canPopQueue = false;
		request.Send((responseMsg) => 
		{
			_instance.canPopQueue = true;
		});
	}
	
	/// <summary>
	/// Each call adds one to waitingResponses. Either callback removes it and, when block is true,
	/// balances the BusyPanel.Block made here. The caller's callback runs before the reply is
	/// forwarded to subscribers.
	/// </summary>
	public static void SendEventRequest(string eventName, string attribute, GSRequestData data, System.Action<LogEventResponse> responseCallback, System.Action<LogEventResponse> errorResponseCallback, bool block = true)
	{
		if(LevelLoader.instance != null && LevelLoader.instance.offline) return;
	
		LogEventRequest request = new LogEventRequest();
		request.SetEventKey(eventName);
		if(!string.IsNullOrEmpty(attribute) && data != null)
			request.SetEventAttribute(attribute, data);
		
		// block the screen
		if(block)
			BusyPanel.Block();
	
		Debug.Log("waitingResponses: " + _instance.waitingResponses);
		// Counted before sending, so a reply cannot arrive before the increment.
		_instance.waitingResponses++;
		
		request.Send((responseMsg) => 
		{
			_instance.waitingResponses--;
			
			// unblock the screen
			if(block)
				BusyPanel.Unblock();
			
			if (responseCallback != null)
				responseCallback(responseMsg);
			HandleEventRequestResponse(responseMsg);
		}, (errorResponseMsg) =>
		{
			_instance.waitingResponses--;
			
			// unblock the screen
			if(block)
				BusyPanel.Unblock();
			
			if (errorResponseCallback != null)
				errorResponseCallback(errorResponseMsg);
				
			HandleEventRequestError(errorResponseMsg);
		}, 60);
	}
	
	/// <summary>
	/// Unlike the full overload, this one does not block the screen unless asked.
	/// </summary>
	public static void SendEventRequest(string eventName, string attribute, GSRequestData data, bool block = false)
	{
		SendEventRequest(eventName, attribute, data, null, null, block);
	}
	
	static void HandleEventRequestResponse(GSTypedResponse response)
	{
		// since we are here lets just kick off the game message to all subscribers with our data
		ForwardMessage(response.ScriptData);
	}
	
	static void HandleEventRequestError(GSTypedResponse response)
	{
		Debug.LogError("[GameClient]: HandleEventRequestError " + response.JSONString);	
	}
	
	static void GetPlayerInfo()
	{
	}
	
	/// <summary>
	/// Duplicates are not checked: a delegate added twice is called twice per message.
	/// </summary>
	public static void SubscribeEvent(EventDelegate subscriber, string message)
	{
		if(!subscriptionList.ContainsKey(message))
			subscriptionList[message] = new List<EventDelegate>();
		
		List<EventDelegate> subscribers = subscriptionList[message];
		subscribers.Add(subscriber);
	}
	
	/// <summary>
	/// List.Remove drops only the first matching delegate, so a double subscription needs two
	/// removals.
	/// </summary>
	public static void UnsubscribeEvent(EventDelegate subscriber, string message)
	{
		if(!subscriptionList.ContainsKey(message))
			subscriptionList[message] = new List<EventDelegate>();
		
		List<EventDelegate> subscribers = subscriptionList[message];
		subscribers.Remove(subscriber);
	}
	
	void HandleGameSparksMessageReceived(GSMessage message)
	{
		// A pushed message is dispatched only if it carries a "data" object with a non-empty
		// "type"; others are logged and dropped.
		GSData data = message.BaseData.GetObject("data");
		if(data == null)
		{
			Debug.LogWarning("Message script data is null");
			Debug.LogWarning("MSG:" + message.JSONString);
			return;
		}
		
		string messageType = data.GetString("type");
		if(string.IsNullOrEmpty(messageType))
		{
			Debug.LogWarning("Got messsage without a type!");
			Debug.LogWarning("MSG:" + message.JSONString);
			return;
		}
		
		ForwardMessage(data);
	}
	
	static void ForwardMessage(GSData data)
	{
		if(data == null) return;
		
		// Cloud-script errors are only logged; the data is still dispatched to its type's
		// subscribers below.
		if(data.ContainsKey("error") && data.GetBoolean("error") == true)
		{
			if(data.ContainsKey("errorMessage"))
			{
				Debug.LogError("Cloud Script Error: " + data.GetString("errorMessage"));
			}
		}
		
		string messageType = data.GetString("type");
		// Data without a type, such as a response whose script set none, reaches no subscriber.
		if(string.IsNullOrEmpty(messageType)) return;
			
		if(!subscriptionList.ContainsKey(messageType))
			subscriptionList[messageType] = new List<EventDelegate>();
		
		List<EventDelegate> subscribers = subscriptionList[messageType];
		// A copy is walked, so a subscriber may subscribe or unsubscribe for the same type while
		// running.
		foreach(EventDelegate subscriber in subscribers.ToArray())
		{
			if(subscriber != null)
				subscriber(data);
		}
	}
}
