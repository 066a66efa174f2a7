// Stand-in for the maker's BMGLibrary.SoundManager, which is not in the repository (the real one
// played cues from an XACT audio project). This one plays plain PCM WAV files through MonoGame:
// cue NAME of category CAT is Content/<audio project>/<CAT>/<NAME>.wav, the categories being the
// folders under the audio project ("Music" and "Game").
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace BMGLibrary
{
    public class SoundManager : GameComponent
    {
        private readonly Dictionary<string, SoundEffect> effects = new Dictionary<string, SoundEffect>();
        private readonly Dictionary<string, string> categoryOf = new Dictionary<string, string>();
        private readonly Dictionary<string, float> volumes = new Dictionary<string, float>();
        private readonly Dictionary<string, SoundEffectInstance> playing = new Dictionary<string, SoundEffectInstance>();

        public SoundManager(Game game, string audioProject)
            : base(game)
        {
            string root = Path.Combine(AppContext.BaseDirectory, game.Content.RootDirectory, audioProject);
            foreach (string folder in Directory.GetDirectories(root))
            {
                string category = Path.GetFileName(folder);
                volumes[category] = 1f;
                foreach (string file in Directory.GetFiles(folder, "*.wav"))
                {
                    string cue = Path.GetFileNameWithoutExtension(file);
                    effects[cue] = SoundEffect.FromFile(file);
                    categoryOf[cue] = category;
                }
            }
        }

        public void Play(string cue)
        {
            Stop(cue);
            SoundEffectInstance instance = effects[cue].CreateInstance();
            instance.Volume = volumes[categoryOf[cue]];
            instance.Play();
            playing[cue] = instance;
        }

        public void Stop(string cue)
        {
            SoundEffectInstance instance;
            if (playing.TryGetValue(cue, out instance))
            {
                instance.Stop();
                instance.Dispose();
                playing.Remove(cue);
            }
        }

        public bool IsPlaying(string cue)
        {
            SoundEffectInstance instance;
            return playing.TryGetValue(cue, out instance) && instance.State == SoundState.Playing;
        }

        public void StopAll()
        {
            foreach (string cue in new List<string>(playing.Keys))
            {
                Stop(cue);
            }
        }

        public void SetVolume(string category, float value)
        {
            volumes[category] = value;
            foreach (KeyValuePair<string, SoundEffectInstance> pair in playing)
            {
                if (categoryOf[pair.Key] == category)
                {
                    pair.Value.Volume = value;
                }
            }
        }
    }
}
