// Stand-in for the GameSparks backend (a game's server, not rebuilt): up/down, accounts, set replies, a log of requests, pushes.
using System;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Api.Messages;
using GameSparks.Core;
using UnityEngine;

namespace GameSparks
{
    /// <summary>
    /// Answers each request on a later frame (while up; while down requests wait). Reply/Fail set the answer
    /// for an event key or short code, else for a request type name. Reply json is the response's whole body
    /// (its "scriptData" is ScriptData); Fail json is its "error" (Errors). Default: an empty success.
    /// </summary>
    public static class Backend
    {
        public class Sent
        {
            public string type, key, json;
            public override string ToString() { return type + (key != null ? " " + key : "") + " " + json; }
        }

        class Answer { public bool fail; public string json; }

        public static bool Up { get; set; } = true;
        public static string UserId { get; private set; }
        public static readonly List<Sent> sent = new List<Sent>();
        static int taken;
        static readonly Dictionary<string, Answer> answers = new Dictionary<string, Answer>();
        static readonly Dictionary<string, string[]> accounts = new Dictionary<string, string[]>(); // name: password, display name, user id
        static string deviceUserId;
        static int users;
        static List<Action> pending = new List<Action>();

        static Backend() { Host.BeforeFrame += Deliver; }

        public static void Reply(string key, string json) { GSData.Parse(json); answers[key] = new Answer { json = json }; }
        public static void Fail(string key, string json) { GSData.ParseValue(json); answers[key] = new Answer { fail = true, json = json }; }

        public static void Push(string json)
        {
            var message = new GSMessage(GSData.Parse(json));
            pending.Add(() => { if (GSMessageHandler._AllMessages != null) GSMessageHandler._AllMessages(message); });
        }

        public static List<string> TakeSent()
        {
            var lines = sent.Skip(taken).Select(s => s.ToString()).ToList();
            taken = sent.Count;
            return lines;
        }

        public static void Reset()
        {
            Up = true;
            UserId = deviceUserId = null;
            users = taken = 0;
            sent.Clear();
            answers.Clear();
            accounts.Clear();
            pending.Clear();
            GSMessageHandler._AllMessages = null;
        }

        internal static void Send(string type, string key, GSData request, Action<GSData> deliver)
        {
            sent.Add(new Sent { type = type, key = key, json = request.JSON });
            pending.Add(() =>
            {
                var body = Respond(type, key, request);
                body.BaseData["@class"] = "." + type.Replace("Request", "Response");
                deliver(body);
            });
        }

        static void Deliver()
        {
            if (!Up) return;
            var now = pending;
            pending = new List<Action>();
            foreach (var action in now)
            {
                try { action(); }
                catch (Exception e) { Debug.LogError(e); }
            }
        }

        static GSData Respond(string type, string key, GSData request)
        {
            Answer set;
            if (key == null || !answers.TryGetValue(key, out set)) answers.TryGetValue(type, out set);
            if (set != null && set.fail) return Error(set.json);
            string name = request.GetString("userName");
            string[] account;
            switch (type)
            {
                case "DeviceAuthenticationRequest":
                    bool isNew = deviceUserId == null;
                    if (isNew) deviceUserId = NewUserId();
                    return SignIn(deviceUserId, null, isNew);
                case "AuthenticationRequest":
                    if (name == null || !accounts.TryGetValue(name, out account) || account[0] != request.GetString("password"))
                        return Error("{\"DETAILS\":\"UNRECOGNISED\"}");
                    return SignIn(account[2], account[1], false);
                case "RegistrationRequest":
                    if (accounts.ContainsKey(name)) return Error("{\"USERNAME\":\"TAKEN\"}");
                    account = accounts[name] = new[] { request.GetString("password"), request.GetString("displayName"), NewUserId() };
                    return SignIn(account[2], account[1], true);
            }
            // Any other request type gets the set reply or an empty success, and no state is kept
            // from it, so a later reply never reflects what an earlier request changed, unlike the
            // real service.
            return set != null ? GSData.Parse(set.json) : new GSData();
        }

        static string NewUserId() { return "user" + (++users); }

        static GSData Error(string json)
        {
            return new GSData(new Dictionary<string, object> { { "error", GSData.ParseValue(json) } });
        }

        static GSData SignIn(string userId, string displayName, bool newPlayer)
        {
            UserId = userId;
            var body = new Dictionary<string, object> { { "userId", userId }, { "newPlayer", newPlayer } };
            if (displayName != null) body["displayName"] = displayName;
            return new GSData(body);
        }
    }
}
