/*
 * Holds fixed, non-localised text and a numeric version value as public static readonly fields,
 * covering unit labels, object and ally names, XP captions and popup titles with their messages.
 */
using System;

namespace TalnoNo
{
    public static class Resources  // for text that doesn't need to be localised
    {
        /// <summary>
        /// TelemetryManager.Send turns this float into text, swaps any comma for a dot and sends it
        /// as the version query value.
        /// </summary>
        public static readonly float version = 1.953f;
        public static readonly String gameTitle = "Atom Zombie Smasher";

        public static readonly string landmine = "Landmines";

        //strings relating to units
        public static readonly String UNIT_SECONDS = "sec";

        //strings referencing Objects
        public static readonly String nectarName = "Zed Bait";
        public static readonly String barricadeName = "Barricade";
        public static readonly String dynamiteName = "Dynamite";
        public static readonly String bombName = "Artillery";
        public static readonly String sniperName = "Snipers";
        public static readonly String bombReload = "Reload";
        /// <summary>
        /// Uppercase, unlike the other object labels.
        /// </summary>
        public static readonly String doneName = "DONE";

        //strings referencing Enemies
        public static readonly string heliAuto = "Auto Pickup";
        public static readonly string infantryName = "Infantry";
        public static readonly string heliName = "Evac Heli";

        //strings referencing Allies
        public static readonly String engineeringZeppelin = "Engineering Zeppelin";
        public static readonly String assaultZeppelin = "Combat Zeppelin";

        //strings referencing XP Type
        public static readonly String xpGeneric = "XP earned";
        /// <summary>
        /// Variants of xpGeneric that name the source of the XP.
        /// </summary>
        public static readonly String xpKills = "XP earned (kills)";
        public static readonly String xpRescues = "XP earned (rescues)";

        //Error messages
        public static readonly String occupied1 = "Space is";
        /// <summary>
        /// Second half of the message that occupied1 starts; the two halves are kept as separate
        /// strings.
        /// </summary>
        public static readonly String occupied2 = "occupied";

        //Network problem popup
        public static readonly String networkproblemtitle = "NETWORK PROBLEM";
        /// <summary>
        /// As with the other popup pairs below, the title is uppercase and the body text is a full
        /// sentence.
        /// </summary>
        public static readonly String networkproblemtext = "There was a problem accessing your network connection.";

        //No mod selected popup
        public static readonly String nomodselecttitle = "NO MOD SELECTED";
        public static readonly String nomodselecttext = "Left-click on a mod to select it.";

        //Permadeath popup
        public static readonly String permatitle = "PERMADEATH";
        public static readonly String permatext = "Permadeath mode is active. Mission restart not allowed.";

        //external links
        public static readonly String VolcanicsSite = "http://itunes.apple.com/us/album/girls-girls-girls/id348417796";
        public static readonly String BennySite = "http://musician.example/band";
        public static readonly String TeltavelSite = "http://studio.example";
    }
}
