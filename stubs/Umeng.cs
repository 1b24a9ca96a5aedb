// Stand-in for the Umeng analytics plug-in: keeps and prints the start, sends nothing.
using System;

namespace Umeng
{
    public static class Analytics
    {
        public static string appKey, channelId;

        public static void StartWithAppKeyAndChannelId(string appKey, string channelId)
        {
            Analytics.appKey = appKey;
            Analytics.channelId = channelId;
            Console.WriteLine("Analytics: started for channel " + channelId);
        }
    }
}
