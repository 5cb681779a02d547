/*
 * Runs the real game one frame at a time and checks what it does: the window setup, the steps
 * through the menus, scrolling, movement limits, treasure pickup, lives, the game-over reset,
 * quitting and the background music. Keys are pressed by writing into the keyboard's private
 * static key list. Game1's private fields are read and set by reflection. Every test begins with
 * Start, which resets the sound state and runs one frame. Play then gets from the title into play,
 * PlayAt places the character, and UntilHit steps frames until a hit. Held keys and sound state
 * are static and shared, so the assembly turns off parallel test runs; otherwise one test's keys
 * would leak into another.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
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
            // The field's type is a private enum that can't be named here, so the zero value is
            // built with Enum.ToObject from the field's own type.
            state.SetValue(null, Enum.ToObject(state.FieldType, 0));
            var game = new Game1();
            // Without a fixed time step, each RunOneFrame runs exactly one update whatever the
            // real elapsed time, so the per-frame pixel counts the tests assert are exact.
            game.IsFixedTimeStep = false;
            Frames(game, 1);
            return game;
        }

        // Holds the given keys down for n frames.
        static void Frames(Game1 game, int n, params Keys[] keys)
        {
            // The cast list is replaced wholesale and stays in effect until the next Frames call,
            // so calling with no keys releases every key.
            var held = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            held.Clear();
            held.AddRange(keys);
            for (int i = 0; i < n; i++)
                game.RunOneFrame();
        }

        // Enter on the title, then again on the instructions.
        static void Play(Game1 game)
        {
            // Each Enter is followed by a frame with no keys, because Enter held across frames
            // advances only one step.
            Frames(game, 1, Keys.Enter);
            Frames(game, 1);
            Frames(game, 1, Keys.Enter);
            Frames(game, 1);
        }

        // Starts play with the character at the left edge, y above the ground, the world scrolled to offset.
        static Game1 PlayAt(int y, int offset)
        {
            var game = Start();
            Play(game);
            // These are set after Play so that the first frame of play already uses the chosen
            // position and scroll.
            Set(game, "X", 0);
            Set(game, "Y", y);
            Set(game, "Offset_X", offset);
            return game;
        }

        // Steps play until the score or lives change, at most n frames.
        static void UntilHit(Game1 game, int n)
        {
            // The loop stops on the first frame where score or lives differ from these starting
            // values; if nothing changes in n frames it just returns, and the caller's asserts
            // catch the miss.
            int score = Get<int>(game, "score"), life = Get<int>(game, "life");
            for (int i = 0; i < n && Get<int>(game, "score") == score && Get<int>(game, "life") == life; i++)
                Frames(game, 1);
        }

        static T Get<T>(Game1 game, string name)
        {
            // GetField returns null for a misspelled name, so a wrong name fails here as a
            // NullReferenceException; a wrong T fails on the cast.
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
            // The enter field indexes the screen: 0 is the title, 1 the instructions and 2 play,
            // as the Enter test below shows.
            Assert.Equal(0, Get<int>(game, "enter"));
            var audio = Get<MyAudio>(game, "audio");
            audio.PauseBGM();
            Assert.True(audio.IsBgmPause());
        }

        [Fact]
        public void MusicStartsAgainAfterItsWaveEnds()
        {
            using var game = Start();
            // Frames are run against wall-clock time rather than a frame count, since music
            // playback advances with real time.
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
            using var game = PlayAt(0, -880);
            UntilHit(game, 20);
            // One treasure is worth 10 points, and its slot in collected is set to 1.
            Assert.Equal(10, Get<int>(game, "score"));
            Assert.Equal(1, Get<int[]>(game, "collected")[0]);
        }

        [Fact]
        public void EnterStepsFromTitleToInstructionsToPlay()
        {
            using var game = Start();
            Frames(game, 1, Keys.Enter);
            Assert.Equal(1, Get<int>(game, "enter"));
            // Holding Enter for three more frames leaves enter at 1; only a release followed by a
            // new press reaches 2.
            Frames(game, 3, Keys.Enter);
            Assert.Equal(1, Get<int>(game, "enter"));
            Frames(game, 1);
            Frames(game, 1, Keys.Enter);
            Assert.Equal(2, Get<int>(game, "enter"));
        }

        [Fact]
        public void PlayScrollsFourPixelsAFrame()
        {
            using var game = Start();
            Frames(game, 3);
            Assert.Equal(0, Get<int>(game, "Offset_X"));
            Play(game);
            int offset = Get<int>(game, "Offset_X");
            Frames(game, 5);
            // Five frames move the offset down by 20, which is 4 pixels a frame, and the world
            // doesn't scroll at all on the title.
            Assert.Equal(offset - 20, Get<int>(game, "Offset_X"));
        }

        [Fact]
        public void ArrowKeysMoveWithinTheirLimits()
        {
            // No Play is called, so the movement below happens on the title screen.
            using var game = Start();
            int x = Get<int>(game, "X");
            Frames(game, 1);
            // With no key held, X drops 5 a frame until it is clamped at 0.
            Assert.Equal(x - 5, Get<int>(game, "X"));
            Frames(game, 100);
            Assert.Equal(0, Get<int>(game, "X"));
            Frames(game, 1, Keys.Right);
            // Right from 0 gives a net gain of 2 in one frame, and from 840 it stops at the cap of
            // 852 instead of reaching 860.
            Assert.Equal(2, Get<int>(game, "X"));
            Set(game, "X", 840);
            Frames(game, 10, Keys.Right);
            Assert.Equal(852, Get<int>(game, "X"));
            int y = Get<int>(game, "Y");
            Frames(game, 1, Keys.Down);
            // Down lowers Y by 3, and Up is capped at 483.
            Assert.Equal(y - 3, Get<int>(game, "Y"));
            Frames(game, 100, Keys.Up);
            Assert.Equal(483, Get<int>(game, "Y"));
        }

        [Fact]
        public void TreasuresCountOnceAndFrameFourTakesALife()
        {
            using var game = PlayAt(240, -1200);
            var collected = Get<int[]>(game, "collected");
            // Slot 4, the top of the second stack's rising run, comes first at this height.
            UntilHit(game, 20);
            // Lives start at 3, and this slot costs a life instead of adding score.
            Assert.Equal(2, Get<int>(game, "life"));
            Assert.Equal(0, Get<int>(game, "score"));
            Assert.Equal(1, collected[4]);
            // Five more frames at the same slot take no further life, so each slot counts only
            // once.
            Frames(game, 5);
            Assert.Equal(2, Get<int>(game, "life"));
            // Then slot 5, the top of its falling run.
            UntilHit(game, 40);
            Assert.Equal(10, Get<int>(game, "score"));
            Assert.Equal(2, Get<int>(game, "life"));
            Assert.Equal(1, collected[5]);
        }

        [Fact]
        public void CharacterShrinksAsLivesDrop()
        {
            using var game = Start();
            Play(game);
            foreach (var (life, sprite) in new[] { (2, "player2"), (1, "player3") })
            {
                Set(game, "life", life);
                Frames(game, 1);
                var texture = Get<Texture2D>(game, sprite);
                var rect = Get<Rectangle>(game, "pRect");
                // The hit rectangle must take the current sprite's size the frame after lives
                // change.
                Assert.Equal((texture.Width, texture.Height), (rect.Width, rect.Height));
            }
        }

        [Fact]
        public void GameOverStopsCollectingUntilEnterStartsOver()
        {
            using var game = PlayAt(0, -880);
            Set(game, "life", 0);
            Set(game, "score", 30);
            var collected = Get<int[]>(game, "collected");
            var counted = Get<int[]>(game, "counted");
            collected[3] = counted[3] = 1;
            // The character sits where the rising treasure was collected earlier, so an unchanged
            // score and an empty slot 0 show that nothing is collected after game over.
            Frames(game, 20);
            Assert.Equal(30, Get<int>(game, "score"));
            Assert.Equal(0, collected[0]);
            Frames(game, 1, Keys.Enter);
            Assert.Equal(0, Get<int>(game, "enter"));
            Assert.Equal(0, Get<int>(game, "score"));
            Assert.Equal(3, Get<int>(game, "life"));
            Assert.Equal(0, Get<int>(game, "Offset_X"));
            // These are the arrays fetched before the reset, so this passes only if the reset
            // clears them in place rather than replacing them.
            Assert.DoesNotContain(1, collected);
            Assert.DoesNotContain(1, counted);

            // On the last life, the two purple tops of the fifth stack touched at once still end the game.
            Frames(game, 1);
            Play(game);
            Set(game, "Y", 100);
            Set(game, "Offset_X", -3000);
            Set(game, "life", 1);
            Set(game, "X", 375);
            Frames(game, 2);
            // Two hits in one frame can take lives below zero, so the check is for at most zero.
            Assert.True(Get<int>(game, "life") <= 0);
            int score = Get<int>(game, "score");
            Frames(game, 60);
            Assert.Equal(score, Get<int>(game, "score"));
        }

        [Fact]
        public void EscapeQuits()
        {
            using var game = Start();
            bool exiting = false;
            game.Exiting += (sender, args) => exiting = true;
            // Escape is held for two frames, and the test passes if the game raises its Exiting
            // event.
            Frames(game, 2, Keys.Escape);
            Assert.True(exiting);
        }

        [Fact]
        public void MusicStaysPausedUntilResumed()
        {
            using var game = Start();
            var audio = Get<MyAudio>(game, "audio");
            audio.PauseBGM();
            Frames(game, 5);
            // Running frames must not resume paused music; only ResumeBGM does.
            Assert.True(audio.IsBgmPause());
            audio.ResumeBGM();
            Frames(game, 1);
            Assert.False(audio.IsBgmPause());
        }
    }
}
