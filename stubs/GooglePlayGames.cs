// Stand-in for Google Play Games (GooglePlayGames), a sign-in service that can't be had here:
// sign-in always answers no.
using System;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static bool DebugLogEnabled;
        public static PlayGamesPlatform Instance { get; private set; }

        public static void Activate() { }

        public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration configuration)
        {
            Instance = new PlayGamesPlatform();
        }

        public void Authenticate(Action<bool> callback)
        {
            callback(false);
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}
