/*
 * Runs a full-screen game with two phases: a title menu with a how-to page, then play, where a
 * ship slides sideways, fires one laser at a time, and meets an asteroid and an occasional battery
 * that fall while their drawn scale grows. Update reads the keyboard and compares it with the
 * previous frame's state to catch fresh presses. It then changes shared fields that Draw reads:
 * inizio for menu versus play, scelta for the highlighted item, ener and healt for the two bars,
 * hit, and the scale values. Sprite looks change by reloading textures every frame. Assigning
 * tastieraPrecedente at the end of Update is what makes the press tests work.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Spazio3D
{
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        /// <summary>
        /// Ship rotation copied when a shot is fired; it decides whether and which way the laser
        /// drifts sideways.
        /// </summary>
        float rotemp;
        /// <summary>
        /// Milliseconds until the next battery appears, drawn from 10000 to 19999.
        /// </summary>
        int limite;

        Oggetto sfondo = new Oggetto();
        Oggetto newg = new Oggetto();
        Oggetto how = new Oggetto();
        Oggetto exit = new Oggetto();

        /// <summary>
        /// True while the menu is shown; it is set false once on starting a game, and nothing here
        /// sets it back.
        /// </summary>
        bool inizio = true;
        /// <summary>
        /// Set when the laser overlaps the asteroid; cleared by fuoriSchermo when a sprite leaves
        /// the bottom edge, or when the asteroid's Y is exactly the screen height.
        /// </summary>
        bool hit = false;

        /// <summary>
        /// Laser draw scale: set to 1 when firing, then multiplied by 0.929 on every Draw, so after
        /// 10 frames it is about 0.48.
        /// </summary>
        float scale = 0.5f;
        /// <summary>
        /// Amount added to scalaAsteroide and scalaBatteria on each Draw, so both sprites grow from
        /// scale 0 while they fall.
        /// </summary>
        float aScale = 0f;
        float bScale = 0f;
        float rotation = 0f;
        /// <summary>
        /// Energy and health both run from 0 to 466, and each value is also its bar's width in
        /// pixels, so a step of 4.66 is 1% of a bar.
        /// </summary>
        float ener = 466;
        float healt = 466;
        float scalaAsteroide = 0f;
        float scalaBatteria = 0f;
        int intervallo = 0;

        /// <summary>
        /// Highlighted menu item: 1 new game, 2 how-to, 3 exit.
        /// </summary>
        int scelta=1;

        Oggetto ship = new Oggetto();
        Oggetto laser = new Oggetto();
        Oggetto asteroid = new Oggetto();
        Oggetto Ebar = new Oggetto();
        Oggetto Hbar = new Oggetto();
        Oggetto energy = new Oggetto();

        Random random = new Random();

        KeyboardState tastiera = new KeyboardState();
        KeyboardState tastieraPrecedente = new KeyboardState();

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
        }

        protected override void Initialize()
        {
            // Sprite positions elsewhere are computed from these preferred sizes, so changing them
            // moves the layout.
            graphics.PreferredBackBufferWidth = 1440;
            graphics.PreferredBackBufferHeight = 900;
            graphics.IsFullScreen = true;
            graphics.ApplyChanges();

            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);

            sfondo.texture = Content.Load<Texture2D>("titlescreen");
            sfondo.posizione = new Vector2(0, 0);
            sfondo.vivo = true;
            newg.texture = Content.Load<Texture2D>("menu_newgame_g");
            // A centred origin with X at width/2 (720) centres each menu item horizontally.
            newg.origine = new Vector2(newg.texture.Width / 2, newg.texture.Height / 2);
            newg.posizione = new Vector2(graphics.PreferredBackBufferWidth / 2, 650);
            how.texture = Content.Load<Texture2D>("menu_how");
            how.origine = new Vector2(how.texture.Width / 2, how.texture.Height / 2);
            how.posizione = new Vector2(graphics.PreferredBackBufferWidth / 2,700);
            exit.texture = Content.Load<Texture2D>("menu_exit");
            exit.origine =  new Vector2(exit.texture.Width / 2, exit.texture.Height /2);
            exit.posizione = new Vector2(graphics.PreferredBackBufferWidth / 2,750);

            //definizione elementi gioco
            ship.texture = Content.Load<Texture2D>("button");
            // Temporary position; starting a game resets the ship to (720, 800).
            ship.posizione = new Vector2(700, 450);
            
            laser.texture = Content.Load<Texture2D>("lasergame_1");
            laser.origine = new Vector2(laser.texture.Width / 2, laser.texture.Height / 2);

            asteroid.texture = Content.Load<Texture2D>("button");
            // A bottom-centre origin makes posizione the asteroid's bottom edge, and collisione
            // uses origine.Y, the full height, as its radius base.
            asteroid.origine = new Vector2(asteroid.texture.Width / 2, asteroid.texture.Height);
            // random.Next excludes its upper bound, so X falls in the middle third, 480 to 959.
            asteroid.posizione.X = random.Next(graphics.PreferredBackBufferWidth/3, 2*(graphics.PreferredBackBufferWidth/3));
            asteroid.posizione.Y = 300;
            asteroid.velocità = 10;

            Ebar.texture = Content.Load<Texture2D>("button");
            Ebar.posizione = new Vector2(2, 48);

            Hbar.texture = Content.Load<Texture2D>("button");
            Hbar.posizione = new Vector2(2, 5);

            energy.texture = Content.Load<Texture2D>("battery1");
            energy.posizione.X = random.Next(graphics.PreferredBackBufferWidth / 3, 2 * (graphics.PreferredBackBufferWidth / 3));
            energy.posizione.Y = 300;
            energy.velocità = 10;

            limite = random.Next(10000, 20000);
        }

        protected override void UnloadContent()
        {
        }

        
        public void disegnatore(Oggetto forma)
        {
            // The destination rectangle keeps the texture's own size, so no scaling is applied.
            Rectangle rect = new Rectangle((int)forma.posizione.X, (int)forma.posizione.Y, forma.texture.Width, forma.texture.Height);

            spriteBatch.Draw(forma.texture, rect, null, forma.colore, forma.direzione, forma.origine, SpriteEffects.None, 1);
        }

        public void shipdrawer(Oggetto blackbird)
        {

            Rectangle rect = new Rectangle((int)blackbird.posizione.X, (int)blackbird.posizione.Y, blackbird.texture.Width, blackbird.texture.Height);

            // Rotation comes from the shared rotation field, not from the object's direzione, so
            // the ship tilts as it moves.
            spriteBatch.Draw(blackbird.texture, rect, null, blackbird.colore, rotation, blackbird.origine, SpriteEffects.None, 0f);
        }

        public void laserdrawer(Oggetto shot)
        {
            // The assignment inside the call shrinks scale each time the laser is drawn, so its
            // size depends on frames drawn since firing.
            spriteBatch.Draw(shot.texture, shot.posizione, null, shot.colore, rotation, shot.origine, scale=scale*0.929f, SpriteEffects.None, 1);
        }

        public void asteroidrawer(Oggetto forma)
        {
            // Each Draw adds aScale, starting from 0: at 0.001191 per frame the asteroid reaches
            // about 0.12 scale after 100 frames, and collisione reads this same scale.
            spriteBatch.Draw(forma.texture, forma.posizione, null, forma.colore, 0, forma.origine, scalaAsteroide = scalaAsteroide + aScale, SpriteEffects.None, 1);
        }

        public void batterydrawer(Oggetto forma)
        {
            spriteBatch.Draw(forma.texture, forma.posizione, null, forma.colore, 0, forma.origine, scalaBatteria = scalaBatteria + bScale, SpriteEffects.None, 1);
        }

        /// <summary>
        /// Returns true if any edge was crossed, and moves the sprite as a side effect: a side exit
        /// wraps X to the opposite edge, and a bottom exit respawns it at Y 300 in the middle third
        /// with a bottom-centre origin and clears hit. A top exit leaves forma where it is and
        /// loads "button" into laser, whatever forma is.
        /// </summary>
        public bool fuoriSchermo(Oggetto forma)
        {
            bool ris = false;
            if (forma.posizione.X < 0)
            {
                ris  = true;
                forma.posizione.X = graphics.PreferredBackBufferWidth;
            }

            if (forma.posizione.Y < 0)
            {
                ris  = true;
                laser.texture = Content.Load<Texture2D>("button");
            }

            if (forma.posizione.X > graphics.PreferredBackBufferWidth)
            {
                ris = true;
                forma.posizione.X = 0;
            }

            if (forma.posizione.Y > graphics.PreferredBackBufferHeight)
            {
                ris = true;
                forma.posizione.Y = 300;
                forma.posizione.X = random.Next(graphics.PreferredBackBufferWidth/3, 2*(graphics.PreferredBackBufferWidth/3));
                forma.origine = new Vector2(forma.texture.Width / 2, forma.texture.Height);
                hit = false;
            }


            return ris;
        }

        public bool collisione(Oggetto forma1, Oggetto forma2)
        {
            // These are circles in the plane at z = 0: forma1's radius is its origine.Y times the
            // asteroid's current draw scale. energy never has its origine set, so for the battery
            // the test reduces to its position lying within ship.origine.Y of the ship's position.
            BoundingSphere sfera1 = new BoundingSphere(new Vector3(forma1.posizione.X, forma1.posizione.Y, 0), forma1.origine.Y*scalaAsteroide);
            BoundingSphere sfera2 = new BoundingSphere(new Vector3(forma2.posizione.X, forma2.posizione.Y, 0), forma2.origine.Y);
            return sfera1.Intersects(sfera2);
        }
        
        public bool collisionespec(Oggetto forma1, Oggetto forma2)
        {
            // Horizontal overlap counts when either forma1's left or right edge lies inside
            // forma2's span shrunk by 20 px per side; for forma2 at X 500 with width 200 that span
            // is 520 to 680.
            bool risultato = ((forma1.posizione.X <= forma2.posizione.X + forma2.texture.Width - 20)
                            && (forma1.posizione.X >= forma2.posizione.X + 20))
                            ||
                            ((forma1.posizione.X + forma1.texture.Width <= forma2.posizione.X + forma2.texture.Width - 20)
                            && (forma1.posizione.X + forma1.texture.Width >= forma2.posizione.X + 20 ));
            if (risultato)
            {
                // Vertically only forma1's top is checked against forma2.Y + height − 220; there
                // is no lower limit.
                if ( forma1.posizione.Y <= forma2.posizione.Y + forma2.texture.Height - 220)
                    return true;
                else
                    return false;
            }
            else
                return false;
        }

        protected override void Update(GameTime gameTime)
        {
            tastiera = Keyboard.GetState();

            // While on the title page, the title background and laser texture are restored every
            // frame, which also undoes the how-to page once Delete or Backspace closes it.
            if ((inizio == true)&&(how.vivo == false))
            {
                sfondo.texture = Content.Load<Texture2D>("titlescreen");
                sfondo.posizione = new Vector2(0, 0);
                laser.texture = Content.Load<Texture2D>("button");
            }

            // The "_g" texture marks the highlighted item; all three are reloaded each frame so
            // the others switch back.
            if ((scelta == 1)&& inizio)
            {
                newg.texture = Content.Load<Texture2D>("menu_newgame_g");
                how.texture = Content.Load<Texture2D>("menu_how");
                exit.texture = Content.Load<Texture2D>("menu_exit");
            }
            // Excluding how.vivo keeps the menu items replaced while the how-to page is open.
            if ((scelta == 2) && (inizio) && (how.vivo==false))
            {
                newg.texture = Content.Load<Texture2D>("menu_newgame");
                how.texture = Content.Load<Texture2D>("menu_how_g");
                exit.texture = Content.Load<Texture2D>("menu_exit");
            }
            if ((scelta == 3) && (inizio))
            {
                newg.texture = Content.Load<Texture2D>("menu_newgame");
                how.texture = Content.Load<Texture2D>("menu_how");
                exit.texture = Content.Load<Texture2D>("menu_exit_g");
            }

            if (tastiera.IsKeyDown(Keys.Delete) && tastieraPrecedente.IsKeyUp(Keys.Delete))
                how.vivo = false;
            if (tastiera.IsKeyDown(Keys.Back) && tastieraPrecedente.IsKeyUp(Keys.Back))
                how.vivo = false;
            // Enter on item 2 opens the how-to page and swaps the menu items and background.
            if (tastiera.IsKeyDown(Keys.Enter) && tastieraPrecedente.IsKeyUp(Keys.Enter) && (scelta == 2))
            {
                how.vivo = true;

                sfondo.texture = Content.Load<Texture2D>("howto");
                newg.texture = Content.Load<Texture2D>("button");
                how.texture = Content.Load<Texture2D>("button");
                exit.texture = Content.Load<Texture2D>("button");
                
            }

            // A fresh Enter press on item 1 starts play: it sets up the ship at (720, 800), the
            // laser and both bars.
            if ((tastiera.IsKeyDown(Keys.Enter) && tastieraPrecedente.IsKeyUp(Keys.Enter)) && (scelta == 1) && (inizio==true))
            {
                newg.texture = Content.Load<Texture2D>("button");
                    how.texture = Content.Load<Texture2D>("button");
                    exit.texture = Content.Load<Texture2D>("button");
                   
                    inizio = false;
                    sfondo.texture = Content.Load<Texture2D>("background");
                    sfondo.posizione = new Vector2(0, 0);
                    ship.texture = Content.Load<Texture2D>("BlackBird");
                    ship.origine = new Vector2(ship.texture.Width / 2, ship.texture.Height / 2);
                    ship.posizione = new Vector2(720, 800);
                    ship.colore = Color.White;

                    laser.texture = Content.Load<Texture2D>("lasergame_1");
                    laser.origine = new Vector2(laser.texture.Width / 2, laser.texture.Height / 2);

                    Ebar.texture = Content.Load<Texture2D>("BarraEnergia");
                    Hbar.texture = Content.Load<Texture2D>("BarraEnergia");
            }

            // Holding LeftShift boosts: motion background and 4.66 energy per frame, only while
            // energy remains.
            if ((tastiera.IsKeyDown(Keys.LeftShift)) && (inizio == false)&&(ener>0))
            {
                    sfondo.texture = Content.Load<Texture2D>("background_motion");
                    sfondo.posizione = new Vector2(0, 0);

                    laser.texture = Content.Load<Texture2D>("lasergame_1");
                    laser.origine = new Vector2(laser.texture.Width / 2, laser.texture.Height / 2);

                    ener = ener - 4.66f;

                    
            }
            if (tastiera.IsKeyUp(Keys.LeftShift) && (inizio == false))
            {
                    sfondo.texture = Content.Load<Texture2D>("background");
                    sfondo.posizione = new Vector2(0, 0);

                    laser.texture = Content.Load<Texture2D>("lasergame_1");
                    laser.origine = new Vector2(laser.texture.Width / 2, laser.texture.Height / 2);
            }

            // Only a fresh Space press with energy left and no laser in flight fires; the shot
            // starts at the ship, costs 4.66, and records the current tilt.
            if ((tastiera.IsKeyDown(Keys.Space) && tastieraPrecedente.IsKeyUp(Keys.Space)) && (ener > 0))
            {
                    if (!laser.vivo)
                    {
                        laser.posizione = ship.posizione;
                        laser.velocità = 9.5f;
                        laser.vivo = true;
                        scale = 1f;
                        rotemp = rotation;
                        ener = ener - 4.66f;
                    }
            }
            if (laser.vivo)
            {
                // Speed grows 0.7 per frame from 9.5, reaching about 20 after 15 frames, and then
                // stops growing.
                if (laser.velocità < 20)
                {
                    laser.velocità = laser.velocità + 0.7f;
                }
                // laser.direzione is never assigned, so cos(0) = 1 and the laser rises by its full
                // speed each frame.
                laser.posizione.Y -= (float)Math.Cos(laser.direzione) * laser.velocità;
                laser.vivo = !fuoriSchermo(laser);
            }

            // Left is read from the previous frame's state, so it acts one frame after A would. X
            // stays above 295, and each step adds 0.01 of tilt.
            if (tastiera.IsKeyDown(Keys.A) || tastieraPrecedente.IsKeyDown(Keys.Left))
            {
                if (ship.posizione.X > 295)
                {
                    ship.posizione.X -= 12;
                    rotation = rotation + 0.01f;

                }
            }
            if (tastiera.IsKeyDown(Keys.D) || tastieraPrecedente.IsKeyDown(Keys.Right))
            {
                if (ship.posizione.X < graphics.PreferredBackBufferWidth - 295)
                {
                    ship.posizione.X += 12;
                    rotation = rotation - 0.01f;
                }
            }

            // A tilt past 0.05 (more than five frames of movement) makes the laser drift. With
            // direzione 0, (int)cos is 1 and (int)sin is 0, so only X changes, by speed/4: left
            // after moving right, right after moving left.
            if (laser.vivo && (rotemp < -0.05))
            {
                laser.posizione.X -= (int)Math.Cos(laser.direzione) * laser.velocità / 4f;
                laser.posizione.Y -= (int)Math.Sin(laser.direzione) * laser.velocità / 4f;
            }

            if (laser.vivo && (rotemp > 0.05))
            {
                laser.posizione.X += (int)Math.Cos(laser.direzione) * laser.velocità / 4f;
                laser.posizione.Y += (int)Math.Sin(laser.direzione) * laser.velocità / 4f;
            }

            // LeftControl turns energy into health at 4.66 per frame while health is below full.
            if ((tastiera.IsKeyDown(Keys.LeftControl) && healt < 466)&&(ener>0))
            {
                    ener = ener - 4.66f;
                    healt = healt + 4.66f;
            }

            // The cast also drops the fraction, so 466 − 4.66 = 461.34 is stored as 461.
            ener = (int)MathHelper.Clamp(ener, 0, 466);


            // During play the asteroid falls speed/4 per frame (10/4 = 2.5 px), and its scale
            // restarts at 0 when it wraps.
            if (inizio == false)
            {
                asteroid.texture = Content.Load<Texture2D>("asteroid2");
                asteroid.origine = new Vector2(asteroid.texture.Width / 2, asteroid.texture.Height);
                asteroid.posizione.X -= (int)Math.Sin(asteroid.direzione) * asteroid.velocità / 4f;
                asteroid.posizione.Y += (int)Math.Cos(asteroid.direzione) * asteroid.velocità / 4f;
                aScale = (0.0011910f);
                if (fuoriSchermo(asteroid))
                {
                    scalaAsteroide = 0;
                }
            }

            // Boost gives a second fall step; velocità is set to 14 and never set back, so later
            // frames fall 3.5 px even without boost.
            if (inizio == false && tastiera.IsKeyDown(Keys.LeftShift)&&(ener>0))
            {
                asteroid.texture = Content.Load<Texture2D>("asteroid2");
                asteroid.posizione.X -= (int)Math.Sin(asteroid.direzione) * asteroid.velocità / 4f;
                asteroid.posizione.Y += (int)Math.Cos(asteroid.direzione) * asteroid.velocità / 4f;
                asteroid.velocità = 14f;
                aScale = 0.001000009f;
                fuoriSchermo(asteroid);
            }

            // Frame times add up until they pass limite; then the battery reappears at scale 0 and
            // a new limite is drawn.
            intervallo += gameTime.ElapsedGameTime.Milliseconds;
            if (intervallo > limite)
            {
                intervallo = 0;
                scalaBatteria = 0;
                limite = random.Next(10000, 20000);
                energy.vivo = true;
                energy.texture = Content.Load<Texture2D>("battery1");
            }
            else
            {
                if ((energy.vivo == true)&&(inizio==false))
               {
                 energy.posizione.X -= (int)Math.Sin(energy.direzione) * energy.velocità / 4f;
                 energy.posizione.Y += (int)Math.Cos(energy.direzione) * energy.velocità / 4f;
                 energy.vivo = !fuoriSchermo(energy);
                 bScale = (0.0011910f);
                }
                // Under boost the battery takes a second step at speed 14 and grows about ten
                // times faster per frame (0.01 versus 0.00119).
                if ((energy.vivo == true)&&(inizio == false)&&(tastiera.IsKeyDown(Keys.LeftShift))&&(ener>0))
                {
                    energy.velocità = 14f;
                    energy.posizione.X -= (int)Math.Sin(energy.direzione) * energy.velocità / 4f;
                    energy.posizione.Y += (int)Math.Cos(energy.direzione) * energy.velocità / 4f;
                    energy.vivo = !fuoriSchermo(energy);
                    bScale = 0.01000009f;
                }
            }
            if (collisione(energy, ship))
            {
               // prova counts up from ener to 466, adding 1 to ener each time, so energy refills
               // to 466: from 300 that is 166 additions.
               for(float prova = ener; prova < 466; prova++)
                    ener+=1;
               
                
                energy.texture = Content.Load<Texture2D>("button");
            }

           
            // Each frame of asteroid contact takes 0.1 health and pushes the asteroid one more
            // step down.
            float danno = 0;
            if (collisione(asteroid, ship))
            {
                danno = 0.1f;
                asteroid.texture = Content.Load<Texture2D>("button");
                asteroid.posizione.X -= (int)Math.Sin(asteroid.direzione) * asteroid.velocità / 4f;
                asteroid.posizione.Y += (int)Math.Cos(asteroid.direzione) * asteroid.velocità / 4f;
                aScale = (0.0011910f);
                if (fuoriSchermo(asteroid))
                {
                    scalaAsteroide = 0;
                }
            }

            healt = healt - danno;

            // hit stays set, and both textures stay swapped each frame, until fuoriSchermo or the
            // exact-height check clears it.
            if(laser.vivo && collisionespec(laser,asteroid))
            {
                hit = true;
            }

            if (hit)
            {
                laser.texture = Content.Load<Texture2D>("button");
                asteroid.texture = Content.Load<Texture2D>("button");
            }

            //menu
            if (how.vivo == false)
            {
            if (tastiera.IsKeyDown(Keys.Down) && tastieraPrecedente.IsKeyUp(Keys.Down))
                   {
                       scelta++;
                       if (scelta > 3)
                       {
                           scelta = 1;
                       }
                   }
                   if ((tastiera.IsKeyDown(Keys.Up) && tastieraPrecedente.IsKeyUp(Keys.Up)))
                   {
                       scelta = scelta - 1;
                       if (scelta < 1)
                       {
                           scelta = 3;
                       }
                   }
            }

            if ((asteroid.posizione.Y == graphics.PreferredBackBufferHeight))
                hit = false;

            // Enter exits here without a fresh-press check whenever scelta is 3, during play as
            // well as in the menu.
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed || Keyboard.GetState().IsKeyDown(Keys.Escape) || (tastiera.IsKeyDown(Keys.Enter) && scelta==3))
                this.Exit();

            // Saving this frame's keys lets the next Update detect fresh presses.
            tastieraPrecedente = tastiera;

            base.Update(gameTime);
        }


        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Chartreuse);


            // With the default Begin, sprites are layered in call order, so the ship, drawn last,
            // sits on top.
            spriteBatch.Begin();

            disegnatore(sfondo);
            disegnatore(newg);
            disegnatore(how);
            disegnatore(exit);
            asteroidrawer(asteroid);
            // The bar texture is stretched to ener pixels wide and tinted green; health uses the
            // same scheme in red.
            spriteBatch.Draw(Ebar.texture, new Rectangle((int)Ebar.posizione.X, (int)Ebar.posizione.Y, (int)ener, Ebar.texture.Height), null, Color.Green, Ebar.direzione, Ebar.origine, SpriteEffects.None, 1);
            spriteBatch.Draw(Hbar.texture, new Rectangle((int)Hbar.posizione.X, (int)Hbar.posizione.Y, (int)healt, Hbar.texture.Height), null, Color.Red, Hbar.direzione, Hbar.origine, SpriteEffects.None, 1);
            if (laser.vivo)
                laserdrawer(laser);

            if (energy.vivo == true)
            {
                batterydrawer(energy);
            }
            shipdrawer(ship);

            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
