// Stands in for Unity's social API (UnityEngine.Social, UnityEngine.SocialPlatforms): a local platform whose
// player always signs in and which keeps the reported scores per board. Play Games replaces it on Activate.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        private static ISocialPlatform active;

        static Social()
        {
            Engine.Resetting += () => active = null;
        }

        /// <summary>The platform in use: a fresh local one until another is set.</summary>
        public static ISocialPlatform Active
        {
            get { return active ?? (active = new Local()); }
            set { active = value; }
        }

        public static ILocalUser localUser { get { return Active.localUser; } }

        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string userName { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
    }

    /// <summary>Records each call as "&lt;Sdk&gt;: ..." (Sdk is "Social" here).</summary>
    public class Local : ISocialPlatform
    {
        private readonly LocalUser user;

        /// <summary>Reported scores per board, in order.</summary>
        public Dictionary<string, List<long>> Scores = new Dictionary<string, List<long>>();

        public Local() { user = new LocalUser(this); }

        protected virtual string Sdk { get { return "Social"; } }

        public ILocalUser localUser { get { return user; } }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Engine.Record(Sdk + ": ReportScore " + score + " to " + board);
            if (!Scores.ContainsKey(board))
                Scores[board] = new List<long>();
            Scores[board].Add(score);
            if (callback != null)
                callback(true);
        }

        private class LocalUser : ILocalUser
        {
            private readonly Local platform;

            public LocalUser(Local platform) { this.platform = platform; }

            public string userName { get; private set; } = "";

            public void Authenticate(Action<bool> callback)
            {
                userName = "Local Player";
                Engine.Record(platform.Sdk + ": Authenticate -> " + userName);
                if (callback != null)
                    callback(true);
            }
        }
    }
}
