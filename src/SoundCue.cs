using System;

namespace TalnoNo
{
    /// <summary>
    /// One cue of a sound file: the buffer indexes it may play and where its play order stands.
    /// </summary>
    public class SoundCue
    {
        public int[] Sounds;

        /// <summary>
        /// The position in Sounds of the sound played last.
        /// </summary>
        public int PlayHistory;

        public SoundCue(int[] sounds)
        {
            Sounds = sounds;
            PlayHistory = 0;
        }

        /// <summary>
        /// Puts the sounds in a new random order and starts again from the first.
        /// </summary>
        public void ShuffleArray()
        {
            for (int i = Sounds.Length - 1; i > 0; i--)
            {
                int j = Helpers.RandInt(0, i + 1);
                int swap = Sounds[i];
                Sounds[i] = Sounds[j];
                Sounds[j] = swap;
            }
            PlayHistory = 0;
        }

        public void UpdateHistory()
        {
            PlayHistory++;
        }
    }
}
