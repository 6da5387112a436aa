/*
 * Builds random names for operations, zeppelins, contracts, squads, cities, people and careers
 * from word lists read once at construction. The name file holds categories written as a label
 * followed by entries in braces. ParseCategories turns them into nameBank, a jagged array with one
 * row per category, and nameDictionary, which maps each label to its row. GetName picks a random
 * entry from a labelled row, and the public generators join several picks with numbers and
 * separators. If loading or parsing fails, nameBank stays null and the dictionary is not built.
 */
using System;
using System.Collections.Generic;

namespace TalnoNo
{
    public class NameGenerator
    {
        const string NAMEFILE = "names.txt";

        private Dictionary<string, int> nameDictionary;
        private string[][] nameBank;

        public NameGenerator()
        {
            LoadNameFile();
        }

        private void LoadNameFile()
        {
            string content = "";

            string path = Helpers.ContentPath("content", "data", NAMEFILE);

            content = Helpers.io.GetFileContents(path);
            
            // A missing or empty file is reported on the console only when the screen manager
            // exists, and it leaves nameBank null.
            if (content == null || content.Length <= 0)
            {
                if (Assets.screenManager != null)
                {
                    Assets.screenManager.console.AddMessage("Error: cannot access content/data/names.txt");
                }
                return;
            }

            content = Helpers.io.RemoveEmptyLines(content);

            content += "     "; // for safety

            nameBank = ParseCategories(content);
        }

        private String[][] ParseCategories(String fileContents)
        {
            List<String> categoryNames = new List<String>();
            List<String[]> allContents = new List<String[]>();
            Boolean foundMore = true;

            while (foundMore)
            {
                //find name start marker
                int index_start = fileContents.IndexOf("{", StringComparison.CurrentCultureIgnoreCase);
                // With no further opening brace, any trailing text outside a category is ignored
                // and the loop ends.
                if (index_start < 0)
                {
                    foundMore = false;
                }
                else
                {
                    // Load category name
                    String categoryName = fileContents.Substring(0, index_start);
                    categoryName = categoryName.Trim();
                    categoryNames.Add(categoryName);

                    //remove name from front of file
                    fileContents = fileContents.Remove(0, index_start + 1);
                    //find first name end marker
                    int index_end = fileContents.IndexOf("}", StringComparison.CurrentCultureIgnoreCase);

                    if (index_end < 0)
                    {
                        // When the closing brace is missing, the parse stops and that category's
                        // label is dropped, so labels and contents stay in step.
                        Assets.screenManager.console.AddMessage("Error: content/data/names.txt has a missing end bracket.");
                        categoryNames.RemoveAt(categoryNames.Count - 1);
                        foundMore = false;
                    }
                    else
                    {
                        //get clean contents and add to contents list
                        String cleanContents = fileContents.Substring(0, index_end);
                        // Everything between the braces goes through Helpers.CommentStrip. Its
                        // string array becomes that category's entries, at the same position as
                        // the label in categoryNames.
                        String[] contents = Helpers.CommentStrip(cleanContents);

                        allContents.Add(contents);

                        //remove first category from file
                        fileContents = fileContents.Remove(0, index_end + 1);
                    }
                }
            }

            // Labels are compared pairwise ignoring case, so Animal and animal count as
            // duplicates. Any duplicate aborts the load with null before the dictionary is built.
            for (int i = 0; i < categoryNames.Count; i++)
            {
                for (int j = 0; j < categoryNames.Count; j++)
                {
                    if (i != j && String.Compare(categoryNames[i], categoryNames[j], true) == 0)
                    {
                        Assets.screenManager.console.AddMessage("Error: content/data/names.txt has duplicate name categories.");
                        return null;
                    }
                }
            }

            // Copies each category's entries into its own row so that row i matches
            // categoryNames[i].
            String[][] outList = new String[categoryNames.Count][];

            for (int i = 0; i < outList.Length; i++)
            {
                outList[i] = new string[allContents[i].Length];
                for (int j = 0; j < outList[i].Length; j++)
                {
                    outList[i][j] = allContents[i][j];
                }
            }

            this.nameDictionary = new Dictionary<string, int>();
            for (int i = 0; i < categoryNames.Count; i++)
            {
                // Add cannot meet a repeated key here, because duplicates were rejected above.
                this.nameDictionary.Add(categoryNames[i], i);
            }

            return outList;
        }

        string GetName(string category)
        {
            // Unknown labels and empty categories both log a message and return the text ERROR, so
            // callers get a string back in these two cases.
            int index = Helpers.GetDictionaryIndex(category, this.nameDictionary);
            if (index < 0)
            {
                string str = String.Format("Error: name generator missing category \"{0}\"", category);
                Assets.screenManager.console.AddMessage(str);
                return "ERROR";
            }

            int max = this.nameBank[index].Length;

            if (max <= 0)
            {
                string str = String.Format("Error: name generator category \"{0}\" is empty.", category);
                Assets.screenManager.console.AddMessage(str);
                return "ERROR";
            }

            // The random index comes from Helpers.RandInt with the entry count as its upper
            // argument.
            int randIndex = Helpers.RandInt(0, max);

            return this.nameBank[index][randIndex];
        }

        private string GetNamePlural(string category)
        {
            string nameStr = GetName(category);

            // end holds the last two characters, which the rules below test case-sensitively.
            String end = nameStr.Remove(0, nameStr.Length - 2);

            Char lastLetter = end[1];
            // Names ending in s, o, x or z take es: fox becomes foxes.
            if (String.Compare(lastLetter.ToString(), "s") == 0 ||
                String.Compare(lastLetter.ToString(), "o") == 0 ||
                String.Compare(lastLetter.ToString(), "x") == 0 || 
                String.Compare(lastLetter.ToString(), "z") == 0)
            {
                return (nameStr + "es");
            }


            lastLetter = end[1];
            if (String.Compare(lastLetter.ToString(), "y") == 0)
            {
                Char letterBefore = end[0];

                // A y after a consonant becomes ies, so fly gives flies. After a vowel it falls
                // through to a plain s, so donkey gives donkeys.
                if (String.Compare(letterBefore.ToString(), "a") != 0 &&
                    String.Compare(letterBefore.ToString(), "e") != 0 &&
                    String.Compare(letterBefore.ToString(), "i") != 0 &&
                    String.Compare(letterBefore.ToString(), "o") != 0 &&
                    String.Compare(letterBefore.ToString(), "u") != 0)
                {
                    nameStr = nameStr.Remove(nameStr.Length - 1, 1);
                    return (nameStr + "ies");
                }
            }
            else if (String.Compare(end[1].ToString(), "f") == 0)
            {
                // A final f is replaced by ves: wolf becomes wolves.
                nameStr = nameStr.Remove(nameStr.Length - 1, 1);
                return (nameStr + "ves");
            }

            return (nameStr + "s");

        }

        public String GenerateOperationName()
        {
            // The adjective and the animal are joined with no space between them.
            return GetName("adjective") + GetName("animal");
        }

        public String GenerateZeppelinName()
        {
            Int32 num = Helpers.RandInt(1, 10);
            String numStr = Helpers.GetNumeralString(num);
            // The numeral text from Helpers.GetNumeralString is sentence-cased before the
            // adjective and the word Zeppelin are added.
            numStr = Helpers.GetSentenceCase(numStr);

            return String.Format("{0} {1} Zeppelin", numStr, GetName("adjective"));
        }

        public String GenerateContractName()
        {
            String symbol;

            // The case picked sets the separator between two random numbers: case 2 with digit 4
            // gives something like 37-4-12345, and case 1 gives 37:12345.
            switch (Helpers.RandInt(0, 3))
            {
                case 0:
                    symbol = "-";
                    break;

                case 1:
                    symbol = ":";
                    break;

                case 2:
                    symbol = String.Format("-{0}-", Helpers.RandInt(0, 9));
                    break;

                default:
                    symbol = "";
                    break;
            }

            String numberpart = Helpers.RandInt(1, 99) + symbol + Helpers.RandInt(100, 99999);

            return String.Format("{0} {1} {2}", GetName("contract"), GetName("contracttype"), numberpart);
        }

        public String GenerateSquadName()
        {
            // Case 0 gives a possessive surname with a plural animal. Cases 1 to 3 start with an
            // ordinal squad number, and case 3 pluralises the adjective instead of the animal.
            switch (Helpers.RandInt(0, 4))
            {
                case 0:
                    return String.Format("{0}'s {1}", GetName("surname"), GetNamePlural("animal"));
                case 1:
                    return String.Format("{0} {1} {2}", GenerateSquadNumber(), GetName("adjective"), GetNamePlural("animal"));
                case 2:
                    return String.Format("{0} {1} {2}", GenerateSquadNumber(), GetName("adjective"), GetNamePlural("animal"));
                case 3:
                    return String.Format("{0} {1} {2}", GenerateSquadNumber(), GetName("animal"), GetNamePlural("adjective"));
                default:
                    return GetName("animal");
            }
        }

        public String GenerateSquadNumber()
        {
            // Three-digit numbers. The last digit decides the ending, but 11, 12 and 13 take "th".
            String numStr = Helpers.RandInt(100, 1000).ToString();
            char c = numStr[numStr.Length - 1];
            
            // 112 takes th because its tens digit is 1, while 121 becomes 121st and 203 becomes
            // 203rd.
            if (numStr[numStr.Length - 2] == '1' ||
                String.Compare(c.ToString(), "0", true) == 0 ||
                String.Compare(c.ToString(), "4", true) == 0 ||
                String.Compare(c.ToString(), "5", true) == 0 ||
                String.Compare(c.ToString(), "6", true) == 0 ||
                String.Compare(c.ToString(), "7", true) == 0 ||
                String.Compare(c.ToString(), "8", true) == 0 ||
                String.Compare(c.ToString(), "9", true) == 0)
            {

                return (numStr + "th");  
            }
            else if (String.Compare(c.ToString(), "1", true) == 0)
            {
                return (numStr + "st");
            }
            else if (String.Compare(c.ToString(), "2", true) == 0)
            {
                return (numStr + "nd");

            }
            else if (String.Compare(c.ToString(), "3", true) == 0)
            {
                return (numStr + "rd");
            }
            return numStr;
        }

        public String GenerateCityName()
        {
            String citystr = String.Empty;
            // A prefix word is added only when the random value is 0 or 1.
            if (Helpers.RandInt(0, 3) <= 1)
            {
                citystr += GetName("cityprefix") + " ";
            }

            // Two cityname entries are glued into one word before sentence casing, so ash and ford
            // would hand ashford to Helpers.GetSentenceCase.
            citystr += Helpers.GetSentenceCase(GetName("cityname") + GetName("cityname"));

            return citystr;
        }

        public String GeneratePersonName()
        {
            // The surname is placed before the initialname entry.
            return String.Format("{0} {1}", GetName("surname"), GetName("initialname"));
        }

        public String GenerateCareer()
        {
            return GetName("career");
        }

        public String GenerateScienceCareer()
        {
            return GetName("scicareer");
        }
    }
}
