/*
 * Runs the game's real Game1 frame by frame without its run loop and checks menu navigation, ship
 * steering, firing, collisions, boost, repair and batteries. Held keys are written into MonoGame's
 * Keyboard through a non-public static method, and each frame is advanced with RunOneFrame.
 * Game1's private fields are then read or overwritten by name through reflection. Every test
 * starts from Start, which leaves the title menu showing, or from NewGame, which also taps Enter
 * on the first item. Parallel runs are turned off because each Game owns a GL context.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

// One Game at a time, with its GL context on the thread that made it.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Spazio3D.Tests
{
    // Drives the real Game1 with its real content: keys held, frames stepped, its fields read back.
    public class GameTests
    {
        /// <summary>
        /// Takes one List of Keys and sets it as the held-key state for the next frame. Step passes
        /// a fresh list each time, so keys from an earlier frame are not kept.
        /// </summary>
        static readonly MethodInfo setKeys = typeof(Keyboard).GetMethod("SetKeys", BindingFlags.NonPublic | BindingFlags.Static);

        // A variable time step makes each RunOneFrame exactly one Update and one Draw.
        static Game1 Start()
        {
            // A zero InactiveSleepTime keeps RunOneFrame from pausing when the test window is not
            // the active one.
            var game = new Game1 { IsFixedTimeStep = false, InactiveSleepTime = TimeSpan.Zero };
            // One empty frame brings the game up to its title menu before any test presses keys.
            Step(game);
            return game;
        }

        static Game1 NewGame()
        {
            var game = Start();
            // Enter works here only because Start leaves the first menu item selected.
            Tap(game, Keys.Enter);
            return game;
        }

        // One Update and Draw with these keys held.
        static void Step(Game1 game, params Keys[] keys)
        {
            setKeys.Invoke(null, new object[] { new List<Keys>(keys) });
            game.RunOneFrame();
        }

        static void Tap(Game1 game, Keys key)
        {
            // The empty frame that follows releases the key, so two Taps in a row count as two
            // separate presses.
            Step(game, key);
            Step(game);
        }

        static void StepWhile(Game1 game, Func<bool> condition)
        {
            // The 400-frame cap keeps a condition that never turns false from hanging the run. The
            // assertion after the call then reports the failure.
            for (int frame = 0; frame < 400 && condition(); frame++)
                Step(game);
        }

        static FieldInfo Field(string name)
        {
            // GetField returns null for a misspelt name, so Get and Set then throw
            // NullReferenceException instead of reading a default.
            return typeof(Game1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
        }

        static T Get<T>(Game1 game, string name)
        {
            return (T)Field(name).GetValue(game);
        }

        static void Set(Game1 game, string name, object value)
        {
            Field(name).SetValue(game, value);
        }

        static string Texture(Game1 game, string name)
        {
            // Checks visuals by texture asset name, since Name carries the asset name the content
            // was loaded under.
            return Get<Oggetto>(game, name).texture.Name;
        }

        [Fact]
        public void MenuSelectionWrapsAndLightsTheSelectedItem()
        {
            using (var game = Start())
            {
                Assert.Equal("menu_newgame_g", Texture(game, "newg"));
                // The selection index runs from 1 to 3 and wraps. Down from 3 goes to 1, and Up
                // from 1 goes back to 3. The highlighted item shows its "_g" texture.
                foreach (var (key, scelta, item, texture) in new[] {
                    (Keys.Down, 2, "how", "menu_how_g"), (Keys.Down, 3, "exit", "menu_exit_g"),
                    (Keys.Down, 1, "newg", "menu_newgame_g"), (Keys.Up, 3, "exit", "menu_exit_g") })
                {
                    Tap(game, key);
                    Assert.Equal(scelta, Get<int>(game, "scelta"));
                    Assert.Equal(texture, Texture(game, item));
                }
                // After the loop the selection is on 3, so the first item must be back to its
                // plain texture.
                Assert.Equal("menu_newgame", Texture(game, "newg"));
            }
        }

        [Fact]
        public void HowToOpensFromItemTwoAndBackspaceOrDeleteReturns()
        {
            using (var game = Start())
            {
                // Moves to item 2 once. Back and Delete are each checked by reopening the screen
                // from the same selection.
                Tap(game, Keys.Down);
                foreach (var back in new[] { Keys.Back, Keys.Delete })
                {
                    Tap(game, Keys.Enter);
                    Assert.True(Get<Oggetto>(game, "how").vivo);
                    Assert.Equal("howto", Texture(game, "sfondo"));
                    Tap(game, back);
                    Assert.False(Get<Oggetto>(game, "how").vivo);
                    Assert.Equal("titlescreen", Texture(game, "sfondo"));
                }
            }
        }

        [Fact]
        public void NewGameShowsTheShipAndFullBars()
        {
            using (var game = NewGame())
            {
                Assert.False(Get<bool>(game, "inizio"));
                Assert.Equal("background", Texture(game, "sfondo"));
                Assert.Equal("BlackBird", Texture(game, "ship"));
                // The ship's starting position, 720 by 800, is the baseline that the steering test
                // measures from.
                Assert.Equal(new Vector2(720, 800), Get<Oggetto>(game, "ship").posizione);
                Assert.Equal("BarraEnergia", Texture(game, "Ebar"));
                Assert.Equal("BarraEnergia", Texture(game, "Hbar"));
                Assert.Equal(466f, Get<float>(game, "ener"));
                Assert.Equal(466f, Get<float>(game, "healt"));
            }
        }

        [Fact]
        public void ShipSteersTiltsAndStopsAtTheEdges()
        {
            using (var game = NewGame())
            {
                var ship = Get<Oggetto>(game, "ship");
                Step(game, Keys.A);
                // Each A frame moves the ship 12 px and tilts it by 0.01. A D frame undoes both.
                Assert.Equal(708, ship.posizione.X);
                Assert.Equal(0.01f, Get<float>(game, "rotation"), 4);
                Step(game, Keys.D);
                Assert.Equal(720, ship.posizione.X);
                Assert.Equal(0f, Get<float>(game, "rotation"), 4);
                Step(game, Keys.Left);
                Step(game, Keys.Left);
                // Two Left frames cover the same 12 px as one A frame.
                Assert.Equal(708, ship.posizione.X);
                for (int frame = 0; frame < 50; frame++)
                    Step(game, Keys.D);
                // Fifty D frames from 708 would reach 1308, but the ship stops at 1152.
                Assert.Equal(1152, ship.posizione.X);
                for (int frame = 0; frame < 80; frame++)
                    Step(game, Keys.A);
                // Eighty A frames from 1152 would reach 192, but the ship stops at 288.
                Assert.Equal(288, ship.posizione.X);
            }
        }

        [Fact]
        public void SpaceFiresOneLaserThatCostsEnergyAndIsGoneOffTheTop()
        {
            using (var game = NewGame())
            {
                var laser = Get<Oggetto>(game, "laser");
                Tap(game, Keys.Space);
                Assert.True(laser.vivo);
                // A shot costs 5 energy, so 466 becomes 461.
                Assert.Equal(461f, Get<float>(game, "ener"));
                float y = laser.posizione.Y;
                Assert.True(y < 800);
                Tap(game, Keys.Space);
                Assert.True(laser.posizione.Y < y);
                // Space while the laser is still flying only moves it on. No second shot fires and
                // no energy is charged.
                Assert.Equal(461f, Get<float>(game, "ener"));
                StepWhile(game, () => laser.vivo);
                Assert.False(laser.vivo);
                Set(game, "ener", 0f);
                Tap(game, Keys.Space);
                // With energy at 0, Space fires nothing.
                Assert.False(laser.vivo);
            }
        }

        [Fact]
        public void LaserHitHidesBothAndTheAsteroidComesBackAtTheTop()
        {
            using (var game = NewGame())
            {
                var asteroid = Get<Oggetto>(game, "asteroid");
                var laser = Get<Oggetto>(game, "laser");
                // Moving the asteroid aside lets the first laser pass without a hit. At 520 the
                // second laser's path then crosses it.
                asteroid.posizione.X = 1000;
                Tap(game, Keys.Space);
                StepWhile(game, () => laser.vivo);
                asteroid.posizione.X = 520;
                Step(game);
                Assert.False(Get<bool>(game, "hit"));
                Assert.Equal("asteroid2", asteroid.texture.Name);
                Tap(game, Keys.Space);
                StepWhile(game, () => !Get<bool>(game, "hit"));
                Assert.Equal("button", Texture(game, "laser"));
                Assert.Equal("button", asteroid.texture.Name);
                float lastY = 0, grown = 0;
                // Tracks the asteroid until its Y stops rising, which marks its jump back to the
                // top. Meanwhile it records the largest scalaAsteroide seen.
                StepWhile(game, () => { bool falling = asteroid.posizione.Y > lastY; lastY = asteroid.posizione.Y; grown = Math.Max(grown, Get<float>(game, "scalaAsteroide")); return falling; });
                // The asteroid reappears at Y 300, with its scale grown past 0.2 and then reset
                // below 0.01.
                Assert.Equal(300, asteroid.posizione.Y);
                Assert.True(grown > 0.2f);
                Assert.True(Get<float>(game, "scalaAsteroide") < 0.01f);
            }
        }

        [Fact]
        public void AsteroidTouchingTheShipDrainsHealth()
        {
            using (var game = NewGame())
            {
                Get<Oggetto>(game, "asteroid").posizione = Get<Oggetto>(game, "ship").posizione;
                Step(game);
                Step(game);
                // Two frames of overlap take health from 466 to 465.8.
                Assert.Equal(465.8f, Get<float>(game, "healt"), 3);
            }
        }

        [Fact]
        public void BoostNeedsEnergyAndSpeedsTheAsteroid()
        {
            using (var game = NewGame())
            {
                var asteroid = Get<Oggetto>(game, "asteroid");
                Set(game, "ener", 0f);
                Step(game, Keys.LeftShift);
                Assert.Equal("background", Texture(game, "sfondo"));
                // With no energy, LeftShift leaves the background unchanged and the asteroid's
                // speed at 10.
                Assert.Equal(10f, asteroid.velocità);
                Set(game, "ener", 466f);
                Step(game, Keys.LeftShift);
                Assert.Equal("background_motion", Texture(game, "sfondo"));
                // With energy, boost raises the asteroid's speed from 10 to 14 and costs 5 energy.
                Assert.Equal(14f, asteroid.velocità);
                Assert.Equal(461f, Get<float>(game, "ener"));
                // Boost lasts only while the key is held. The first frame without it brings the
                // plain background back.
                Step(game);
                Assert.Equal("background", Texture(game, "sfondo"));
            }
        }

        [Fact]
        public void RepairMovesEnergyIntoHealthOnlyWhileBothAllow()
        {
            using (var game = NewGame())
            {
                Step(game, Keys.LeftControl);
                // At full health, repair uses no energy.
                Assert.Equal(466f, Get<float>(game, "ener"));
                Set(game, "healt", 400f);
                Step(game, Keys.LeftControl);
                // One repair frame adds 4.66 health, 1% of 466, for 5 energy. So 400 becomes
                // 404.66 and 466 becomes 461.
                Assert.Equal(404.66f, Get<float>(game, "healt"), 3);
                Assert.Equal(461f, Get<float>(game, "ener"));
                Set(game, "ener", 0f);
                Step(game, Keys.LeftControl);
                // With energy at 0, health stays at 404.66.
                Assert.Equal(404.66f, Get<float>(game, "healt"), 3);
            }
        }

        [Fact]
        public void BatteryFallsAfterLimiteRefillsEnergyAndTheNextOneIsDrawnAgain()
        {
            using (var game = NewGame())
            {
                var energy = Get<Oggetto>(game, "energy");
                for (int battery = 0; battery < 2; battery++)
                {
                    // Pushing intervallo past limite makes the next frame drop a battery. Energy
                    // is set to 100 so the refill can be seen.
                    Set(game, "intervallo", Get<int>(game, "limite") + 1);
                    Set(game, "ener", 100f);
                    Step(game);
                    Assert.True(energy.vivo);
                    Assert.Equal("battery1", energy.texture.Name);
                    // Moves the battery to the ship's X, 720, so it falls onto the ship.
                    energy.posizione.X = 720;
                    StepWhile(game, () => Get<float>(game, "ener") < 466);
                    Assert.Equal(466f, Get<float>(game, "ener"));
                    // Once energy is back at 466, the battery shows the "button" texture. The
                    // loop's second pass checks that a later battery is drawn again as battery1.
                    Assert.Equal("button", energy.texture.Name);
                    StepWhile(game, () => energy.vivo);
                    Assert.False(energy.vivo);
                }
            }
        }

        [Fact]
        public void EscapeOrEnterOnExitEndsTheGame()
        {
            using (var game = Start())
            {
                Step(game, Keys.Escape);
                // Escape on the title menu ends the game within one frame.
                Assert.True(Exiting(game));
            }
            using (var game = Start())
            {
                // Up from item 1 wraps to item 3. Selecting that item alone does not end the game,
                // but Enter on it does.
                Tap(game, Keys.Up);
                Assert.False(Exiting(game));
                Step(game, Keys.Enter);
                Assert.True(Exiting(game));
            }
        }

        // Game.Exit stops the platform's run loop, the one that Program's game.Run() returns from.
        // (Run itself can't be used here: a second Game's run loop deletes the GL context of a
        // disposed one and crashes inside Mesa.)
        static bool Exiting(Game1 game)
        {
            // Game's non-public Platform field holds the running platform. Its _isExiting counter
            // rises above 0 once Exit has been called.
            object platform = typeof(Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
            return (int)platform.GetType().GetField("_isExiting", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(platform) > 0;
        }
    }
}
