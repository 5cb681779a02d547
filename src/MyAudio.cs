/*
 * Wraps XACT audio: the constructor loads the engine settings, wave bank and sound bank from
 * Content and takes the background cue, PlaySound fires one-shot cues by name, and Update, called
 * once per frame, restarts the background music whenever it stops.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;


namespace WindowsGame1 {
    class MyAudio
    {
        AudioEngine ae; //XACT
        WaveBank wb; //WAV
        SoundBank sb;
        Cue bgm; //Cue

        public MyAudio()
        {
            ae = new AudioEngine(@"Content\newProject.xgs");

            
            wb = new WaveBank(ae, @"Content\Wave Bank.xwb");
            sb = new SoundBank(ae, @"Content\Sound Bank.xsb");

            bgm= sb.GetCue("backdropmusic");
        }
        public void PlaySound(String name)
        { 
            sb.PlayCue(name);
        }
        public void PauseBGM()
        {
            if (bgm.IsPlaying)
                bgm.Pause();
        }
        public void ResumeBGM()
        {
            if (bgm.IsPaused)
                bgm.Resume();
        }
        public void PlayBgm()
        {
            if (!bgm.IsPlaying)
            {
                // An XACT cue plays only once, so a new cue with the same name replaces bgm before
                // Play.
                bgm = sb.GetCue(bgm.Name);
                bgm.Play();
            }
        }
        public bool IsBgmPause() { return bgm.IsPaused; }
        public void Update()
        {
            // The engine must be pumped each frame for cue states such as IsStopped to change.
            ae.Update();
            if (bgm.IsStopped)
            {
            PlayBgm();
            }
        }
    }
}
