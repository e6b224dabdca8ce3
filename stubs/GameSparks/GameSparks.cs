// Replacement for the GameSparks SDK: the client types src uses; requests go to the in-process Backend stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using GameSparks.Core;

namespace GameSparks.Core
{
    public static class GS
    {
        public static bool Available { get { return Backend.Up; } }
        public static bool Authenticated { get { return Backend.Up && Backend.UserId != null; } }
    }

    /// <summary>A JSON object as a dictionary: numbers are double, objects Dictionary, arrays List of object.</summary>
    public class GSData
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        protected Dictionary<string, object> data;

        public GSData() : this(new Dictionary<string, object>()) { }
        public GSData(Dictionary<string, object> data) { this.data = data; }

        public IDictionary<string, object> BaseData { get { return data; } }
        public string JSON { get { return JsonSerializer.Serialize<object>(data, options); } }
        public bool ContainsKey(string key) { return data.ContainsKey(key); }

        object Get(string name) { object v; return data.TryGetValue(name, out v) ? v : null; }
        public string GetString(string name) { return Get(name) as string; }
        public bool? GetBoolean(string name) { return Get(name) as bool?; }
        double? Number(string name) { return Get(name) as double?; }
        public int? GetInt(string name) { return (int?)Number(name); }
        public long? GetNumber(string name) { return (long?)Number(name); }
        public float? GetFloat(string name) { return (float?)Number(name); }
        public GSData GetObject(string name) { var d = Get(name) as Dictionary<string, object>; return d == null ? null : new GSData(d); }
        public List<object> GetObjectList(string name) { return Get(name) as List<object>; }

        internal void Put(string name, object value) { data[name] = Value(value); }

        static object Value(object v)
        {
            if (v is GSData) return ((GSData)v).data;
            if (v is int || v is long || v is float) return Convert.ToDouble(v);
            if (v is string || !(v is IEnumerable)) return v;
            return ((IEnumerable)v).Cast<object>().Select(Value).ToList();
        }

        internal static GSData Parse(string json)
        {
            using (var doc = JsonDocument.Parse(json))
                return new GSData((Dictionary<string, object>)Read(doc.RootElement));
        }

        internal static object ParseValue(string json)
        {
            using (var doc = JsonDocument.Parse(json)) return Read(doc.RootElement);
        }

        static object Read(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => Read(p.Value));
                case JsonValueKind.Array: return e.EnumerateArray().Select(Read).ToList();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }

    public class GSRequestData : GSData
    {
        public GSRequestData AddString(string paramName, string value) { Put(paramName, value); return this; }
        public GSRequestData AddNumber(string paramName, double value) { Put(paramName, value); return this; }
        public GSRequestData AddNumberList(string paramName, List<int> value) { Put(paramName, value); return this; }
        public GSRequestData AddDate(string paramName, DateTime value)
        {
            Put(paramName, value.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'")); return this;
        }
    }

    public class GSEnumerable<T> : IEnumerable<T>
    {
        readonly List<T> items;
        public GSEnumerable(IEnumerable<T> items) { this.items = items.ToList(); }
        public IEnumerator<T> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    /// <summary>A reply: its whole body; "error" holds Errors, "scriptData" ScriptData.</summary>
    public class GSTypedResponse
    {
        protected GSData response;
        internal void SetBody(GSData body) { response = body; }

        public GSData BaseData { get { return response; } }
        public string JSONString { get { return response.JSON; } }
        public bool HasErrors { get { return response.ContainsKey("error"); } }
        public GSData Errors { get { return response.GetObject("error"); } }
        public GSData ScriptData { get { return response.GetObject("scriptData"); } }
    }

    public class GSTypedRequest<ActualRequest, ResponseType>
        where ActualRequest : GSTypedRequest<ActualRequest, ResponseType>
        where ResponseType : GSTypedResponse, new()
    {
        protected readonly GSRequestData request = new GSRequestData();
        protected string key;

        protected ActualRequest Set(string name, object value) { request.Put(name, value); return (ActualRequest)this; }
        /// <summary>
        /// Unlike the GameSparks SDK, which sends the event key or short code as a field of the
        /// request, this stub keeps it apart from the request data. It is left out of the logged
        /// JSON and only picks which Backend answer is given.
        /// </summary>
        protected ActualRequest Key(string value) { key = value; return (ActualRequest)this; }

        /// <summary>The one callback gets errors too (callers test HasErrors).</summary>
        public void Send(Action<ResponseType> callback) { Send(callback, callback); }

        public void Send(Action<ResponseType> successCallback, Action<ResponseType> errorCallback, int timeoutSeconds = 0)
        {
            Backend.Send(GetType().Name, key, request, body =>
            {
                var response = new ResponseType();
                response.SetBody(body);
                var callback = response.HasErrors ? errorCallback : successCallback;
                if (callback != null) callback(response);
            });
        }
    }
}

namespace GameSparks.Api.Responses
{
    public class AuthenticationResponse : GSTypedResponse { }
    public class ConsumeVirtualGoodResponse : GSTypedResponse { }
    public class GetDownloadableResponse : GSTypedResponse { }
    public class GetMyTeamsResponse : GSTypedResponse { }
    public class GetTeamResponse : GSTypedResponse { }
    public class JoinTeamResponse : GSTypedResponse { }
    public class LeaveTeamResponse : GSTypedResponse { }
    public class LogEventResponse : GSTypedResponse { }

    public class ListVirtualGoodsResponse : GSTypedResponse
    {
        public class _VirtualGood : GSData
        {
            public _VirtualGood(Dictionary<string, object> data) : base(data) { }
        }

        public GSEnumerable<_VirtualGood> VirtualGoods
        {
            get
            {
                var list = response.GetObjectList("virtualGoods") ?? new List<object>();
                return new GSEnumerable<_VirtualGood>(list.Select(o => new _VirtualGood((Dictionary<string, object>)o)));
            }
        }
    }
}

namespace GameSparks.Api.Requests
{
    using GameSparks.Api.Responses;

    public class AuthenticationRequest : GSTypedRequest<AuthenticationRequest, AuthenticationResponse>
    {
        public AuthenticationRequest SetUserName(string userName) { return Set("userName", userName); }
        public AuthenticationRequest SetPassword(string password) { return Set("password", password); }
    }

    public class DeviceAuthenticationRequest : GSTypedRequest<DeviceAuthenticationRequest, AuthenticationResponse> { }

    public class ConsumeVirtualGoodRequest : GSTypedRequest<ConsumeVirtualGoodRequest, ConsumeVirtualGoodResponse>
    {
        public ConsumeVirtualGoodRequest SetShortCode(string shortCode) { return Key(shortCode); }
        public ConsumeVirtualGoodRequest SetQuantity(long quantity) { return Set("quantity", quantity); }
    }

    public class GetDownloadableRequest : GSTypedRequest<GetDownloadableRequest, GetDownloadableResponse>
    {
        public GetDownloadableRequest SetShortCode(string shortCode) { return Key(shortCode); }
    }

    public class GetMyTeamsRequest : GSTypedRequest<GetMyTeamsRequest, GetMyTeamsResponse>
    {
        public GetMyTeamsRequest SetOwnedOnly(bool ownedOnly) { return Set("ownedOnly", ownedOnly); }
        public GetMyTeamsRequest SetTeamTypes(List<string> teamTypes) { return Set("teamTypes", teamTypes); }
    }

    public class GetTeamRequest : GSTypedRequest<GetTeamRequest, GetTeamResponse>
    {
        public GetTeamRequest SetTeamId(string teamId) { return Set("teamId", teamId); }
        public GetTeamRequest SetTeamType(string teamType) { return Set("teamType", teamType); }
    }

    public class JoinTeamRequest : GSTypedRequest<JoinTeamRequest, JoinTeamResponse>
    {
        public JoinTeamRequest SetTeamId(string teamId) { return Set("teamId", teamId); }
        public JoinTeamRequest SetTeamType(string teamType) { return Set("teamType", teamType); }
    }

    public class LeaveTeamRequest : GSTypedRequest<LeaveTeamRequest, LeaveTeamResponse>
    {
        public LeaveTeamRequest SetTeamId(string teamId) { return Set("teamId", teamId); }
        public LeaveTeamRequest SetTeamType(string teamType) { return Set("teamType", teamType); }
    }

    public class ListVirtualGoodsRequest : GSTypedRequest<ListVirtualGoodsRequest, ListVirtualGoodsResponse> { }

    public class LogEventRequest : GSTypedRequest<LogEventRequest, LogEventResponse>
    {
        public LogEventRequest SetEventKey(string eventKey) { return Key(eventKey); }
        public LogEventRequest SetEventAttribute(string key, string value) { return Set(key, value); }
        public LogEventRequest SetEventAttribute(string key, long value) { return Set(key, value); }
        public LogEventRequest SetEventAttribute(string key, GSData value) { return Set(key, value); }
    }
}

namespace GameSparks.Api.Messages
{
    public class GSMessage
    {
        public GSMessage(GSData body) { BaseData = body; }
        public GSData BaseData { get; private set; }
        public string JSONString { get { return BaseData.JSON; } }
    }

    public static class GSMessageHandler
    {
        public static Action<GSMessage> _AllMessages;
    }
}

namespace GameSparks
{
    /// <summary>The older request API: the callback gets the reply body as a dictionary.</summary>
    public class GSRequest
    {
        readonly string type;
        readonly GSRequestData request;
        internal GSRequest(string type, GSRequestData request) { this.type = type; this.request = request; }

        public void sendAsync(Action<IDictionary<string, object>> callback)
        {
            Backend.Send(type, null, request, body => callback(body.BaseData));
        }
    }

    public static class GameSparksApi
    {
        public static GSRequest registrationRequest(string userName, string password, string displayName)
        {
            var data = new GSRequestData().AddString("userName", userName).AddString("password", password).AddString("displayName", displayName);
            return new GSRequest("RegistrationRequest", data);
        }
    }
}
