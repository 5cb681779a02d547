using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WindowsGame1.Tests
{
    public class GameTests
    {
        // Starts the real game as Program does; one Update and one Draw per frame.
        static Game1 Start()
        {
            // Disposing a game closes the sound device but leaves it marked as open: mark it closed.
            var state = typeof(SoundEffect).GetField("_systemState", BindingFlags.NonPublic | BindingFlags.Static);
            state.SetValue(null, Enum.ToObject(state.FieldType, 0));
            var game = new Game1();
            game.IsFixedTimeStep = false;
            Frames(game, 1);
            return game;
        }

        // Holds the given keys down for n frames.
        static void Frames(Game1 game, int n, params Keys[] keys)
        {
            var held = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            held.Clear();
            held.AddRange(keys);
            for (int i = 0; i < n; i++)
                game.RunOneFrame();
        }

        // Enter on the title, then again on the instructions.
        static void Play(Game1 game)
        {
            Frames(game, 1, Keys.Enter);
            Frames(game, 1);
            Frames(game, 1, Keys.Enter);
            Frames(game, 1);
        }

        // Steps play until the score or lives change, at most n frames.
        static void UntilHit(Game1 game, int n)
        {
            int score = Get<int>(game, "score"), life = Get<int>(game, "life");
            for (int i = 0; i < n && Get<int>(game, "score") == score && Get<int>(game, "life") == life; i++)
                Frames(game, 1);
        }

        static T Get<T>(Game1 game, string name)
        {
            return (T)typeof(Game1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
        }

        static void Set(Game1 game, string name, object value)
        {
            typeof(Game1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(game, value);
        }

        [Fact]
        public void StartsOnTitleWithMusic()
        {
            using var game = Start();
            Frames(game, 2);
            Assert.Equal(1000, game.GraphicsDevice.PresentationParameters.BackBufferWidth);
            Assert.Equal(700, game.GraphicsDevice.PresentationParameters.BackBufferHeight);
            Assert.Equal("<電腦遊戲設計 第四組 娜美尋寶記>", game.Window.Title);
            Assert.Equal(0, Get<int>(game, "enter"));
            var audio = Get<MyAudio>(game, "audio");
            audio.PauseBGM();
            Assert.True(audio.IsBgmPause());
        }

        [Fact]
        public void MusicStartsAgainAfterItsWaveEnds()
        {
            using var game = Start();
            var clock = Stopwatch.StartNew();
            while (clock.Elapsed.TotalSeconds < 3)
                Frames(game, 1);
            var audio = Get<MyAudio>(game, "audio");
            audio.PauseBGM();
            Assert.True(audio.IsBgmPause());
        }

        [Fact]
        public void RisingTreasureOnTheGroundIsCollected()
        {
            using var game = Start();
            Play(game);
            Set(game, "X", 0);
            Set(game, "Y", 0);
            Set(game, "Offset_Y", -880);
            UntilHit(game, 20);
            Assert.Equal(10, Get<int>(game, "score"));
            Assert.Equal(1, Get<int[]>(game, "array2")[0]);
        }
    }
}
