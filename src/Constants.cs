/*
 * Holds the game's tuning values as static fields in two groups: values fixed by their
 * initializers, and a larger set that InitializeVariables fills from a mod's manifest, each with a
 * built-in default. GetManifestDictionary reads the named mod's manifest into one shared
 * key-to-text table. The GetData overloads and GetModColor look keys up in that table through
 * GetGenericData, which loads the table for loadedModName the first time it finds it null. A key
 * that is absent, or whose text cannot be converted, yields its default, so bad manifest text does
 * not stop initialization. To switch mods, call GetManifestDictionary with the new name before
 * InitializeVariables, because the lazy load only happens while the table is still null.
 */
using System;
using System.Collections.Generic;
using SFML.Graphics;

namespace TalnoNo
{
	/// <summary>
	/// Static only. Fields declared with initializers near the top keep those values. Fields
	/// declared after GetModColor hold zero, null or default colors until InitializeVariables runs.
	/// </summary>
	public static class Constants
	{
		/// <summary>
		/// Eleven display names in a fixed order. The array is public and not readonly, so other
		/// code can replace the array or any of its entries.
		/// </summary>
		public static string[] CAMPAIGNMODIFIERNAMES = new string[]
		{
			"Fully Stocked",
			"Hardcore",
			"Casual",
			"Party Wagon",
			"Llama Pile",
			"Triplets",
			"Permadeath",
			"Alt. Spawning",
			"No Quarter",
			"Combatant",
			"Chooser"
		};

		/// <summary>
		/// These flags, the volume modifier and the mod name and path are plain mutable statics.
		/// InitializeVariables never assigns them, and no manifest key reaches them.
		/// </summary>
		public static bool CASCADE_OUTBREAKS = false;
		public static bool soundEnabled = true;
		public static bool joystickEnabled = true;
		public static bool telemetry = true;
		public static bool doSocial = true;
		/// <summary>
		/// GetGenericData loads this mod's manifest only while the table is null. Changing this
		/// name later does not reload a table that already exists.
		/// </summary>
		public static string loadedModName;
		public static string loadedModPath;

		/// <summary>
		/// From here to UI_DISABLEDBUTTONCOLOR every value comes from an initializer alone and no
		/// manifest key is read for it, so a mod cannot change these.
		/// </summary>
		public static readonly int MAXTUTORIALS = 32;
		public static readonly int MAXUPGRADES = 32;
		public static readonly int MAXMODIFIERS = 64;
		public static readonly int MAXMILESTONES = 64;
		public static readonly float DOUBLECLICKTIMER = 0.35f; // This is a maximum interval in seconds between two click events before being considered a double click.
		public static readonly int MAXPLAYERS = 3;
		public static readonly int PHOTOWIDTH = 552;
		public static readonly int PHOTOHEIGHT = 296;
		public static readonly float FANFARE_FADETIME = 0.5f;
		public static readonly float FANFARE_IDLETIME = 7f;
		public static readonly int CONTROLMARGIN = 32;
		public static readonly int MAXMODSTRINGLENGTH = 40;

		public static readonly int GAME_OUTBREAKFREQUENCY = 2; // The frequency that massive outbreaks will occur. Lower is more often.
		public static readonly int GAME_HOMEPOPULATION = 300; // The starting population for the home city.
		public static readonly int GAME_ARTYCOST = 300;
		/// <summary>
		/// Written as a product; the stored value is 4096.
		/// </summary>
		public static readonly int GAME_ARTYRANGE = 64 * 64;
		public static readonly int GAME_EMINENTDOMAINPOPULATION = 400;

		public static readonly int GAME_POPULATIONMIN = 200;
		public static readonly int GAME_POPULATIONMAX = 390;

		public static readonly float ZEPMOVETIME = 0.9f;
		public static readonly float ZEPWAITTIME = 0.1f;

		public static readonly float FONTSIZE_TINY = 0.51f;

		/// <summary>
		/// Unlike the colors around it, this one is not readonly, so it can be reassigned at run
		/// time.
		/// </summary>
		public static SFML.Graphics.Color INSUFFICIENTCOSTCOLOR = new SFML.Graphics.Color(255, 64, 64);
		public static readonly SFML.Graphics.Color BUILDCOLOR = new SFML.Graphics.Color(185, 180, 118);
		public static readonly SFML.Graphics.Color MERCSCOLOR = new SFML.Graphics.Color(255, 100, 0);
		public static readonly SFML.Graphics.Color SUPPLYCOLOR  = new SFML.Graphics.Color(200, 40, 40);
		public static readonly SFML.Graphics.Color DONECOLORHOVER = new SFML.Graphics.Color(255, 0, 0);

		public static readonly SFML.Graphics.Color ACTIONBUTTONCOLOR = new SFML.Graphics.Color(255, 210, 55);

		public static readonly int MAXDECALS = 8192;
		public static readonly int ACTIONBUTTONGAP = 52;

		public static readonly int GAME_REFUGEE_RECYCLE_PAYMENT = 50;

		public static readonly SFML.Graphics.Color GOODIECOLOR = new SFML.Graphics.Color(50, 220, 70);

		public static readonly int GAME_SCIENTISTS_MAXRESCUE = 10;
		public static readonly int GAME_SCIENTISTS_PER_CIVS = 10;

		public static readonly int GAME_RESEARCHLAB_SCIENTISTCOST = 10;

		public static readonly float GAME_RESEARCH_MAPCUTOFFPOINT = 0.6f;
		public static readonly float GAME_RESEARCH_MAXFACTOR = 3;
		public static readonly float GAME_RESEARCH_MIDFACTOR = 0.4f;
		public static readonly float GAME_RESEARCH_MINFACTOR = 0.1f;

		public static readonly float PANTIME = 0.2f;

		public static readonly int MAXPERSONSPERTILE = 256;

		public static readonly int GAME_GOODIEAMOUNT_SNIPERS = 5;
		public static readonly int GAME_GOODIEAMOUNT_INFANTRY = 4;
		public static readonly int GAME_GOODIEAMOUNT_LANDMINES = 7;

		public static readonly SFML.Graphics.Color UI_DISABLEDBUTTONCOLOR = new SFML.Graphics.Color(56, 56, 56);

		public static float systemVolumeModifier = 1f;

		/// <summary>
		/// Shared table of manifest keys to values for the loaded mod. It stays null until a
		/// manifest with content is read. Values are stored as strings typed as object and are
		/// converted only when a GetData overload reads them. Keys use the default comparer, so
		/// they are case-sensitive: "tilesize" does not match TILESIZE.
		/// </summary>
		static Dictionary<string, object> manifestDictionary;

		/// <summary>
		/// Rebuilds the table from the named mod's manifest and returns true only when at least one
		/// key was stored. The path is the mod folder from StorageManager.GetModFullPath combined
		/// with StorageManager.MODFILE. A null or empty name clears any existing table and returns
		/// false without building a path.
		/// </summary>
		public static bool GetManifestDictionary(string modName)
		{
			// When Helpers.isDemo is set the given name is discarded, so no manifest is read and
			// every later lookup returns its default.
			if(Helpers.isDemo)
			{
				modName = string.Empty;
			}
			if(string.IsNullOrEmpty(modName))
			{
				// The table is cleared rather than set to null, so it stays non-null.
				// GetGenericData then does not retry the load, and the empty table makes every
				// lookup fall through to its default.
				if(manifestDictionary != null)
				{
					manifestDictionary.Clear();
				}
				return false;
			}

			string manifestPath = System.IO.Path.Combine(StorageManager.GetModFullPath(modName), StorageManager.MODFILE);
			// If reading throws, the exception leaves this method. Lookups made through the
			// GetData overloads catch it and use their defaults.
			string contents = Helpers.io.GetFileContents(manifestPath);
			// A missing or empty file empties the table, so no other mod's entries stay. If the
			// table is still null, every later lookup calls this method again and rereads the file.
			if(string.IsNullOrEmpty(contents))
			{
				if(manifestDictionary != null)
				{
					manifestDictionary.Clear();
				}
				return false;
			}

			contents = Helpers.io.RemoveEmptyLines(contents);

			// Both CRLF and LF line endings are accepted. CRLF is listed first so a Windows line
			// break is consumed whole instead of leaving a stray carriage return. Empty entries
			// are dropped here as well.
			string[] lines = contents.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);

			// Each line is trimmed first, so indented keys still parse and the comment check below
			// sees the trimmed text.
			for(int h = 0; h < lines.Length; ++h)
			{
				lines[h] = lines[h].Trim();
				// A line containing two slashes anywhere is blanked whole, not cut at the slashes.
				// For example, "ZOOMSTEP 0.6 // faster" is dropped entirely and ZOOMSTEP keeps its
				// default of 0.5.
				bool hasComment = lines[h].Contains("//");
				if(hasComment)
				{
					lines[h] = string.Empty;
				}
			}

			// A new table replaces the old one before parsing. Once a manifest with content has
			// been read, the table is non-null even if no line yields a key, so GetGenericData
			// will not reread it.
			manifestDictionary = new Dictionary<string, object>();
			for(int h = 0; h < lines.Length; ++h)
			{
				if(!string.IsNullOrEmpty(lines[h]))
				{
					// Tokens are split on spaces and tabs with empty tokens removed, so a run of
					// whitespace acts as one separator. A line with only one token, such as a bare
					// key, has no value and is skipped.
					string[] parts = lines[h].Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
					if(parts.Length >= 2)
					{
						for(int i = 0; i < parts.Length; ++i)
						{
							parts[i] = parts[i].Trim();
						}

						// Every token after the key is rejoined with single spaces. For example,
						// "HELI_NAME  Big   Bird" stores "Big Bird", so the spacing inside a value
						// is normalized.
						string toAdd = string.Empty;
						for(int j = 1; j < parts.Length; ++j)
						{
							toAdd += parts[j] + " ";
						}
						toAdd = toAdd.Trim();

						// On a duplicate key the first occurrence wins and later ones are only
						// reported.
						if(manifestDictionary.ContainsKey(parts[0]))
						{
							// Any exception raised while posting the report is swallowed by the
							// empty catch, so parsing continues with the next line.
							try
							{
								Assets.screenManager.console.AddMessage(string.Format("Mod {0} contains duplicate parameter: {1}", modName, parts[0]));
							}
							catch
							{
							}
						}
						else
						{
							// The value is kept as text; each GetData overload converts it on
							// every lookup, not here.
							manifestDictionary.Add(parts[0], toAdd);
						}
					}
				}
			}

			// A manifest holding only comments or single-token lines returns false here but leaves
			// an empty, non-null table behind.
			if(manifestDictionary.Count > 0)
			{
				return true;
			}

			return false;
		}
		/// <summary>
		/// Converts the stored text with Convert.ToInt32 under the current culture. Text that is
		/// not a whole number, such as "1.5", or that overflows an int throws inside the try, and
		/// the default is returned. When the key is absent, the boxed default itself comes back and
		/// converts unchanged.
		/// </summary>
		static int GetData(int defaultValue, string key)
		{
			try
			{
				return Convert.ToInt32(GetGenericData(defaultValue, key));
			}
			catch
			{
			}

			return defaultValue;
		}

		/// <summary>
		/// Parses with the invariant culture, so "0.75" reads as 0.75 whatever the machine's locale
		/// is. Text that cannot be parsed as a number falls back to the default.
		/// </summary>
		static float GetData(float defaultValue, string key)
		{
			try
			{
				return Convert.ToSingle(GetGenericData(defaultValue, key), System.Globalization.CultureInfo.InvariantCulture);
			}
			catch
			{
			}

			return defaultValue;
		}

		/// <summary>
		/// The stored value is already text, so it returns as the manifest wrote it, with its words
		/// rejoined by single spaces. The try here mainly guards the lazy manifest load inside
		/// GetGenericData.
		/// </summary>
		static string GetData(string defaultValue, string key)
		{
			try
			{
				return Convert.ToString(GetGenericData(defaultValue, key));
			}
			catch
			{
			}

			return defaultValue;
		}

		/// <summary>
		/// Returns the raw table entry for the key, or the given default. While the table is null
		/// it first asks GetManifestDictionary to load loadedModName. If the table is still null
		/// afterwards, for example with no mod name or in demo mode, the load is attempted again on
		/// the next call. An empty table returns the default without a lookup.
		/// </summary>
		static object GetGenericData(object defaultValue, string key)
		{
			if(manifestDictionary == null)
			{
				GetManifestDictionary(loadedModName);
			}

			if(manifestDictionary != null && manifestDictionary.Count > 0)
			{
				try
				{
					object val;
					// A null key would throw here; the catch turns that into the default.
					if(manifestDictionary.TryGetValue(key, out val))
					{
						return val;
					}
				}
				catch
				{
				}
			}

			return defaultValue;
		}

		/// <summary>
		/// Assigns every manifest-driven field in one pass, each through GetData(default, key) or
		/// GetModColor. It reads whatever table is current, so load the wanted mod first; run
		/// before any mod is loaded, every field takes its default. Each array is newly allocated
		/// on every call, so a reference kept from an earlier call still points at the old values.
		/// </summary>
		public static void InitializeVariables()
		{
			DEFAULTVICTORYPOINTS = GetData(6000, "DEFAULTVICTORYPOINTS");
			VICTORYPOINTS_SHORT = GetData(2000, "VICTORYPOINTS_SHORT");
			VICTORYPOINTS_LONG = GetData(20000, "VICTORYPOINTS_LONG");

			GOLDMEDALTHRESHOLD = GetData(60, "GOLDMEDALTHRESHOLD");
			SILVERMEDALTHRESHOLD = GetData(30, "SILVERMEDALTHRESHOLD");
			ASSAULTGOLDTIME = GetData(20, "ASSAULTGOLDTIME");
			ASSAULTSILVERTIME = GetData(40, "ASSAULTSILVERTIME");

			START_YEAR = GetData(1961, "START_YEAR");
			DAYTIME_SECONDS = GetData(60, "DAYTIME_SECONDS");
			NIGHTTIME_SECONDS = GetData(60, "NIGHTTIME_SECONDS");

			// The float overload is chosen because the defaults are float literals. A manifest
			// value such as "1.25" is accepted here, although the same text would fall back to the
			// default on an int key.
			DAYTIME_MODIFIER_CASUAL = GetData(1.5f, "DAYTIME_MODIFIER_CASUAL");
			DAYTIME_MODIFIER_HARDCORE = GetData(0.75f, "DAYTIME_MODIFIER_HARDCORE");

			// The camera distances default to negative numbers. Int conversion accepts a leading
			// minus sign, so a manifest can write "-3000".
			CAM_GEOMAXCAMDIST = GetData(-4000, "CAM_GEOMAXCAMDIST");
			CAM_GEOMINCAMDIST = GetData(-2000, "CAM_GEOMINCAMDIST");
			CAM_CITYMAXCAMDIST = GetData(-2000, "CAM_CITYMAXCAMDIST");
			CAM_CITYMINCAMDIST = GetData(-1000, "CAM_CITYMINCAMDIST");

			PARTYWAGON_MERCS = GetData(5, "PARTYWAGON_MERCS");
			HUMAN_TERRITORYSCORE = GetData(20, "HUMAN_TERRITORYSCORE");

			GAME_MAXSPAWNERS_PERSIDE = GetData(3, "GAME_MAXSPAWNERS_PERSIDE");
			GAME_ASSAULTSCIENTISTREWARD = GetData(35, "GAME_ASSAULTSCIENTISTREWARD");
			GAME_ASSAULT_VP_REWARD = GetData(100, "GAME_ASSAULT_VP_REWARD");

			// Seven entries: ZEDPEDIA_ENTRY1 to ENTRY7 land at indexes 0 to 6. They are read as
			// strings, so any text is accepted, and an absent key keeps the built-in name.
			ZEDPEDIA_UNLOCKS = new string[]
			{
				GetData("evacheli", "ZEDPEDIA_ENTRY1"),
				GetData("zeppelin", "ZEDPEDIA_ENTRY2"),
				GetData("zedautopsy", "ZEDPEDIA_ENTRY3"),
				GetData("his_lewis", "ZEDPEDIA_ENTRY4"),
				GetData("his_eighteen", "ZEDPEDIA_ENTRY5"),
				GetData("his_hyperborea", "ZEDPEDIA_ENTRY6"),
				GetData("his_arouet", "ZEDPEDIA_ENTRY7"),
			};

			// Index 0 is a fixed 0 that no key can change, and SCIPOP_LVLn lands at index n. For
			// example, SCIENTISTAMOUNTS[2] is SCIPOP_LVL2, default 5. Levels 4 to 10 default to 0.
			SCIENTISTAMOUNTS = new int[]
			{
				0,
				GetData(1, "SCIPOP_LVL1"),
				GetData(5, "SCIPOP_LVL2"),
				GetData(10, "SCIPOP_LVL3"),
				GetData(0, "SCIPOP_LVL4"),
				GetData(0, "SCIPOP_LVL5"),
				GetData(0, "SCIPOP_LVL6"),
				GetData(0, "SCIPOP_LVL7"),
				GetData(0, "SCIPOP_LVL8"),
				GetData(0, "SCIPOP_LVL9"),
				GetData(0, "SCIPOP_LVL10"),
			};

			// Same layout as SCIENTISTAMOUNTS: index 0 is a fixed 100, and CITYPOP_LVLn sits at
			// index n. For example, CITYPOPULATIONS[3] defaults to 350.
			CITYPOPULATIONS = new int[]
			{
				100,
				GetData(125, "CITYPOP_LVL1"),
				GetData(250, "CITYPOP_LVL2"),
				GetData(350, "CITYPOP_LVL3"),
				GetData(0, "CITYPOP_LVL4"),
				GetData(0, "CITYPOP_LVL5"),
				GetData(0, "CITYPOP_LVL6"),
				GetData(0, "CITYPOP_LVL7"),
				GetData(0, "CITYPOP_LVL8"),
				GetData(0, "CITYPOP_LVL9"),
				GetData(0, "CITYPOP_LVL10"),
			};
			GAME_CITYPOPULATIONCLAMP = GetData(350, "GAME_CITYPOPULATIONCLAMP");

			// Seven capacities, with UPG_HELICARRY_1 to _7 at indexes 0 to 6, so the key suffix is
			// the index plus 1.
			HELICARRYCAPACITIES = new int[]
			{
				GetData(30, "UPG_HELICARRY_1"),
				GetData(40, "UPG_HELICARRY_2"),
				GetData(45, "UPG_HELICARRY_3"),
				GetData(50, "UPG_HELICARRY_4"),
				GetData(55, "UPG_HELICARRY_5"),
				GetData(60, "UPG_HELICARRY_6"),
				GetData(65, "UPG_HELICARRY_7"),
			};

			// Seven entries, the same length as HELICARRYCAPACITIES. Index 0 is a fixed 0, and
			// UPG_HELICARRY_COST_n sits at index n-1, so HELICARRYCOSTS[1] is the _COST_2 key with
			// default 25. Every ...COSTS array below follows this pattern, a fixed 0 followed by
			// keys starting at _2, and each has the same length as its ...AMOUNTS partner.
			HELICARRYCOSTS = new int[]
			{
				0,
				GetData(25, "UPG_HELICARRY_COST_2"),
				GetData(30, "UPG_HELICARRY_COST_3"),
				GetData(35, "UPG_HELICARRY_COST_4"),
				GetData(40, "UPG_HELICARRY_COST_5"),
				GetData(45, "UPG_HELICARRY_COST_6"),
				GetData(50, "UPG_HELICARRY_COST_7"),
			};
			

			// Eleven thresholds, XP_LVL02 to XP_LVL12. Index i holds the key for level i+2, so
			// LEVELMILESTONES[0] is XP_LVL02 with default 125. From 250 onward the defaults double
			// at each index, reaching 128000 at index 10.
			LEVELMILESTONES = new int[]
			{
				GetData(125, "XP_LVL02"),
				GetData(250, "XP_LVL03"),
				GetData(500, "XP_LVL04"),
				GetData(1000, "XP_LVL05"),
				GetData(2000, "XP_LVL06"),
				GetData(4000, "XP_LVL07"),
				GetData(8000, "XP_LVL08"),
				GetData(16000, "XP_LVL09"),
				GetData(32000, "XP_LVL10"),
				GetData(64000, "XP_LVL11"),
				GetData(128000, "XP_LVL12")
			};

			GAME_MAXZOMBIELEVEL = GetData(4, "GAME_MAXZOMBIELEVEL");

			GAME_EXPLOSIVEBUILDING_RADIUS = GetData(7, "GAME_EXPLOSIVEBUILDING_RADIUS");
			GAME_EXPLOSIVEBUILDING_DAMAGE = GetData(150, "GAME_EXPLOSIVEBUILDING_DAMAGE");
			GAME_EXPLOSIVEBUILDING_MIN = GetData(1, "GAME_EXPLOSIVEBUILDING_MIN");
			GAME_EXPLOSIVEBUILDING_MAX = GetData(5, "GAME_EXPLOSIVEBUILDING_MAX");

			GAME_HELI_GATHERRADIUS = GetData(10, "GAME_HELI_GATHERRADIUS");

			// Twelve entries, January at index 0 through December at index 11. The defaults peak
			// at 3 from May to October.
			GAME_NEWOUTBREAKAMOUNTS = new int[]
			{
				GetData(2, "GAME_NEWOUTBREAKAMOUNT_JAN"),
				GetData(2, "GAME_NEWOUTBREAKAMOUNT_FEB"),
				GetData(2, "GAME_NEWOUTBREAKAMOUNT_MAR"),
				GetData(2, "GAME_NEWOUTBREAKAMOUNT_APR"),
				GetData(3, "GAME_NEWOUTBREAKAMOUNT_MAY"),
				GetData(3, "GAME_NEWOUTBREAKAMOUNT_JUN"),
				GetData(3, "GAME_NEWOUTBREAKAMOUNT_JUL"),
				GetData(3, "GAME_NEWOUTBREAKAMOUNT_AUG"),
				GetData(3, "GAME_NEWOUTBREAKAMOUNT_SEP"),
				GetData(3, "GAME_NEWOUTBREAKAMOUNT_OCT"),
				GetData(2, "GAME_NEWOUTBREAKAMOUNT_NOV"),
				GetData(1, "GAME_NEWOUTBREAKAMOUNT_DEC"),
			};

			GAME_BARRAGEGAP = GetData(0.8f, "GAME_BARRAGEGAP");
			GAME_SIGNATURETIME = GetData(0.4f, "GAME_SIGNATURETIME");

			GAME_BLD_MINHEALTH = GetData(10, "GAME_BLD_MINHEALTH");
			GAME_BLD_MAXHEALTH = GetData(70, "GAME_BLD_MAXHEALTH");

			GAME_CITYMAXWIDTH = GetData(45, "GAME_CITYMAXWIDTH");
			GAME_CITYMINWIDTH = GetData(33, "GAME_CITYMINWIDTH");
			GAME_CITYMAXHEIGHT = GetData(30, "GAME_CITYMAXHEIGHT");
			GAME_CITYMINHEIGHT = GetData(26, "GAME_CITYMINHEIGHT");

			GAME_DISPLAYBOMB_FALLTIME = GetData(2.0f, "GAME_DISPLAYBOMB_FALLTIME");

			UI_TOOLTIP1_Y = GetData(95, "UI_TOOLTIP1_Y");
			UI_TOOLTIP2_Y = GetData(135, "UI_TOOLTIP2_Y");
			UI_TOOLTIP3_Y = GetData(58, "UI_TOOLTIP3_Y");

			HOVERTOLERANCE = GetData(1000, "HOVERTOLERANCE");

			BARHEIGHT = GetData(55, "BARHEIGHT");
			SUPPLYBAR_HEIGHT = GetData(30, "SUPPLYBAR_HEIGHT");

			MINBUILDINGSIZE = GetData(2, "MINBUILDINGSIZE");
			MAXBUILDINGSIZE = GetData(5, "MAXBUILDINGSIZE");
			MAXBUILDINGHEIGHT = GetData(100, "MAXBUILDINGHEIGHT");
			MINBUILDINGHEIGHT = GetData(10, "MINBUILDINGHEIGHT");
			ZOOMSTEP = GetData(0.5f, "ZOOMSTEP");
			ZOOMTIME = GetData(0.08f, "ZOOMTIME");

			PERSONHEIGHT = GetData(14, "PERSONHEIGHT");
			PERSONWIDTH = GetData(10, "PERSONWIDTH");
			ZOMBIEWIDTH = GetData(16, "ZOMBIEWIDTH");

			SUPERZOMBIEWIDTH = GetData(48, "SUPERZOMBIEWIDTH");
			SUPERZOMBIEHEIGHT = GetData(96, "SUPERZOMBIEHEIGHT");

			// Speeds go through the float overload, so fractional manifest values such as "1.7"
			// are accepted.
			HUMANSPEED = GetData(7.0f, "HUMANSPEED");
			HUMANEVACUATIONSPEED = GetData(1.6f, "HUMANEVACUATIONSPEED");
			HUMANPANICSPEED = GetData(1.2f, "HUMANPANICSPEED");
			ZOMBIESPEED = GetData(1.55f, "ZOMBIESPEED");
			ZOMBIESPEED_CASUAL_MODIFIER = GetData(1.0f, "ZOMBIESPEED_CASUAL_MODIFIER");
			// The hardcore default is negative, -0.5, and the float parse accepts a minus sign.
			ZOMBIESPEED_HARDCORE_MODIFIER = GetData(-0.5f, "ZOMBIESPEED_HARDCORE_MODIFIER");

			MS_RESEARCH = GetData(700, "MS_RESEARCH");
			MS_CATBIRD = GetData(1200, "MS_CATBIRD");
			MS_ELEPHANTBIRD = GetData(2000, "MS_ELEPHANTBIRD");
			MS_CABIN = GetData(3500, "MS_CABIN");
			MS_LLAMABOMB = GetData(2600, "MS_LLAMABOMB");
			MS_SUPERZOMBIES = GetData(2500, "MS_SUPERZOMBIES");
			MS_EXPLOSIVEBUILDINGS = GetData(1500, "MS_EXPLOSIVEBUILDINGS");
			MS_BIGOUTBREAKS = GetData(500, "MS_BIGOUTBREAKS");
			MS_LLAMAPURCHASEABLE = GetData(-1, "MS_LLAMAPURCHASEABLE");

			MS_RESEARCH_Z = GetData(-1, "MS_RESEARCH_Z");
			MS_CATBIRD_Z = GetData(-1, "MS_CATBIRD_Z");
			MS_ELEPHANTBIRD_Z = GetData(-1, "MS_ELEPHANTBIRD_Z");
			MS_LLAMABOMB_Z = GetData(-1, "MS_LLAMABOMB_Z");
			MS_CABIN_Z = GetData(-1, "MS_CABIN_Z");
			MS_LLAMAPURCHASEABLE_Z = GetData(-1, "MS_LLAMAPURCHASEABLE_Z");
			MS_BIGOUTBREAKS_H = GetData(-1, "MS_BIGOUTBREAKS_H");
			MS_EXPLOSIVEBUILDINGS_H = GetData(-1, "MS_EXPLOSIVEBUILDINGS_H");
			MS_SUPERZOMBIES_H = GetData(-1, "MS_SUPERZOMBIES_H");

			// Read as an int, so a fractional manifest value such as "64.5" fails conversion and
			// the default of 64 is kept.
			TILESIZE = GetData(64, "TILESIZE");

			MINPANDISTANCE = GetData(192, "MINPANDISTANCE");
			MAXPANDISTANCE = GetData(512, "MAXPANDISTANCE");

			MAXKEYBOARDPANDISTANCE = GetData(700, "MAXKEYBOARDPANDISTANCE");
			MINKEYBOARDPANDISTANCE = GetData(1024, "MINKEYBOARDPANDISTANCE");

			// Each GetModColor call reads three keys built from the name: PAPERCOLOR_R,
			// PAPERCOLOR_G and PAPERCOLOR_B. A channel missing from the manifest keeps its own
			// default, so a manifest with only "PAPERCOLOR_R 255" yields (255, 195, 160).
			PAPERCOLOR = GetModColor(210, 195, 160, "PAPERCOLOR");
			NECTARCOLOR = GetModColor(0, 170, 255, "NECTARCOLOR");
			UICOLOR = GetModColor(255, 210, 0, "UICOLOR");
			UI_BUTTONIDLE = GetModColor(55, 75, 50, "UI_BUTTONIDLE");
			UI_BUTTONIDLEGLOW = GetModColor(95, 120, 90, "UI_BUTTONIDLEGLOW");
			ZOMBIECOLOR = GetModColor(255, 50, 255, "ZOMBIECOLOR");
			HUMANCOLOR = GetModColor(255, 230, 110, "HUMANCOLOR");
			BOMBCOLOR = GetModColor(255, 100, 0, "BOMBCOLOR");
			SNIPERCOLOR = GetModColor(0, 255, 255, "SNIPERCOLOR");
			MINECOLOR = GetModColor(120, 180, 255, "MINECOLOR");
			INFANTRYCOLOR = GetModColor(70, 220, 80, "INFANTRYCOLOR");
			HELICOLOR = GetModColor(255, 200, 40, "HELICOLOR");
			DONECOLOR = GetModColor(200, 40, 40, "DONECOLOR");
			RESEARCHCOLOR = GetModColor(70, 180, 255, "RESEARCHCOLOR");
			INFANTRYPATHCOLOR = GetModColor(120, 210, 145, "INFANTRYPATHCOLOR");
			INFANTRYVISIBILITYCOLOR = GetModColor(0, 255, 0, "INFANTRYVISIBILITYCOLOR");

			TIMESCALE_MIN = GetData(0.1f, "TIMESCALE_MIN");
			TIMESCALE_MAX = GetData(5.0f, "TIMESCALE_MAX");

			SUPERZOMBIECOLOR = GetModColor(255, 160, 255, "SUPERZOMBIECOLOR");
			SELECTIONCIRCLECOLOR = GetModColor(255, 255, 255, "SELECTIONCIRCLECOLOR");

			GEOBORDERCOLOR = GetModColor(200, 220, 200, "GEOBORDERCOLOR");
			GEOHUMANCOLOR = GetModColor(250, 230, 140, "GEOHUMANCOLOR");
			GEOZEPPELINCOLOR = GetModColor(255, 170, 0, "GEOZEPPELINCOLOR");
			GEOUNCLAIMEDCOLOR = GetModColor(230, 250, 230, "GEOUNCLAIMEDCOLOR");
			GEOERRORLINECOLOR = GetModColor(180, 0, 0, "GEOERRORLINECOLOR");

			HUMANBLOODCOLOR = GetModColor(70, 0, 0, "HUMANBLOODCOLOR");
			HUMANBLOODSPURTCOLOR = GetModColor(255, 30, 30, "HUMANBLOODSPURTCOLOR");

			ZOMBIEBLOODCOLOR = GetModColor(100, 150, 0, "ZOMBIEBLOODCOLOR");
			ZOMBIEBLOODSPURTCOLOR = GetModColor(130, 240, 0, "ZOMBIEBLOODSPURTCOLOR");

			TOOLTIPCOLOR = GetModColor(32, 96, 145, "TOOLTIPCOLOR");

			DYNAMITE_DMG = GetData(100, "DYNAMITE_DMG");
			DYNAMITE_GAPTIME = GetData(0.3f, "DYNAMITE_GAPTIME");
			DYNAMITE_INITIALTIME = GetData(0.3f, "DYNAMITE_INITIALTIME");

			GEO_MAXCITIES = GetData(40, "GEO_MAXCITIES");
			GEO_WIDTH = GetData(100, "GEO_WIDTH");
			GEO_HEIGHT = GetData(60, "GEO_HEIGHT");
			GEO_CITYBUFFER = GetData(3, "GEO_CITYBUFFER");
			GEO_BORDERBUFFER = GetData(6, "GEO_BORDERBUFFER");

			// Five entries, keyed INFANTRY_ACCURACY_0 to _4. Unlike most arrays here the keys
			// start at 0, so the key suffix equals the index.
			INFANTRY_ACCURACY = new float[]
			{
				GetData(0.4f, "INFANTRY_ACCURACY_0"),
				GetData(0.6f, "INFANTRY_ACCURACY_1"),
				GetData(0.8f, "INFANTRY_ACCURACY_2"),
				GetData(0.9f, "INFANTRY_ACCURACY_3"),
				GetData(1.0f, "INFANTRY_ACCURACY_4"),
			};

			// Eight entries keyed _0 to _7, with the suffix equal to the index.
			INFANTRY_SPEED = new float[]
			{
				GetData(1.0f, "INFANTRY_SPEED_0"),
				GetData(1.2f, "INFANTRY_SPEED_1"),
				GetData(1.4f, "INFANTRY_SPEED_2"),
				GetData(1.6f, "INFANTRY_SPEED_3"),
				GetData(1.8f, "INFANTRY_SPEED_4"),
				GetData(1.85f, "INFANTRY_SPEED_5"),
				GetData(1.9f, "INFANTRY_SPEED_6"),
				GetData(1.95f, "INFANTRY_SPEED_7"),
			};

			RESCUEAMOUNT_1 = GetData(10, "RESCUEAMOUNT_1");
			RESCUEAMOUNT_2 = GetData(20, "RESCUEAMOUNT_2");
			RESCUEAMOUNT_3 = GetData(30, "RESCUEAMOUNT_3");
			RESCUEAMOUNT_4 = GetData(40, "RESCUEAMOUNT_4");
			RESCUEAMOUNT_5 = GetData(50, "RESCUEAMOUNT_5");
			RESCUEAMOUNT_DEFAULT = GetData(60, "RESCUEAMOUNT_DEFAULT");

			GAME_OUTBREAK_POINTMOD = GetData(1.25f, "GAME_OUTBREAK_POINTMOD");

			GAME_CITYPARKS_MIN = GetData(2, "GAME_CITYPARKS_MIN");
			GAME_CITYPARKS_MAX = GetData(7, "GAME_CITYPARKS_MAX");

			GAME_ZOMBIETERRITORY_MULTIPLIER = GetData(10, "GAME_ZOMBIETERRITORY_MULTIPLIER");

			HELI_LANDEDTIME = GetData(8.5f, "HELI_LANDEDTIME");
			HELI_LOWERTIME = GetData(3.0f, "HELI_LOWERTIME");
			HELI_RAISETIME = GetData(2.0f, "HELI_RAISETIME");

			MERCS_MAX = GetData(4, "MERCS_MAX");
			MERCS_MAX_PLUS = GetData(5, "MERCS_MAX_PLUS");

			GAME_EXPLOSIVEBUILDING_HEALTHMOD = GetData(0.25f, "GAME_EXPLOSIVEBUILDING_HEALTHMOD");

			// Keys start at _1, so the suffix is the index plus 1. The defaults fall from 1 to 0.2
			// across the four entries.
			SPEEDBOOTAMOUNTS = new float[]
			{
				GetData(1f, "UPG_SPEEDBOOTS_1"),
				GetData(0.5f, "UPG_SPEEDBOOTS_2"),
				GetData(0.35f, "UPG_SPEEDBOOTS_3"),
				GetData(0.2f, "UPG_SPEEDBOOTS_4"),
			};

			SPEEDBOOTCOSTS = new int[]
			{
				0,
				GetData(15, "UPG_SPEEDBOOTS_COST_2"),
				GetData(20, "UPG_SPEEDBOOTS_COST_3"),
				GetData(25, "UPG_SPEEDBOOTS_COST_4"),
			};

			XPBONUSAMOUNTS = new float[]
			{
				GetData(1.0f, "UPG_XPBONUSAMOUNTS_1"),
				GetData(1.1f, "UPG_XPBONUSAMOUNTS_2"),
				GetData(1.15f, "UPG_XPBONUSAMOUNTS_3"),
				GetData(1.2f, "UPG_XPBONUSAMOUNTS_4"),
				GetData(1.25f, "UPG_XPBONUSAMOUNTS_5"),
			};

			XPBONUSCOSTS = new int[]
			{
				0,
				GetData(15, "UPG_XPBONUSCOSTS_2"),
				GetData(20, "UPG_XPBONUSCOSTS_3"),
				GetData(25, "UPG_XPBONUSCOSTS_4"),
				GetData(30, "UPG_XPBONUSCOSTS_5"),
			};

			LLAMA_UPG_AMOUNTS = new int[]
			{
				GetData(2, "UPG_LLAMAAMOUNT_1"),
				GetData(3, "UPG_LLAMAAMOUNT_2"),
				GetData(4, "UPG_LLAMAAMOUNT_3"),
			};

			LLAMA_UPG_COSTS = new int[]
			{
				0,
				GetData(10, "UPG_LLAMACOST_2"),
				GetData(25, "UPG_LLAMACOST_3"),
			};

			LLAMA_COST = GetData(20, "LLAMA_COST");

			BARRAGEAMOUNTS = new int[]
			{
				GetData(1, "UPG_BARRAGEAMOUNTS_1"),
				GetData(2, "UPG_BARRAGEAMOUNTS_2"),
				GetData(4, "UPG_BARRAGEAMOUNTS_3"),
				GetData(6, "UPG_BARRAGEAMOUNTS_4"),
				GetData(8, "UPG_BARRAGEAMOUNTS_5"),
			};

			BARRAGECOSTS = new int[]
			{
				0,
				GetData(15, "UPG_BARRAGECOST_2"),
				GetData(25, "UPG_BARRAGECOST_3"),
				GetData(30, "UPG_BARRAGECOST_4"),
				GetData(35, "UPG_BARRAGECOST_5"),
			};

			ELEPHANTBIRDAMOUNTS = new int[]
			{
				GetData(3, "UPG_ELEPHANTBIRDAMOUNTS_1"),
				GetData(6, "UPG_ELEPHANTBIRDAMOUNTS_2"),
				GetData(12, "UPG_ELEPHANTBIRDAMOUNTS_3"),
				GetData(24, "UPG_ELEPHANTBIRDAMOUNTS_4"),
			};

			ELEPHANTBIRDCOSTS = new int[]
			{
				0,
				GetData(10, "UPG_ELEPHANTBIRDCOST_2"),
				GetData(15, "UPG_ELEPHANTBIRDCOST_3"),
				GetData(20, "UPG_ELEPHANTBIRDCOST_4"),
			};

			CATBIRDAMOUNTS = new float[]
			{
				GetData(1f, "UPG_CATBIRDAMOUNTS_1"),
				GetData(1.2f, "UPG_CATBIRDAMOUNTS_2"),
				GetData(1.3f, "UPG_CATBIRDAMOUNTS_3"),
				GetData(1.4f, "UPG_CATBIRDAMOUNTS_4"),
			};

			CATBIRDCOSTS = new int[]
			{
				0,
				GetData(20, "UPG_CATBIRDCOST_2"),
				GetData(25, "UPG_CATBIRDCOST_3"),
				GetData(30, "UPG_CATBIRDCOST_4"),
			};

			KRAKENAMOUNTS = new float[]
			{
				GetData(1f, "UPG_KRAKENAMOUNTS_1"),
				GetData(1.5f, "UPG_KRAKENAMOUNTS_2"),
				GetData(2f, "UPG_KRAKENAMOUNTS_3"),
				GetData(2.5f, "UPG_KRAKENAMOUNTS_4"),
			};

			KRAKENCOSTS = new int[]
			{
				0,
				GetData(15, "UPG_KRAKENCOST_2"),
				GetData(20, "UPG_KRAKENCOST_3"),
				GetData(25, "UPG_KRAKENCOST_4"),
			};

			
			// Twelve two-element rows, one per month from January at index 0. Element 0 is the
			// _MIN key and element 1 the _MAX key; for example, NEWOUTBREAKLEVELS[1][1] is
			// OUTBREAKS_FEB_MAX with default 3.
			NEWOUTBREAKLEVELS = new int[][]
			{
				new int[]{ GetData(2, "OUTBREAKS_JAN_MIN"), GetData(2, "OUTBREAKS_JAN_MAX") },
				new int[]{ GetData(2, "OUTBREAKS_FEB_MIN"), GetData(3, "OUTBREAKS_FEB_MAX") },
				new int[]{ GetData(2, "OUTBREAKS_MAR_MIN"), GetData(3, "OUTBREAKS_MAR_MAX") },
				new int[]{ GetData(2, "OUTBREAKS_APR_MIN"), GetData(3, "OUTBREAKS_APR_MAX") },
				new int[]{ GetData(2, "OUTBREAKS_MAY_MIN"), GetData(3, "OUTBREAKS_MAY_MAX") },
				new int[]{ GetData(2, "OUTBREAKS_JUN_MIN"), GetData(3, "OUTBREAKS_JUN_MAX") },
				new int[]{ GetData(2, "OUTBREAKS_JUL_MIN"), GetData(3, "OUTBREAKS_JUL_MAX") },
				new int[]{ GetData(2, "OUTBREAKS_AUG_MIN"), GetData(3, "OUTBREAKS_AUG_MAX") },
				new int[]{ GetData(2, "OUTBREAKS_SEP_MIN"), GetData(3, "OUTBREAKS_SEP_MAX") },
				new int[]{ GetData(2, "OUTBREAKS_OCT_MIN"), GetData(2, "OUTBREAKS_OCT_MAX") },
				new int[]{ GetData(2, "OUTBREAKS_NOV_MIN"), GetData(2, "OUTBREAKS_NOV_MAX") },
				new int[]{ GetData(2, "OUTBREAKS_DEC_MIN"), GetData(2, "OUTBREAKS_DEC_MAX") },
			};

			// Each month is read as an int and becomes true only when it is greater than 0. A
			// value of 0 or any negative number turns the month off. Text that is not a whole
			// number falls back to the default 1 and leaves the month on.
			OUTBREAKMONTHS = new bool[]
			{
				GetData(1, "OUTBREAKMONTHS_JAN") > 0 ? true : false,
				GetData(1, "OUTBREAKMONTHS_FEB") > 0 ? true : false,
				GetData(1, "OUTBREAKMONTHS_MAR") > 0 ? true : false,
				GetData(1, "OUTBREAKMONTHS_APR") > 0 ? true : false,
				GetData(1, "OUTBREAKMONTHS_MAY") > 0 ? true : false,
				GetData(1, "OUTBREAKMONTHS_JUN") > 0 ? true : false,
				GetData(1, "OUTBREAKMONTHS_JUL") > 0 ? true : false,
				GetData(1, "OUTBREAKMONTHS_AUG") > 0 ? true : false,
				GetData(1, "OUTBREAKMONTHS_SEP") > 0 ? true : false,
				GetData(1, "OUTBREAKMONTHS_OCT") > 0 ? true : false,
				GetData(1, "OUTBREAKMONTHS_NOV") > 0 ? true : false,
				GetData(1, "OUTBREAKMONTHS_DEC") > 0 ? true : false,
			};

			// Every STAT_ array here uses keys numbered from 1, so suffix n sits at index n-1.
			// STAT_HELI_ARRIVALTIME has 11 entries, falling by default from 6 to 3.5.
			STAT_HELI_ARRIVALTIME = new float[] { GetData(6f, "STAT_HELI_ARRIVALTIME_1"), GetData(5.6f, "STAT_HELI_ARRIVALTIME_2"), GetData(5.2f, "STAT_HELI_ARRIVALTIME_3"), GetData(4.8f, "STAT_HELI_ARRIVALTIME_4"), GetData(4.4f, "STAT_HELI_ARRIVALTIME_5"), GetData(4f, "STAT_HELI_ARRIVALTIME_6"), GetData(3.9f, "STAT_HELI_ARRIVALTIME_7"), GetData(3.8f, "STAT_HELI_ARRIVALTIME_8"), GetData(3.7f, "STAT_HELI_ARRIVALTIME_9"), GetData(3.6f, "STAT_HELI_ARRIVALTIME_10"), GetData(3.5f, "STAT_HELI_ARRIVALTIME_11") };
			STAT_HELI_LOADTIME = new float[] { GetData(0.25f, "STAT_HELI_LOADTIME_1"), GetData(0.23f, "STAT_HELI_LOADTIME_2"), GetData(0.21f, "STAT_HELI_LOADTIME_3"), GetData(0.19f, "STAT_HELI_LOADTIME_4"), GetData(0.17f, "STAT_HELI_LOADTIME_5"), GetData(0.15f, "STAT_HELI_LOADTIME_6") };
			// This float array is filled through the int overload, because its defaults are int
			// literals. A manifest value such as "3.5" fails the int conversion and the default 3
			// is kept. STAT_DYNAMITE_AMOUNTS and STAT_BARRICADE_AMOUNTS below work the same way.
			STAT_LANDMINE_AMOUNTS = new float[] { GetData(3, "STAT_LANDMINE_AMOUNTS_1"), GetData(4, "STAT_LANDMINE_AMOUNTS_2"), GetData(5, "STAT_LANDMINE_AMOUNTS_3"), GetData(6, "STAT_LANDMINE_AMOUNTS_4"), GetData(7, "STAT_LANDMINE_AMOUNTS_5"), GetData(8, "STAT_LANDMINE_AMOUNTS_6") };
			STAT_SNIPERS_REFIRETIME = new float[] { GetData(1.1f, "STAT_SNIPERS_REFIRETIME_1"), GetData(0.9f, "STAT_SNIPERS_REFIRETIME_2"), GetData(0.8f, "STAT_SNIPERS_REFIRETIME_3"), GetData(0.7f, "STAT_SNIPERS_REFIRETIME_4"), GetData(0.6f, "STAT_SNIPERS_REFIRETIME_5"), GetData(0.5f, "STAT_SNIPERS_REFIRETIME_6") };
			STAT_SNIPERS_REPOSITIONTIME = new float[] { GetData(3f, "STAT_SNIPERS_REPOSITIONTIME_1"), GetData(2f, "STAT_SNIPERS_REPOSITIONTIME_2"), GetData(1f, "STAT_SNIPERS_REPOSITIONTIME_3"), GetData(0.6f, "STAT_SNIPERS_REPOSITIONTIME_4"), GetData(0.5f, "STAT_SNIPERS_REPOSITIONTIME_5"), GetData(0.4f, "STAT_SNIPERS_REPOSITIONTIME_6"), GetData(0.3f, "STAT_SNIPERS_REPOSITIONTIME_7"), GetData(0.2f, "STAT_SNIPERS_REPOSITIONTIME_8") };
			STAT_NECTAR_RANGE = new float[] { GetData(7f, "STAT_NECTAR_RANGE_1"), GetData(8f, "STAT_NECTAR_RANGE_2"), GetData(9f, "STAT_NECTAR_RANGE_3"), GetData(10f, "STAT_NECTAR_RANGE_4"), GetData(11f, "STAT_NECTAR_RANGE_5"), GetData(12f, "STAT_NECTAR_RANGE_6"), GetData(13f, "STAT_NECTAR_RANGE_7"), GetData(14f, "STAT_NECTAR_RANGE_8") };
			STAT_NECTAR_LIFETIME = new float[] { GetData(8f, "STAT_NECTAR_LIFETIME_1"), GetData(10f, "STAT_NECTAR_LIFETIME_2"), GetData(12f, "STAT_NECTAR_LIFETIME_3"), GetData(14f, "STAT_NECTAR_LIFETIME_4"), GetData(16f, "STAT_NECTAR_LIFETIME_5"), GetData(18f, "STAT_NECTAR_LIFETIME_6"), GetData(20f, "STAT_NECTAR_LIFETIME_7") };
			STAT_NECTAR_RELOAD = new float[] { GetData(30f, "STAT_NECTAR_RELOAD_1"), GetData(27f, "STAT_NECTAR_RELOAD_2"), GetData(24f, "STAT_NECTAR_RELOAD_3"), GetData(21f, "STAT_NECTAR_RELOAD_4"), GetData(19f, "STAT_NECTAR_RELOAD_5"), GetData(17f, "STAT_NECTAR_RELOAD_6"), GetData(15f, "STAT_NECTAR_RELOAD_7"), GetData(13f, "STAT_NECTAR_RELOAD_8") };
			STAT_ARTY_IMPACTTIME = new float[] { GetData(7f, "STAT_ARTY_IMPACTTIME_1"), GetData(5f, "STAT_ARTY_IMPACTTIME_2"), GetData(4f, "STAT_ARTY_IMPACTTIME_3"), GetData(3f, "STAT_ARTY_IMPACTTIME_4"), GetData(2.9f, "STAT_ARTY_IMPACTTIME_5"), GetData(2.8f, "STAT_ARTY_IMPACTTIME_6"), GetData(2.7f, "STAT_ARTY_IMPACTTIME_7"), GetData(2.6f, "STAT_ARTY_IMPACTTIME_8"), GetData(2.5f, "STAT_ARTY_IMPACTTIME_9") };
			STAT_ARTY_RELOADTIME = new float[] { GetData(12f, "STAT_ARTY_RELOADTIME_1"), GetData(10f, "STAT_ARTY_RELOADTIME_2"), GetData(8f, "STAT_ARTY_RELOADTIME_3"), GetData(6f, "STAT_ARTY_RELOADTIME_4"), GetData(5.9f, "STAT_ARTY_RELOADTIME_5"), GetData(5.8f, "STAT_ARTY_RELOADTIME_6"), GetData(5.7f, "STAT_ARTY_RELOADTIME_7"), GetData(5.6f, "STAT_ARTY_RELOADTIME_8"), GetData(5.5f, "STAT_ARTY_RELOADTIME_9") };
			STAT_DYNAMITE_AMOUNTS = new float[] { GetData(4, "STAT_DYNAMITE_AMOUNTS_1"), GetData(5, "STAT_DYNAMITE_AMOUNTS_2"), GetData(6, "STAT_DYNAMITE_AMOUNTS_3"), GetData(7, "STAT_DYNAMITE_AMOUNTS_4"), GetData(8, "STAT_DYNAMITE_AMOUNTS_5"), GetData(9, "STAT_DYNAMITE_AMOUNTS_6"), GetData(10, "STAT_DYNAMITE_AMOUNTS_7") };
			STAT_BARRICADE_AMOUNTS = new float[] { GetData(2, "STAT_BARRICADE_AMOUNTS_1"), GetData(3, "STAT_BARRICADE_AMOUNTS_2"), GetData(4, "STAT_BARRICADE_AMOUNTS_3"), GetData(5, "STAT_BARRICADE_AMOUNTS_4") };

			TIMESCALE_DEFAULT = GetData(0.7f, "TIMESCALE_DEFAULT");

			MERCS_AMT_ARTILLERY = GetData(1, "MERCS_AMT_ARTILLERY");
			MERCS_AMT_INFANTRY = GetData(1, "MERCS_AMT_INFANTRY");
			MERCS_AMT_LANDMINE = GetData(1, "MERCS_AMT_LANDMINE");
			MERCS_AMT_SNIPERS = GetData(1, "MERCS_AMT_SNIPERS");
			MERCS_AMT_DYNAMITE = GetData(1, "MERCS_AMT_DYNAMITE");
			MERCS_AMT_BARRICADE = GetData(1, "MERCS_AMT_BARRICADE");
			MERCS_AMT_NECTAR = GetData(1, "MERCS_AMT_NECTAR");
			ZED_SPAWNTIME = GetData(1.5f, "ZED_SPAWNTIME");
			ZED_SPAWNWAVES = GetData(8, "ZED_SPAWNWAVES");
			ZED_SPAWNAMOUNT = GetData(2, "ZED_SPAWNAMOUNT");
			ZED_INITIALDELAY = GetData(0.1f, "ZED_INITIALDELAY");

			// Index 0 is a fixed 1, and STAT_ARTY_SHELLS_n sits at index n, so the array has 11
			// entries and index 1 also defaults to 1.
			STAT_ARTY_SHELLS = new int[] { 1, GetData(1, "STAT_ARTY_SHELLS_1"), GetData(2, "STAT_ARTY_SHELLS_2"), GetData(3, "STAT_ARTY_SHELLS_3"), GetData(4, "STAT_ARTY_SHELLS_4"), GetData(5, "STAT_ARTY_SHELLS_5"), GetData(6, "STAT_ARTY_SHELLS_6"), GetData(7, "STAT_ARTY_SHELLS_7"), GetData(8, "STAT_ARTY_SHELLS_8"), GetData(9, "STAT_ARTY_SHELLS_9"), GetData(10, "STAT_ARTY_SHELLS_10") };

			SUPERZOMBIE_MAX = GetData(4, "SUPERZOMBIE_MAX");
			SUPERZOMBIE_TIMER = GetData(1.5f, "SUPERZOMBIE_TIMER");

			INFANTRY_REFIRE = GetData(0.3f, "INFANTRY_REFIRE");

			// Stored as ints rather than bools, so a manifest value of 2 stays 2. Unlike
			// OUTBREAKMONTHS, no conversion to true or false happens here.
			FORCE_ALLMERCS = GetData(0, "FORCE_ALLMERCS");
			FORCE_PERMADEATH = GetData(0, "FORCE_PERMADEATH");
			FORCE_NOQUARTER = GetData(0, "FORCE_NOQUARTER");
			FORCE_COMBATANT = GetData(0, "FORCE_COMBATANT");
			FORCE_CHOOSER = GetData(0, "FORCE_CHOOSER");
			ALTERNATE_SPAWN_CHANCE = GetData(0f, "ALTERNATE_SPAWN_CHANCE");
			ALTERNATE_SPAWN_AMOUNT_MIN = GetData(3, "ALTERNATE_SPAWN_AMOUNT_MIN");
			ALTERNATE_SPAWN_AMOUNT_MAX = GetData(4, "ALTERNATE_SPAWN_AMOUNT_MAX");
			ALTERNATE_SPAWN_EPIDEMIC = GetData(32, "ALTERNATE_SPAWN_EPIDEMIC");

			// A multi-word manifest value comes back with single spaces between its words, so
			// "HELI_NAME Pleasant  Pheasant" yields the default text.
			HELI_NAME = GetData("Pleasant Pheasant", "HELI_NAME");

			SCI_STARTINGAMOUNT = GetData(10, "SCI_STARTINGAMOUNT");

			// The default is 4f * 60, which is 240. Because it is a float, a manifest may give a
			// fraction.
			BARRICADE_LIFETIME = GetData(4f * 60, "BARRICADE_LIFETIME");
			SNIPER_MINBUILDINGSIZE = GetData(2, "SNIPER_MINBUILDINGSIZE");

			MERCS_OFFENSIVE_ARTILLERY = GetData(1, "MERCS_OFFENSIVE_ARTILLERY");
			MERCS_OFFENSIVE_INFANTRY = GetData(1, "MERCS_OFFENSIVE_INFANTRY");
			MERCS_OFFENSIVE_LANDMINE = GetData(0, "MERCS_OFFENSIVE_LANDMINE");
			MERCS_OFFENSIVE_SNIPERS = GetData(1, "MERCS_OFFENSIVE_SNIPERS");
			MERCS_OFFENSIVE_DYNAMITE = GetData(0, "MERCS_OFFENSIVE_DYNAMITE");
			MERCS_OFFENSIVE_BARRICADE = GetData(0, "MERCS_OFFENSIVE_BARRICADE");
			MERCS_OFFENSIVE_NECTAR = GetData(0, "MERCS_OFFENSIVE_NECTAR");

			PARK_MINSIZE = GetData(2, "PARK_MINSIZE");
			
			GAME_ASSAULTTHRESHOLD = GetData(1, "GAME_ASSAULTTHRESHOLD");
			
			UI_CONTROLBOX_BUTTONS = GetData(8, "UI_CONTROLBOX_BUTTONS");
			
			GAME_ASSAULTSPREAD = GetData(1, "GAME_ASSAULTSPREAD");
			
			MINE_MAXDAMAGE = GetData(50, "MINE_MAXDAMAGE");
			MINE_MINDAMAGE = GetData(20, "MINE_MINDAMAGE");
			MINE_TRIGGERTIME = GetData(1.3f, "MINE_TRIGGERTIME");

			ZOMBIE_CHASECHANCE = GetData(25, "ZOMBIE_CHASECHANCE");

			// The color uses the _R, _G and _B keys, while its alpha is a separate int read from
			// HELI_GATHERCOLOR_A. GetModColor builds the color from three channels only, and this
			// alpha is neither bounded nor merged into it here.
			HELI_GATHERCOLOR = GetModColor(255, 255, 255, "HELI_GATHERCOLOR");
			HELI_GATHERCOLOR_A = GetData(255, "HELI_GATHERCOLOR_A");

			NECTAR_GATHERCOLOR = GetModColor(128, 255, 255, "NECTAR_GATHERCOLOR");
			NECTAR_GATHERCOLOR_A = GetData(255, "NECTAR_GATHERCOLOR_A");
		}

		/// <summary>
		/// Each channel is read separately with its own default and passed through Helpers.Clamp
		/// with bounds 0 and 255 before the cast to byte; the cast alone would wrap a value such as
		/// 300 to 44. A channel that fails to parse keeps its default without affecting the other
		/// two. The three-argument SFML Color constructor gives an opaque result.
		/// </summary>
		static SFML.Graphics.Color GetModColor(int R, int G, int B, string keyName)
		{
			int red = GetData(R, keyName + "_R");
			red = Helpers.Clamp(red, 0, 255);
			int green = GetData(G, keyName + "_G");
			green = Helpers.Clamp(green, 0, 255);
			int blue = GetData(B, keyName + "_B");
			blue = Helpers.Clamp(blue, 0, 255);


			return new SFML.Graphics.Color((byte)red, (byte)green, (byte)blue);
		}

		public static ProfileData profileData;
		public static OptionsData optionsData;

		public static float worldTimer = 0;
		public static int TILESIZE; // IN PIXELS = ROOM

		public static int MINPANDISTANCE; //Pan Tuning
		public static int MAXPANDISTANCE; //Pan Tuning

		public static int MAXKEYBOARDPANDISTANCE; //Pan Tuning
		public static int MINKEYBOARDPANDISTANCE; //Pan Tuning

		/// <summary>
		/// After InitializeVariables, all nine of these default to -1 unless the manifest sets
		/// them.
		/// </summary>
		public static int MS_RESEARCH_Z; //Zed Pedia
		public static int MS_CATBIRD_Z; //Zed Pedia
		public static int MS_ELEPHANTBIRD_Z; //Zed Pedia
		public static int MS_LLAMABOMB_Z; //Zed Pedia
		public static int MS_CABIN_Z; //Zed Pedia
		public static int MS_LLAMAPURCHASEABLE_Z; //Zed Pedia
		public static int MS_BIGOUTBREAKS_H; //Zed Pedia
		public static int MS_EXPLOSIVEBUILDINGS_H; //Zed Pedia
		public static int MS_SUPERZOMBIES_H; //Zed Pedia

		/// <summary>
		/// After InitializeVariables, the defaults run from 500 to 3500, except
		/// MS_LLAMAPURCHASEABLE, which defaults to -1.
		/// </summary>
		public static int MS_RESEARCH; //Miles To
		public static int MS_CATBIRD; //Miles To
		public static int MS_ELEPHANTBIRD; //Miles To
		public static int MS_CABIN; //Miles To
		public static int MS_EXPLOSIVEBUILDINGS; //Miles To
		public static int MS_LLAMABOMB; //Miles To
		public static int MS_SUPERZOMBIES; //Miles To
		public static int MS_BIGOUTBREAKS; //Miles To
		public static int MS_LLAMAPURCHASEABLE; //Miles To

		public static int PARTYWAGON_MERCS;
		public static int HUMAN_TERRITORYSCORE;

		public static int DEFAULTVICTORYPOINTS;
		public static int VICTORYPOINTS_SHORT;
		public static int VICTORYPOINTS_LONG;

		public static int GOLDMEDALTHRESHOLD;
		public static int SILVERMEDALTHRESHOLD;
		public static int ASSAULTGOLDTIME;
		public static int ASSAULTSILVERTIME;

		public static float TIMESCALE_MIN;
		public static float TIMESCALE_MAX;

		public static int START_YEAR;
		public static int NIGHTTIME_SECONDS;
		public static int DAYTIME_SECONDS;

		public static float DAYTIME_MODIFIER_CASUAL;
		public static float DAYTIME_MODIFIER_HARDCORE;

		public static float ZOOMSTEP;
		public static float ZOOMTIME;

		public static int CAM_GEOMAXCAMDIST;
		public static int CAM_GEOMINCAMDIST;
		public static int CAM_CITYMINCAMDIST;
		public static int CAM_CITYMAXCAMDIST;

		public static int GAME_MAXSPAWNERS_PERSIDE;
		public static int GAME_ASSAULTSCIENTISTREWARD;
		public static int GAME_ASSAULT_VP_REWARD;

		/// <summary>
		/// Holds seven strings after InitializeVariables and is null before it runs.
		/// </summary>
		public static string[] ZEDPEDIA_UNLOCKS;

		public static string[] TIPS;

		/// <summary>
		/// Every array field from here on is null until InitializeVariables first runs, so indexing
		/// one earlier throws NullReferenceException.
		/// </summary>
		public static int[] SCIENTISTAMOUNTS;
		public static int[] CITYPOPULATIONS;
		public static int[] HELICARRYCAPACITIES;
		public static int[] HELICARRYCOSTS;
		public static int[] BARRAGEAMOUNTS;
		public static int[] BARRAGECOSTS;
		public static float[] SPEEDBOOTAMOUNTS;
		public static int[] SPEEDBOOTCOSTS;
		public static float[] XPBONUSAMOUNTS;
		public static int[] XPBONUSCOSTS;
		public static int[] LLAMA_UPG_AMOUNTS;
		public static int[] LLAMA_UPG_COSTS;
		public static int LLAMA_COST;
		public static int[] ELEPHANTBIRDAMOUNTS;
		public static int[] ELEPHANTBIRDCOSTS;
		public static float[] CATBIRDAMOUNTS;
		public static int[] CATBIRDCOSTS;
		public static float[] KRAKENAMOUNTS;
		public static int[] KRAKENCOSTS;

		public static int[] LEVELMILESTONES;
		/// <summary>
		/// Jagged array: 12 month rows, each holding [min, max].
		/// </summary>
		public static int[][] NEWOUTBREAKLEVELS;
		public static bool[] OUTBREAKMONTHS;

		public static int GAME_MAXZOMBIELEVEL;

		public static int GAME_EXPLOSIVEBUILDING_RADIUS;
		public static int GAME_EXPLOSIVEBUILDING_DAMAGE;

		public static int GAME_HELI_GATHERRADIUS;

		public static int GAME_EXPLOSIVEBUILDING_MIN;
		public static int GAME_EXPLOSIVEBUILDING_MAX;

		public static int[] GAME_NEWOUTBREAKAMOUNTS;
		public static float GAME_BARRAGEGAP;
		public static float GAME_SIGNATURETIME;

		public static int GAME_BLD_MINHEALTH;
		public static int GAME_BLD_MAXHEALTH;

		public static int GAME_CITYMAXWIDTH;
		public static int GAME_CITYMINWIDTH;
		public static int GAME_CITYMAXHEIGHT;
		public static int GAME_CITYMINHEIGHT;
		public static int GAME_CITYPOPULATIONCLAMP;

		public static float GAME_DISPLAYBOMB_FALLTIME;

		public static int UI_TOOLTIP1_Y;
		public static int UI_TOOLTIP2_Y;
		public static int UI_TOOLTIP3_Y;

		/// <summary>
		/// This and the other Color fields are SFML Color structs. Before InitializeVariables they
		/// hold the struct default with all channels 0, alpha included.
		/// </summary>
		public static Color TOOLTIPCOLOR;

		public static int HOVERTOLERANCE; //Slack time for hovering, overall impatience factor

		public static int BARHEIGHT; // PIXELS
		public static int SUPPLYBAR_HEIGHT; // PIXELS

		public static int MINBUILDINGSIZE; //ROOM
		public static int MAXBUILDINGSIZE; //ROOM

		public static int MAXBUILDINGHEIGHT; //PIXELS
		public static int MINBUILDINGHEIGHT; //PIXELS

		public static int PERSONHEIGHT;
		public static int PERSONWIDTH;
		public static int ZOMBIEWIDTH;

		public static int SUPERZOMBIEWIDTH;
		public static int SUPERZOMBIEHEIGHT;

		public static Color SUPERZOMBIECOLOR;

		public static Color UICOLOR;
		public static Color UI_BUTTONIDLE;
		public static Color UI_BUTTONIDLEGLOW;
		public static Color HUMANCOLOR;
		public static Color ZOMBIECOLOR;
		public static Color BOMBCOLOR;
		public static Color SNIPERCOLOR;
		public static Color MINECOLOR;
		public static Color INFANTRYCOLOR;
		public static Color HELICOLOR;
		public static Color DONECOLOR;
		public static Color RESEARCHCOLOR;
		public static Color INFANTRYPATHCOLOR;
		public static Color INFANTRYVISIBILITYCOLOR;

		public static Color HUMANBLOODCOLOR;
		public static Color HUMANBLOODSPURTCOLOR;

		public static Color ZOMBIEBLOODCOLOR;
		public static Color ZOMBIEBLOODSPURTCOLOR;

		public static Color PAPERCOLOR;

		public static Color SELECTIONCIRCLECOLOR;

		public static Color GEOBORDERCOLOR;
		public static Color GEOHUMANCOLOR;
		public static Color GEOZEPPELINCOLOR;
		public static Color GEOUNCLAIMEDCOLOR;
		public static Color GEOERRORLINECOLOR;

		public static Color NECTARCOLOR;

		public static float HUMANSPEED;
		public static float HUMANEVACUATIONSPEED;
		public static float HUMANPANICSPEED;
		public static float ZOMBIESPEED;
		public static float ZOMBIESPEED_CASUAL_MODIFIER;
		public static float ZOMBIESPEED_HARDCORE_MODIFIER;

		public static int DYNAMITE_DMG;
		public static float DYNAMITE_GAPTIME;
		public static float DYNAMITE_INITIALTIME;

		public static int GEO_MAXCITIES;
		public static int GEO_WIDTH;
		public static int GEO_HEIGHT;
		public static int GEO_CITYBUFFER;
		public static int GEO_BORDERBUFFER;

		public static float[] INFANTRY_ACCURACY;
		public static float[] INFANTRY_SPEED;

		public static int RESCUEAMOUNT_1;
		public static int RESCUEAMOUNT_2;
		public static int RESCUEAMOUNT_3;
		public static int RESCUEAMOUNT_4;
		public static int RESCUEAMOUNT_5;
		public static int RESCUEAMOUNT_DEFAULT;

		public static float GAME_OUTBREAK_POINTMOD;
		public static int GAME_CITYPARKS_MIN;
		public static int GAME_CITYPARKS_MAX;

		public static int GAME_ZOMBIETERRITORY_MULTIPLIER;

		public static float HELI_LANDEDTIME;
		public static float HELI_LOWERTIME;
		public static float HELI_RAISETIME;

		public static int MERCS_MAX;
		public static int MERCS_MAX_PLUS;

		public static float GAME_EXPLOSIVEBUILDING_HEALTHMOD;

		public static float[] STAT_HELI_ARRIVALTIME;

		public static float[] STAT_HELI_LOADTIME;

		public static float[] STAT_LANDMINE_AMOUNTS;

		public static float[] STAT_SNIPERS_REFIRETIME;
		public static float[] STAT_SNIPERS_REPOSITIONTIME;

		public static float[] STAT_NECTAR_RANGE;

		public static float[] STAT_NECTAR_LIFETIME;

		public static float[] STAT_NECTAR_RELOAD;

		public static float[] STAT_ARTY_IMPACTTIME;

		public static float[] STAT_ARTY_RELOADTIME;

		public static float[] STAT_DYNAMITE_AMOUNTS;

		public static float[] STAT_BARRICADE_AMOUNTS;

		public static float TIMESCALE_DEFAULT;

		public static int MERCS_AMT_ARTILLERY;
		public static int MERCS_AMT_INFANTRY;
		public static int MERCS_AMT_LANDMINE;
		public static int MERCS_AMT_SNIPERS;
		public static int MERCS_AMT_DYNAMITE;
		public static int MERCS_AMT_BARRICADE;
		public static int MERCS_AMT_NECTAR;

		public static float ZED_SPAWNTIME;
		public static int ZED_SPAWNWAVES;
		public static int ZED_SPAWNAMOUNT;

		/// <summary>
		/// An int array, unlike the other STAT_ arrays, with 11 entries whose index 0 is fixed at
		/// 1.
		/// </summary>
		public static int[] STAT_ARTY_SHELLS;

		public static float ZED_INITIALDELAY;

		public static int SUPERZOMBIE_MAX;
		public static float SUPERZOMBIE_TIMER;

		public static float INFANTRY_REFIRE;

		/// <summary>
		/// Plain ints, 0 unless the manifest sets them, read with the int overload.
		/// </summary>
		public static int FORCE_COMBATANT;
		public static int FORCE_NOQUARTER;
		public static int FORCE_PERMADEATH;
		public static int FORCE_ALLMERCS;
		public static int FORCE_CHOOSER;

		public static float ALTERNATE_SPAWN_CHANCE;
		public static int ALTERNATE_SPAWN_AMOUNT_MIN;
		public static int ALTERNATE_SPAWN_AMOUNT_MAX;
		public static int ALTERNATE_SPAWN_EPIDEMIC;

		public static string HELI_NAME;

		public static int SCI_STARTINGAMOUNT;

		public static float BARRICADE_LIFETIME;
		public static int SNIPER_MINBUILDINGSIZE;

		public static int MERCS_OFFENSIVE_ARTILLERY;
		public static int MERCS_OFFENSIVE_INFANTRY;
		public static int MERCS_OFFENSIVE_LANDMINE;
		public static int MERCS_OFFENSIVE_SNIPERS;
		public static int MERCS_OFFENSIVE_DYNAMITE;
		public static int MERCS_OFFENSIVE_BARRICADE;
		public static int MERCS_OFFENSIVE_NECTAR;

		public static int PARK_MINSIZE;

		public static int GAME_ASSAULTTHRESHOLD;

		public static int GAME_ASSAULTSPREAD;

		public static int UI_CONTROLBOX_BUTTONS;

		public static float MINE_TRIGGERTIME;
		public static int MINE_MAXDAMAGE;
		public static int MINE_MINDAMAGE;

		public static int ZOMBIE_CHASECHANCE;

		public static Color HELI_GATHERCOLOR;
		/// <summary>
		/// Alpha kept apart from HELI_GATHERCOLOR. It defaults to 255 and, unlike the color
		/// channels, passes through no 0 to 255 bound.
		/// </summary>
		public static int HELI_GATHERCOLOR_A;
		public static Color NECTAR_GATHERCOLOR;
		/// <summary>
		/// Same separate-alpha arrangement as HELI_GATHERCOLOR_A, here for NECTAR_GATHERCOLOR, with
		/// default 255.
		/// </summary>
		public static int NECTAR_GATHERCOLOR_A;
	}
}
