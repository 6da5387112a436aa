using System;
using System.IO;
using System.Collections.Generic;
using SFML.Audio;
using SFML.Graphics;
using System.Windows.Forms;

namespace TalnoNo
{
    /// <summary>
    /// Loads sounds, maps cue names to buffers through the shader files, plays cues on a fixed pool
    /// of voices and manages fading music.
    /// </summary>
    public class AudioManager
    {
		private const string SOUNDFOLDER = "sounds";

		/// <summary>
		/// Size of the voice pool; when every voice is playing, a new sound is dropped.
		/// </summary>
		private const int MAXSIMULTANEOUSSOUNDS = 64;

		private const string SOUNDPATH = "content/sounds";
        private const string SHADERPATH = "content/data";
        private const string SOUNDEXTENSION = "ogg";
        /// <summary>
        /// The cue definition files are those with the "sounds" extension in content/data.
        /// </summary>
        private const string SHADEREXTENSION = "sounds";

		private int[] levelMusicIndexes;
		private int currentLevelMusicIndex;

		private Dictionary<string, int> soundDictionary;

		private SoundCue[] soundCues;
		private SoundBuffer[] soundBuffer;
        private Sound[] soundArray;

        private string[] rawfileNames;

		private MusicCue[] musicCues;

        private bool showAudioError = true;

		/// <summary>
		/// First up to four lines of music.txt are fixed tracks whose order matches MusicTypes;
		/// every line after that is level music, with its index kept in levelMusicIndexes.
		/// </summary>
		private string[] GetMusics()
		{
            List<string> musics = new List<string>();

            string result = Helpers.io.GetFileContents(Helpers.ContentPath("content", "data", "music.txt"));
            if (string.IsNullOrEmpty(result))
                return null;

			string[] ret = Helpers.CommentStrip(result);
			if (ret.Length <= 0) return null;

			// A file with four or fewer lines still loads but yields no level music.
			for (int i = 0; i < 4; i++)
			{
				if (i > ret.Length - 1)
					continue;
				musics.Add(ret[i]);
			}
			List<int> indx = new List<int>();
            for (int i = 4; i < ret.Length; i++)
            {
                musics.Add(ret[i]);
                indx.Add(musics.Count - 1);
            }
            this.levelMusicIndexes = indx.ToArray();

            return musics.ToArray();
        }

        public string[] RawFileNames
        {
            get
            {
                return rawfileNames;
            }
        }
        
        /// <summary>
        /// Constructor
        /// </summary>
        public AudioManager() { }

        public void GenerateListing()
        {
            GenerateRawFileListing();
        }

        /// <summary>
        /// Performs basic audio subsystem initialization
        /// </summary>
		public void Initialize()
        {
            //allocate iterable sound objects
            soundArray = new Sound[MAXSIMULTANEOUSSOUNDS];

            // Creating the voices is the first OpenAL call, so a broken audio install shows up
            // here.
            OpenALCheck();

            //generate dictionaries
            Dictionary<string, int> bufferDictionary /*AudioBuffer Name, Index*/ = new Dictionary<string, int>();

            //populate the dictionary with names, with indicies that refer to which buffer is assigned to that object
            GenerateBufferDictionary(bufferDictionary);

            //based on the sound shader file, generate an array of sound-shader objects that match a sound+name to a wavebuffer
            GenerateCueDictionary(bufferDictionary);
        }

        private void OpenALCheck()
        {
            try
            {
                for (int i = 0; i < soundArray.Length; i++)
                {
                    soundArray[i] = new Sound();
                }
            }
            catch
            {
                // Tries to delete a local openal32.dll first; the message then says whether it is
                // still there.
                string baseDir = System.IO.Directory.GetCurrentDirectory();
                string path = System.IO.Path.Combine(baseDir, "openal32.dll");
                // Try to delete
                StorageManager.DeleteFile(path);

                string url = "http://connect.creativelabs.com/openal/Downloads/Forms/AllItems.aspx";
                string msg = string.Empty;

                if (!System.IO.File.Exists(path))
                {
                    msg += "Atom Zombie Smasher had a catastrophic error initializing its audio component."
                    + "\n\nPlease re-install the OpenAL audio library:\nhttp://connect.creativelabs.com/openal";
                }
                else
                {
                    msg += String.Format("Atom Zombie Smasher had a catastrophic error initializing its audio component."
                        + "\n\nPlease delete (or rename) this file:\n{0}\nand re-install the OpenAL audio library:\nhttp://connect.creativelabs.com/openal", path);
                }

                msg += "\n\nDo you want to download the OpenAL library now?\n(The installer is named: \"oalinst\")";
                DialogResult res = MessageBox.Show(msg, "Something exploded", MessageBoxButtons.YesNo);
                // Yes opens the download page and shuts the game; No retries the voices only if
                // sound is enabled.
                if (res == DialogResult.Yes)
                {
                    Helpers.OpenBrowser(url);

                    // Force full shutdown of the program because trying to recover from this error is not possible
                    Assets.screenManager.OnClosed(null, null);
                    return;
                }

                // If the retry fails too, the exception leaves this handler uncaught.
                if (Constants.soundEnabled)
                {
                    for (int i = 0; i < soundArray.Length; i++)
                    {
                        soundArray[i] = new Sound();
                    }
                }
            }
        }

        /// <summary>
        /// Must run before InitializeSoundBuffer and Initialize; both depend on rawfileNames.
        /// </summary>
        private void GenerateRawFileListing()
        {
            if (!Constants.soundEnabled)
            {
                rawfileNames = new string[0];
                return;
            }

            // With sound off or no files this is an empty array, never null.
            rawfileNames = Helpers.io.GetFileNames(SOUNDPATH, SOUNDEXTENSION);

            if (rawfileNames == null || rawfileNames.Length <= 0)
            {
                rawfileNames = new string[0];
                return;
            }
        }
        
        public void InitializeSoundBuffer()
        {
            if (rawfileNames==null) return;
            if (rawfileNames.Length<=0) return;

            if (!Constants.soundEnabled)
                return;

            // Only sizes the array; each buffer is filled later by LoadSoundBuffer(index).
            this.soundBuffer = new SoundBuffer[rawfileNames.Length];
        }

        public void LoadSoundBuffer(int index)
        {
            if (!Constants.soundEnabled)
                return;

            string path = Helpers.ContentPath("content", SOUNDFOLDER, Assets.screenManager.audiomanager.RawFileNames[index]);
            try
            {
                this.soundBuffer[index] = new SoundBuffer(path);
            }
            catch
            {
                // If we already said something about this error, don't show "How to fix" again
                if (!showAudioError)
                    return;
                showAudioError = false;

                string msg = string.Format("Fatal error loading sound: \"{0}\"\n\n",Assets.screenManager.audiomanager.RawFileNames[index]);

                string baseDir = System.IO.Directory.GetCurrentDirectory();

                string dllPath = System.IO.Path.Combine(baseDir, "openal32.dll");

                if (!System.IO.File.Exists(dllPath))
                {
                    msg += "Please re-install the OpenAL audio library:\nhttp://connect.creativelabs.com/openal";
                }
                else
                {
                    // Fail is OK here. The following "if" handles user dialog to manually fix the problem
                    if (!StorageManager.DeleteFile(dllPath))
                    {
                        msg += string.Format("Please delete (or rename) this file:\n{0}\nand re-install the OpenAL audio library:\nhttp://connect.creativelabs.com/openal", dllPath);
                    }
                }

                string url = "http://connect.creativelabs.com/openal/Downloads/Forms/AllItems.aspx";
                msg += "\n\nDo you want to download the OpenAL library now?\n(The installer is named: \"oalinst\")";
                DialogResult res = MessageBox.Show(msg, "Something exploded", MessageBoxButtons.YesNo);
                if (res == DialogResult.Yes)
                {
                    Helpers.OpenBrowser(url);

                    // Force full shutdown of the program because trying to recover from this error is not possible
                    Assets.screenManager.OnClosed(null, null);
                    return;
                }

                Helpers.ErrorReport(msg);
            }
        }
        
        /// <summary>
        /// Creates a mapping between a raw audio file and all source file names found in the sound shader folder
        /// </summary>
        /// <param name="bufferDictionary">Dictionary of bufferIndex-rawFileName pairs</param>
		private void GenerateBufferDictionary(Dictionary<string, int> bufferDictionary)
        {
            if (rawfileNames == null || rawfileNames.Length <= 0) 
            {
                string showMessage = string.Format("Error accessing audio directory: \"{0}\"", SOUNDPATH);
                Assets.screenManager.console.AddMessage(showMessage);
                return;
            };
            
            // Each name loses its last four characters, e.g. "hit.ogg" becomes "hit"; cue files
            // refer to sounds by that name.
            for (int i = 0; i < rawfileNames.Length; i++)
            {
                string name = rawfileNames[i].Substring(0, rawfileNames[i].Length - 4);
                // Two files with the same name but different folders or case would clash here and
                // throw.
                bufferDictionary.Add(name, i);
            }
        }

        /// <summary>
        /// Parses the audio shader files to create a source<->cue link
        /// </summary>
		private void GenerateCueDictionary(Dictionary<string,int> bufferDictionary)
        {
            string[] fileNames = Helpers.io.GetFiles(SHADERPATH, SHADEREXTENSION);
            if (fileNames == null || fileNames.Length <= 0) return;

            List<string> namesEnumerated = new List<string>();
            List<SoundCue> cueEnumerated = new List<SoundCue>();

            for (int i = 0; i < fileNames.Length; i++)
            {
                string fileContents = Helpers.io.GetFileContents(fileNames[i]);
                if (string.IsNullOrEmpty(fileContents))
                    continue;

                fileContents = Helpers.io.RemoveEmptyLines(fileContents);
                // Padding keeps the parser going on the text after the last "}" at the end of the
                // file.
                fileContents += "     ";//hack to add an ending to the text so the parser works properly

                string[] names;
                SoundCue[] allCues;

                ParseShader(fileContents, bufferDictionary, out names, out allCues);

                for (int j = 0; j < names.Length; j++)
                {
                    namesEnumerated.Add(names[j]);
                }
                for (int j = 0; j < allCues.Length; j++)
                {
                    cueEnumerated.Add(allCues[j]);
                }
            }
            // Names and cues are added in pairs, so index i of each belongs to the same cue.
            this.soundCues = cueEnumerated.ToArray();
            this.soundDictionary = new Dictionary<string, int>();

            for (int i = 0; i < soundCues.Length; i++)
			{
                // A cue name defined twice in any cue file throws here.
                soundDictionary.Add(namesEnumerated[i], i);
			}

        }
        
        /// <summary>
        /// Takes the raw text of a sound shader file and converts it to a name, contents pair that can be used internaly as a sound shader
        /// </summary>
        /// <param name="fileContents"></param>
        /// <param name="names"></param>
        /// <param name="allCues"></param>
		private void ParseShader(string fileContents, Dictionary<string, int> bufferDictionary, out string[] names, out SoundCue[] allCues)
        {
            List<string> namesEnumerated = new List<string>();
            List<SoundCue> cueEnumerated = new List<SoundCue>();

            bool cont = true;
            while (cont)
            {
                //get names and text contents
                int bindx = fileContents.IndexOf("{", System.StringComparison.CurrentCultureIgnoreCase);
                if (bindx < 0) { cont = false; break; }

                string name = fileContents.Substring(0, bindx);
                name=name.Trim();

                fileContents = fileContents.Remove(0, bindx + 1);

                int eindx = fileContents.IndexOf("}", System.StringComparison.CurrentCultureIgnoreCase);
                if (eindx < 0) { cont = false; break; }

                string contents = fileContents.Substring(0, eindx);
                string[] fileNames = Helpers.CommentStrip(contents);

                fileContents = fileContents.Remove(0, eindx + 1);
                
                namesEnumerated.Add(name);

                List<int> sounds = new List<int>();
                for (int i = 0; i < fileNames.Length; i++)
                {
                    // An unknown sound name is reported and skipped; the cue may end with no
                    // sounds and then never plays.
                    int indx = Helpers.GetDictionaryIndex(fileNames[i], bufferDictionary);
                    if (indx >= 0)
                    {
                        sounds.Add(indx);
                    }
                    else
                    {
                        string showMessage = string.Format("Audio error: sound shader \"{0}\" cannot find audio file \"{1}\"",name,fileNames[i]);
                        Assets.screenManager.console.AddMessage(showMessage);
                    }
                }

                cueEnumerated.Add(new SoundCue(sounds.ToArray()));
            }

            names = namesEnumerated.ToArray();
            allCues = cueEnumerated.ToArray();
        }

        /// <summary>
        /// Returns a fresh Sound outside the voice pool built from the first sound of the cue, or
        /// null on any failure.
        /// </summary>
        public Sound GetSound(string cueName)
        {
            if (!Constants.soundEnabled)
                return null;

            try
            {
                int index = Helpers.GetDictionaryIndex(cueName, soundDictionary);
                int bufferIndex = soundCues[index].Sounds[0];
                Sound sound = new Sound();
                sound.SoundBuffer = soundBuffer[bufferIndex];
                return sound;
            }
            catch///ouch!
            {
                return null;
            }
        }

        /// <summary>
        /// Plays a sound cue using default parameters
        /// </summary>
        /// <param name="cueName">Name of cue to play</param>
		public void PlaySound(string cueName)
        {
            PlaySound(cueName, 1f);
        }

		/// <summary>
		/// Plays a sound cue using modifier(s)
		/// </summary>
		/// <param name="cueName">Name of cue to play</param>
		/// <param name="pitch">pitch</param>
		public void PlaySound(string cueName, float pitch)
        {
            int cueIndex = Helpers.GetDictionaryIndex(cueName, soundDictionary);
            if (cueIndex >= 0)
            {
				// Returns the buffer index to play, or -1 if the cue is empty.
				int playIndex = GetNextSoundIndex(cueIndex);
				if (playIndex < 0)
                    return;
				
				PlaySound(playIndex, pitch);
            }
            else
            {
                string msg = String.Format("Missing sound shader: \"{0}\"", cueName);
                Assets.screenManager.console.AddMessage(msg);
            }
        }

        private int GetNextSoundIndex(int cueIndex)
		{
			//get audioshader
			int count = soundCues[cueIndex].Sounds.Length;
			if (count <= 0) return -1;

			if (count <= 1)
                return soundCues[cueIndex].Sounds[0];
			
			// A cue with several sounds plays through its order once and reshuffles after the
			// last, so a sound is not repeated until the rest have played.
			if (soundCues[cueIndex].PlayHistory >= soundCues[cueIndex].Sounds.Length - 1)
				soundCues[cueIndex].ShuffleArray();
			else 
				soundCues[cueIndex].UpdateHistory();

			return soundCues[cueIndex].Sounds[soundCues[cueIndex].PlayHistory];
        }

		/// <param name="bufferIndex"></param>
		/// <param name="pitch"></param>
		private void PlaySound(int bufferIndex, float pitch)
		{
            if (!Constants.soundEnabled)
                return;

            // Takes the first stopped voice; paused voices are never reused.
            for (int i = 0; i < soundArray.Length; i++)
            {
                if (soundArray[i].Status == SoundStatus.Stopped)
                {
                    soundArray[i].SoundBuffer = soundBuffer[bufferIndex];
                    // Volume and pitch are set right after Play, on the already playing voice.
                    soundArray[i].Play();
                    soundArray[i].Volume = Constants.optionsData.soundVolume * Constants.systemVolumeModifier;
                    soundArray[i].Pitch = pitch;
                    break;
                }
            }
        }

		/// <summary>
		/// Handles state transitions for all active music
		/// </summary>
		/// <param name="elapsedTime"></param>
        public void Update(float elapsedTime)
        {
			// Call every frame; fade-outs only move forward here.
			if (musicCues == null)
				return;
			if (musicCues.Length <= 0)
				return;
            
			for (int i = 0; i < musicCues.Length; i++)
			{
                musicCues[i].Update(elapsedTime, Constants.optionsData.musicVolume);
			}
        }

		/// <summary>
		/// Loads music files that are defined by a text file
		/// </summary>
		public void LoadMusic()
        {
            if (!Constants.soundEnabled)
                return;

            List<MusicCue> musicCues = new List<MusicCue>();

			string[] musicNames = GetMusics();
			if (musicNames == null || musicNames.Length <= 0) 
            {
				return;
			}

			for (int i = 0; i < musicNames.Length; i++)
			{
				MusicCue musicCue = LoadMusicFile(musicNames[i]);
				if (musicCue != null)
					musicCues.Add(musicCue);
			}
            
            // Cues that failed to load are left out, so indexes shift and the fixed tracks no
            // longer match MusicTypes.
            this.musicCues = musicCues.ToArray();
        }

		/// <summary>
		/// Loads the named music file
		/// </summary>
		/// <param name="filename">File name</param>
		private MusicCue LoadMusicFile(string filename)
        {
            MusicCue mCue = new MusicCue();
            if (mCue.Initialize(filename))
                return mCue;

			return null;
        }

		/// <summary>
		/// Plays the level music (based on a level index) from the current list of music
		/// </summary>
		public void PlayLevelMusic()
        {
			if (this.musicCues == null || this.musicCues.Length <= 0)
				return;
			if (this.levelMusicIndexes == null)
				return;
			if (this.levelMusicIndexes.Length <= 0)
				return;
            // Out-of-range indexes play nothing instead of throwing.
            if (this.currentLevelMusicIndex < 0 || this.currentLevelMusicIndex > this.levelMusicIndexes.Length - 1)
				return;
			if (this.levelMusicIndexes[this.currentLevelMusicIndex] < 0 || this.levelMusicIndexes[this.currentLevelMusicIndex] > this.musicCues.Length - 1)
				return;

			//play music cue
			string name = this.musicCues[this.levelMusicIndexes[currentLevelMusicIndex]].Name;
            PlayMusic(name);
        }

		public void LevelMusicIncrement()
        {
			if (this.musicCues == null || this.musicCues.Length <= 0)
				return;
			if (this.levelMusicIndexes == null)
				return;
			if (this.levelMusicIndexes.Length <= 0)
				return;

			// Wraps back to the first level track after the last.
			this.currentLevelMusicIndex++;
			if (currentLevelMusicIndex > levelMusicIndexes.Length - 1)
				this.currentLevelMusicIndex = 0;
        }

		/// <summary>
		/// Plays the music identified by MusicTypes
		/// </summary>
		public void PlayMusic(MusicTypes musicType)
        {
            if (this.musicCues == null) return;
            if (this.musicCues.Length <= 0) return;
            int typeIndex = (int)musicType;
            // A MusicTypes value past the loaded cues plays nothing.
            if (typeIndex > this.musicCues.Length - 1) return;
            string name = this.musicCues[typeIndex].Name;

            PlayMusic(name);
        }

        /// <summary>
        /// Plays the music identified by a filename
        /// </summary>
        /// <param name="musicName">Filename</param>
		private void PlayMusic(string musicName)
        {
            if (this.musicCues == null || this.musicCues.Length <= 0)
                return;

			int index = GetMusicIndex(musicName);
			if (index < 0)
            {
                string msg = String.Format("Audiomanager: music cue \"{0}\" not found.", musicName);
                Assets.screenManager.console.AddMessage(msg);
                return;
            }
            
            // Fades out the rest, then starts the new cue; a cue that was active restarts from the
            // start at full volume.
            StopAllMusic();
            musicCues[index].Play();
        }

		/// <summary>
		/// Sets the termination state of all the music in the game's collection
		/// </summary>
		public void KillAllMusic()
        {
            if (musicCues == null || musicCues.Length <= 0)
                return;

            for (int i = 0; i < musicCues.Length; i++)
            {
                // Stops at once but leaves the state; Update may still lower the volume.
                musicCues[i].Kill();
            }
        }

		/// <summary>
		/// Sets the termination state of all the music in the game's collection
		/// </summary>
		public void StopAllMusic()
        {
            if (musicCues == null || musicCues.Length <= 0)
                return;

            for (int i = 0; i < musicCues.Length; i++)
            {
                musicCues[i].Fadeout();
            }
        }
        
        /// <summary>
        /// Matches a named music file with its index in the music collection
        /// </summary>
		private int GetMusicIndex(string filename)
        {
            if (this.musicCues == null || this.musicCues.Length <= 0)
                return -1;

            for (int i = 0; i < musicCues.Length; i++)
            {
                // Names match ignoring case.
                if (String.Compare(filename, musicCues[i].Name, true) == 0)
                    return i;
            }

            return -1;
        }

    }

    /// <summary>
    /// Type of specific music file
    /// </summary>
    internal class MusicCue
    {
		private const string MUSICFOLDER = "music";
        /// <summary>
        /// Rate given to Helpers.Transition for the fade-out.
        /// </summary>
        private const float MUSICFADETIME = 1.8f;
		
        enum MusicState
		{
			dormant,
			active,
			fadeOut,
		}

		private Music cue;
        private string name;

        private float fadeModifier;

		MusicState musicState;

        public string Name
        {
            get
            {
                return name;
            }
        }

		/// <summary>
		/// Loads a file as a music source
		/// </summary>
		/// <param name="filename">File name to load</param>
		public bool Initialize(string filename)
        {
            if (!Constants.soundEnabled)
                return false;

            try
            {
                // The file name comes without extension; ".ogg" is added and the track loops.
                cue = new Music(Helpers.ContentPath("content", MUSICFOLDER, filename + ".ogg"));
                cue.Loop = true;
            }
            catch
            {
                return false;
            }

            name = filename;

            return true;
        }

		/// <summary>
		/// Handles volume fading and other transition properties of the music file
		/// </summary>
		/// <param name="elapsedTime"></param>
        public void Update(float elapsedTime, int volume)
        {
            // Volume is set before the fade step, so each change is heard one frame late.
            cue.Volume = volume * fadeModifier * Constants.systemVolumeModifier;

            if (musicState == MusicState.fadeOut)
            {
                if (fadeModifier > 0f)
                {
                    fadeModifier = Helpers.Transition(elapsedTime, fadeModifier, -MUSICFADETIME);
                    // When the fade reaches zero the track stops but stays in fadeOut until Play
                    // is called.
                    if (fadeModifier <= 0f)
                        cue.Stop();
                }
            }
        }

		/// <summary>
		/// Force the termination of the music immediately
		/// </summary>
        public void Kill()
        {
            if (cue.Status == SoundStatus.Playing)
                cue.Stop();
        }

		/// <summary>
		/// Holds the music for a short time then transitions to a stop
		/// </summary>
        public void Fadeout()
        {
			// Only an active cue starts fading; a cue that is dormant or already fading is left
			// alone.
			if (this.musicState == MusicState.active)
				this.musicState = MusicState.fadeOut;
        }

		/// <summary>
		/// Plays this music file
		/// </summary>
        public void Play()
        {
            musicState = MusicState.active;
            fadeModifier = 1f;
            // Stopping first restarts the track from the beginning rather than continuing.
            if (cue.Status == SoundStatus.Playing) 
                cue.Stop();
            cue.Play();
        }
    }
}
