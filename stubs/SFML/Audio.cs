// Replacement for SFML.Net 1.6 over CSFML 2.5: SFML.Audio types (sound buffers, sounds, streamed music).
using System;
using System.IO;

namespace SFML.Audio
{
    public enum SoundStatus
    {
        Stopped,
        Paused,
        Playing
    }

    /// <summary>
    /// SFML.Net's SoundBuffer, Sound and Music are disposable and destroy their CSFML object. These
    /// classes have no Dispose or finalizer, so each native handle they create is never freed.
    /// </summary>
    public class SoundBuffer
    {
        internal IntPtr Handle;

        public SoundBuffer(string filename)
        {
            if (filename == null || !File.Exists(filename))
            {
                throw new Exception("Failed to load sound buffer from file \"" + filename + "\" (file not found)");
            }
            Handle = Native.sfSoundBuffer_createFromFile(filename);
            if (Handle == IntPtr.Zero)
            {
                throw new Exception("Failed to load sound buffer from file \"" + filename + "\"");
            }
        }
    }

    public class Sound
    {
        private IntPtr handle;
        private SoundBuffer buffer;

        public Sound()
        {
            handle = Native.sfSound_create();
        }

        public SoundBuffer SoundBuffer
        {
            get { return buffer; }
            set
            {
                buffer = value;
                Native.sfSound_setBuffer(handle, value != null ? value.Handle : IntPtr.Zero);
            }
        }

        public void Play()
        {
            Native.sfSound_play(handle);
        }

        public void Stop()
        {
            Native.sfSound_stop(handle);
        }

        public SoundStatus Status
        {
            get { return (SoundStatus)Native.sfSound_getStatus(handle); }
        }

        public float Volume
        {
            get { return Native.sfSound_getVolume(handle); }
            set { Native.sfSound_setVolume(handle, value); }
        }

        public float Pitch
        {
            get { return Native.sfSound_getPitch(handle); }
            set { Native.sfSound_setPitch(handle, value); }
        }

        public bool Loop
        {
            get { return Native.sfSound_getLoop(handle); }
            set { Native.sfSound_setLoop(handle, value); }
        }
    }

    public class Music
    {
        private IntPtr handle;

        public Music(string filename)
        {
            if (filename == null || !File.Exists(filename))
            {
                throw new Exception("Failed to load music from file \"" + filename + "\" (file not found)");
            }
            handle = Native.sfMusic_createFromFile(filename);
            if (handle == IntPtr.Zero)
            {
                throw new Exception("Failed to load music from file \"" + filename + "\"");
            }
        }

        public void Play()
        {
            Native.sfMusic_play(handle);
        }

        public void Stop()
        {
            Native.sfMusic_stop(handle);
        }

        public SoundStatus Status
        {
            get { return (SoundStatus)Native.sfMusic_getStatus(handle); }
        }

        public float Volume
        {
            get { return Native.sfMusic_getVolume(handle); }
            set { Native.sfMusic_setVolume(handle, value); }
        }

        public bool Loop
        {
            get { return Native.sfMusic_getLoop(handle); }
            set { Native.sfMusic_setLoop(handle, value); }
        }
    }
}
