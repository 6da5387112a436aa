/*
 * A screen that, when initialized, compares every file in the "modculler" folder against the
 * example_mod data file and deletes the files that differ from it in at most one key.
 * GetDictionary turns a file into key/value pairs by removing the first brace block, blanking
 * comment lines and keeping lines of exactly two tokens. ParseInfo then lists the keys whose
 * values differ from the base, and Initialize deletes each file whose list has zero or one entry.
 * Escape leaves the screen, and drawing paints a paper background faded by the screen transition.
 */
using System;
using System.IO;
using System.Collections.Generic;
using SFML.Audio;
using SFML.Graphics;
using SFML.Window;

namespace TalnoNo
{
    class ModCuller : Screen
    {
        /// <summary>
        /// Holds the Y coordinate of the most recent left mouse click.
        /// </summary>
        private int mouseClickPos;

        public ModCuller()
        {
            Point arrowPos = new Point(Constants.optionsData.VideoWidth - 220, Constants.optionsData.VideoHeight / 2 + 200);
        }

        private void OnExit(object sender, EventArgs e)
        {
            Assets.screenManager.audiomanager.PlaySound("whoosh");
            ExitScreen();
        }

		/// <summary>
		/// Initialize
		/// </summary>
        public override void Initialize()
        {
            // A missing or empty folder shows a popup and returns without deleting anything.
            if (!Directory.Exists("modculler"))
            {
                Assets.screenManager.AddScreen(new Popup("", "no mod files found."));
                return;
            }
            string[] mods = Directory.GetFiles("modculler");
            if (mods.Length <= 0)
            {
                Assets.screenManager.AddScreen(new Popup("", "no mod files found."));
                return;
            }
            Console.WriteLine("total files: " + mods.Length);

            List<string> dels = new List<string>();

            for (int i = 0; i < mods.Length; i++)
            {
                // A null result means the base or this file could not be parsed; ParseInfo has
                // already shown an error and requested exit, and the file is kept while the loop
                // moves on to the remaining files.
                DisplayValue[] diffs = this.ParseInfo(mods[i]);
                if (diffs == null)
                    continue;
                // A file with no differences, or only one, from the base is queued for deletion.
                if (diffs.Length <= 1)
                {
                    dels.Add(mods[i]);
                    continue;
                }
            }
            Console.WriteLine("Deleting: " + dels.Count);

            // Deletion starts only after every file has been compared, and each path is written to
            // the console before it is deleted.
            for (int i = 0; i < dels.Count; i++)
            {
                Console.WriteLine("     " + dels[i]);
                File.Delete(dels[i]);
            }
        }

        private DisplayValue[] ParseInfo(string currentMod)
        {
            Dictionary<string, object> baseDictionary, modDictionary;

            // The example_mod base is loaded again for every file compared.
            string basePath = Path.Combine(StorageManager.GetModFullPath("example_mod"), StorageManager.MODFILE);
            baseDictionary = GetDictionary(basePath);

            string modPath = Path.Combine(currentMod, StorageManager.MODFILE);
            modDictionary = GetDictionary(currentMod);

            if (baseDictionary == null)
            {
                Assets.screenManager.audiomanager.PlaySound("clickerror");
                Assets.screenManager.AddScreen(new Popup("ERROR", "Failed to load default example_mod."));
                ExitScreen();
                return null;
            }

            if (modDictionary == null)
            {
                Assets.screenManager.audiomanager.PlaySound("clickerror");
                Assets.screenManager.AddScreen(new Popup("ERROR", "Failed to load " + currentMod + " mod."));
                ExitScreen();
                return null;
            }

            List<DisplayValue> values = new List<DisplayValue>();

            foreach (KeyValuePair<string, object> modKeyValue in modDictionary)
            {
                object origLineValue;
                // A key is recorded only when it exists in the base and its value differs; keys
                // found only in the mod leave origLineValue null and are skipped.
                if (!this.StringExists(modKeyValue.Key, modKeyValue.Value,baseDictionary, out origLineValue) && origLineValue != null)
                {
                    DisplayValue v = new DisplayValue();
                    v.key = modKeyValue.Key;
                    v.modValue = modKeyValue.Value;
                    v.originalValue = origLineValue;
                    values.Add(v);
                }
            }

            return values.ToArray();
        }

        private bool StringExists(string textkey, object value, Dictionary<string, object> baseDictionary, out object originalValue)
        {
            originalValue = null;

            // Values are compared as strings, ignoring case under the invariant culture, so "True"
            // and "true" count as equal and produce no difference.
            if (baseDictionary.TryGetValue(textkey, out originalValue))
            {
                string modValue = value.ToString();
                string origValue = originalValue.ToString();

                if (string.Compare(modValue, origValue, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Cuts out the first brace-delimited block, braces included: for "a{b}c", open is 1 and
        /// close is 3, len is 2, and Remove(1, 3) leaves "ac".
        /// </summary>
        private string removeDescription(string rawString)
        {
            int openBracket = rawString.IndexOf("{",System.StringComparison.CurrentCultureIgnoreCase);
            if (openBracket < 0) return rawString;

            int closeBracket = rawString.IndexOf("}",System.StringComparison.CurrentCultureIgnoreCase);
            if (closeBracket < 0) return rawString;

            // Text such as "}x{", where the closing brace comes first, is returned unchanged.
            if (closeBracket <= openBracket) return rawString;

            int len = closeBracket - openBracket;

            rawString = rawString.Remove(openBracket, len + 1);

            return rawString;
        }

        private Dictionary<string, object> GetDictionary(string fullPath)
        {
            string tmpFileContents = Helpers.io.GetFileContents(fullPath);
            if (string.IsNullOrEmpty(tmpFileContents))
                return null;

            tmpFileContents = Helpers.io.RemoveEmptyLines(tmpFileContents);
            tmpFileContents = removeDescription(tmpFileContents);

            string[] lines = tmpFileContents.Split (new string[]{"\r\n", "\n"}, StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < lines.Length; i++)
            {
                lines[i] = lines[i].Trim();
                // Any line containing "//" anywhere is blanked entirely, including a key/value
                // line that ends with a trailing comment.
                bool isComment = lines[i].Contains("//");
                if (isComment)
                    lines[i] = string.Empty;
            }
            //data file lines must adhere to kvp format SEPARATED by 
            //whitespase with format: [string] [object]
            Dictionary<string, object> kvp = new Dictionary<string, object>();
            for (int i = 0; i < lines.Length; i++)
            {
                if (!string.IsNullOrEmpty(lines[i]))
                {
                    string[] vals = lines[i].Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    // Only lines that split into exactly two tokens become entries: "speed 5" is
                    // kept, while "speed" or "speed 5 fast" is ignored.
                    if (vals.Length >= 2 && vals.Length <= 2)
                    {
                        for (int j = 0; j < vals.Length; j++)
                            vals[j] = vals[j].Trim();

                        // When a key repeats, the first occurrence wins and later ones are
                        // dropped.
                        if (!kvp.ContainsKey(vals[0]))
                            kvp.Add(vals[0], vals[1]);
                    }
                }
            }
            // An empty result is reported as null, so a file with no usable pairs is treated the
            // same as one that could not be read.
            if (kvp.Count > 0)
                return kvp;
            else
                return null;
        }

        public override void UpdateInput(float elapsedTime, InputManager inputManager)
        {
			// Only the Y coordinate of the click is kept.
			if (inputManager.MouseLeftClick)
			{
				mouseClickPos = inputManager.MousePos.Y;
			}
            if (inputManager.PressEsc)
            {
				ExitScreen();
			}
            if (inputManager.PressEsc) OnExit(null, null);
        }

        public override void Draw(float elapsedTime)
        {
            // The paper and the text colours are all faded by Transition, so the screen fades in
            // and out with its transition.
            Assets.screenManager.drawmanager.DrawPaper(0, 0, Constants.optionsData.VideoWidth, Constants.optionsData.VideoHeight,
                Helpers.fadeColor(Constants.PAPERCOLOR, Transition));

            SFML.Graphics.Color titleColor = Helpers.fadeColor(Color.Black, Transition);
            SFML.Graphics.Color descriptionColor = Helpers.fadeColor(new SFML.Graphics.Color(0,0,0,112), Transition);

            Vector2 TEXTDISPLACE = new Vector2(30f,30f);

        } 
    }
}
