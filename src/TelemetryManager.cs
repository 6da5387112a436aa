/*
 * Reports play events to a web endpoint as query-string key=value pairs. Each public method
 * formats its event data and passes it to Send. Send returns false when telemetry is off, when no
 * network is available or when building the request throws. Otherwise it starts an asynchronous
 * download and returns true without waiting for the response.
 */
using System;
using System.Net;
using System.ComponentModel;

namespace TalnoNo
{
    public static class TelemetryManager
    {
        public static bool Playtime()
        {
            Int32 totalSeconds = (Int32)Constants.worldTimer;
            // Only whole seconds are sent: 3725 seconds becomes the text 01:02:05.
            TimeSpan span = new TimeSpan(0, 0, totalSeconds);
            return Send("playtime", span.ToString());
        }

        public static bool Newgame(Int32 amount, bool isMod, bool[] modifiers)
        {
            String outStr = String.Format("newgame_points={0}&newgame_mod={1}", amount, isMod ? 1 : 0);
            Int32 numModifiers = Enum.GetValues(typeof(CampaignModifier)).Length;
            bool hasAMod = false;
            // Modifier flags are sent as the indices that are set to true, so flags true, false,
            // true give &newgame_flags=0,2 once the trailing comma is trimmed. modifiers must have
            // at least as many entries as CampaignModifier has values.
            for (int i = 0; i < numModifiers; i++)
            {
                if (modifiers[i])
                {
                    if (!hasAMod)
                    {
                        hasAMod = true;
                        outStr += "&newgame_flags=";
                    }
                    outStr += i + ",";
                }
            }
            outStr = outStr.TrimEnd(',');
            return Send(outStr);
        }

        public static bool Endgame(Int32 months, Int32 humscore, Int32 zedscore)
        {
            // A human score of 120 against a zed score of 80 sends a delta of 40.
            Int32 delta = humscore - zedscore;
            String outStr = String.Format("endgame_missions={0}&endgame_humscore={1}&endgame_zedscore={2}&endgame_delta={3}",
                months, humscore, zedscore, delta);
            return Send(outStr);
        }

        public static bool Init()
        {
            return Send("init", "-1");
        }

        public static bool Generic(String keyname)
        {
            return Send(keyname, "1");
        }

        private static bool Send(String key, String value)
        {
            return Send(String.Format("{0}={1}", key, value));
        }

        private static bool Send(String data)
        {
            if (!Constants.telemetry)
                return false;

            if (!Helpers.IsNetworkAvailable())
            {
                return false;
            }

            try
            {
                String URL = "http://studio.example/atomzombiesmasher/telemetry.php";
                Int32 full = 1;
                Int32 platform = 1;

                String strVersion = Resources.version.ToString();
                // Some cultures format the float with a decimal comma, which is turned into a dot
                // here.
                strVersion = strVersion.Replace(",", "."); //ugh, europe
                // The version, full and platform values come first, followed by the event's own
                // pairs.
                URL = String.Format("{0}?version={1}&full={2}&platform={3}&{4}", URL, strVersion, full, platform, data);

                WebClient client = new WebClient();
                client.DownloadStringAsync(new Uri(URL));
                client.DownloadStringCompleted += new DownloadStringCompletedEventHandler(TelemetryDone);
                return true;
            }
            catch
            {
            }

            return false;
        }

        private static void TelemetryDone(object sender, DownloadStringCompletedEventArgs e)
        {
        }

        private static void client_SendCompleted(object sender, AsyncCompletedEventArgs e)
        {
        }
    }
}
