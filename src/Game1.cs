using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace WindowsGame1
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>

    public class Game1 : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        Texture2D mySpriteTexture;
        Texture2D start;
        Texture2D intro;
        Texture2D treasure, player1, player2, player3, player4;
        Texture2D heart, over;
        Rectangle pRect;
        int dx;
        /// <summary>
        /// Decremented by 4 on every frame drawn during play, so the world scrolls left. A restart
        /// sets it back to 0.
        /// </summary>
        int Offset_X = 0;
        /// <summary>
        /// X is the character's left edge in pixels. Update keeps it between about 0 and 852.
        /// </summary>
        int X = 480;
        /// <summary>
        /// Y is the height above the ground line: a larger Y draws the character higher on screen.
        /// </summary>
        int Y = 300;
        bool right = false;
        /// <summary>
        /// Source frames from the treasure sheet, 85 px apart and 80 px wide. Frame 4 starts at
        /// x=340.
        /// </summary>
        Rectangle[] dRect = new Rectangle[5];
        /// <summary>
        /// Stack heights. Each entry produces a rising run and then a falling run of that many
        /// treasures.
        /// </summary>
        int[] stackHeights = new Int32[] { 1, 3, 6, 4, 2, 1, 3, 5, 1, 4, 6, 5, 3, 6, 1, 1, 4, 2, 3, 4,   1, 3, 6, 4, 2, 1, 3, 5, 1, 4, 6, 5, 3, 6, 1, 1, 4, 2, 3, 4 };
        /// <summary>
        /// Start offsets for the stacks. Stack ii begins at 1000 + stackStarts[ii-1]*160 px, so
        /// stackStarts[0]=1 puts stack 1 at 1160. This array needs at least stackHeights.Length-1 entries.
        /// </summary>
        int[] stackStarts = new Int32[] { 1, 4, 10, 14, 16, 17, 20, 25, 26, 30, 36, 41, 44, 50, 51, 52, 56, 58, 61, 65,  1, 4, 10, 14, 16, 17, 20, 25, 26, 30, 36, 41, 44, 50, 51, 52, 56, 58, 61, 65 };
        /// <summary>
        /// Set to 1 when a treasure slot is collected, which stops it from being drawn. The largest
        /// slot index reached is 131, inside the 200 entries.
        /// </summary>
        int[] collected = new int[200];
        /// <summary>
        /// Marks slots that have already played the sound and changed the score or lives, so each
        /// slot counts once.
        /// </summary>
        int[] counted = new int[200];
        int score = 0;
        /// <summary>
        /// Screen state: 0 is the title, 1 the instructions, 2 play.
        /// </summary>
        int enter = 0;
        int life = 3;
        private MyAudio audio;
        SpriteFont Font1;
        Vector2 textpos;
        KeyboardState oldState;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            Window.Title = "<電腦遊戲設計 第四組 娜美尋寶記>";
            IsMouseVisible = true;//滑鼠可見
            Window.AllowUserResizing = false;
            graphics.PreferredBackBufferWidth = 1000;//寬
            graphics.PreferredBackBufferHeight = 700;//高
            int x;
            for (x=0;x<dRect.Length;x++)
                dRect[x] = new Rectangle(x * 85, 0, 80, 85);
            // MyAudio opens its files straight from the Content folder, so background music can
            // start here before LoadContent runs.
            audio = new MyAudio();
            audio.PlayBgm();
           
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);
            mySpriteTexture = Content.Load<Texture2D>("background");
            start =Content.Load<Texture2D>("cover");//讀取圖片
            intro = Content.Load<Texture2D>("intro");
            player1 = Content.Load<Texture2D>("nami-big");
            player2 = Content.Load<Texture2D>("nami-middle");
            player3 = Content.Load<Texture2D>("nami-small");
            player4 = Content.Load<Texture2D>("gameover-pic");
            over = Content.Load<Texture2D>("game over");
            treasure = Content.Load<Texture2D>("treasure");//讀取圖片
            Font1 = Content.Load<SpriteFont>("SpriteFont1");
            heart = Content.Load<Texture2D>("life");
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Allows the game to exit
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back ==
                ButtonState.Pressed)
                this.Exit();


            KeyboardState keys = Keyboard.GetState();
            if (keys.IsKeyDown(Keys.Right) && X <= 850)
                X += 2;
            if (keys.IsKeyDown(Keys.Up) && Y <= 480)
            {
                Y += 3;
            }
            if (keys.IsKeyDown(Keys.Down) && Y >= 0)
            {
                Y-=3 ;
            }
            // When Right is not held the character drifts left 5 px per update, against +2 while
            // Right is held.
            if (X > 0 && !keys.IsKeyDown(Keys.Right))
                X -= 5;
            if (keys.IsKeyDown(Keys.Escape))
                this.Exit();

            audio.Update();

            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            int screenWidth = graphics.GraphicsDevice.Viewport.Width;
            int screenHeight = graphics.GraphicsDevice.Viewport.Height;
            int b = 0;
            textpos = new Vector2(800, 50);
            String text = "Grade: " + score.ToString();
            Vector2 FontOrigin = Font1.MeasureString(text) / 2;
            spriteBatch.Begin();
            KeyboardState keyState = Keyboard.GetState();
            Vector2 v2 = new Vector2(0, 0);
            if (enter == 0)
                spriteBatch.Draw(start, v2, Color.White);//起始畫面
            // Comparing with the previous state means holding Enter advances only one screen.
            if (keyState.IsKeyDown(Keys.Enter) && oldState.IsKeyUp(Keys.Enter) && enter == 0)
            {
                enter = 1;
                // Storing the state now makes the Enter check for state 1 below fail in this same
                // frame, so the title does not skip the instructions.
                oldState = keyState;
            }
            if (enter == 1)
            {
                spriteBatch.Draw(intro, v2, Color.White);
                if (keyState.IsKeyDown(Keys.Enter) && oldState.IsKeyUp(Keys.Enter) )
                {
                    enter = 2;
                    // Same reason: stops the restart check further down from firing on this
                    // keypress.
                    oldState = keyState;
                }
            }
            if (enter==2)
            {
            //設定開始
                Offset_X -=4 ;//背景卷軸
                //畫背景
                for (int a = -1; a <= screenWidth / mySpriteTexture.Height + 1; a++)
                {
                    for (int b1 = -1; b1 <= screenHeight / mySpriteTexture.Width + 1; b1++)
                    {
                        // C# remainder keeps the sign, so the shift stays within one tile to the
                        // left. With a width of 256 and an offset of -300 the shift is -44.
                        spriteBatch.Draw(mySpriteTexture, new Vector2(a * mySpriteTexture.Width + Offset_X % mySpriteTexture.Width, b1 * mySpriteTexture.Height), Color.White);
                    }
            //設定結束
            //畫寶藏
                    if (life > 0)
                    { 
                        for( int ii=0 ;ii< stackHeights.Length;ii++)
                        { 
                            if (ii>0)
                            { 
                             // b is the first slot index of this stack's rising run, so that runs
                             // get separate entries in collected and counted.
                             b = stackStarts[ii-1]*2;
                             dx= 1000+stackStarts[ii-1]*2*80;
                            }
                            else
                            {
                                b = 0;
                                dx=1000;
                            }
                            for (int a1 = 0; a1 < stackHeights[ii]; a1++)
                            {
                                // Each step of the rising run moves 80 px right and 85 px up.
                                Rectangle dRect1 = new Rectangle(dx + 80 * a1 + Offset_X, graphics.PreferredBackBufferHeight - 85 - 70 - 85 * a1, 80, 85);
                                //判斷有無碰撞
                                if (pRect.Intersects(dRect1))
                                {
                                    collected[a1 + b] = 1;
                                    if (collected[a1 + b] == 1 && counted[a1 + b] == 0)
                                    {
                                        audio.PlaySound("chimes");
                                        counted[a1 + b] = 1;
                                        // Every slot whose index mod 5 is 4 takes a life, and it
                                        // uses sprite frame 4. Every other slot adds 10 points.
                                        if ((a1 + b) % 5 == 4)
                                            life--;
                                        else
                                            score += 10;
                                    }
                                }
                                if (collected[a1 + b] == 0)
                                    spriteBatch.Draw(treasure, dRect1, dRect[(a1 + b) % 5], Color.White);//畫一般寶藏
                            }
                            if (ii > 0)
                            {
                                // Moves b and dx past the rising run, so the falling run starts
                                // right after it. For ii=0 and stackHeights[0]=1 that gives b=1 and
                                // dx=1080.
                                b = stackStarts[ii - 1] * 2 + stackHeights[ii];
                                dx = 1000 + stackStarts[ii - 1] * 80 * 2 + stackHeights[ii] * 80;
                            }
                            else
                            { 
                                b = stackHeights[ii];
                                dx =1000 +stackHeights[ii]*80;
                            }
                            // With height 700, a1 = stackHeights[ii]-1 is the lowest tile at y=545, and
                            // each lower a1 sits 85 px higher.
                            for (int a1 = stackHeights[ii] - 1; a1 >= 0; a1--)
                            {
                                Rectangle dRect2 = new Rectangle(dx + 80 * a1 + Offset_X, graphics.PreferredBackBufferHeight - 70 - 85 * (stackHeights[ii] - a1), 80, 85);
                                if (pRect.Intersects(dRect2))
                                {
                                    collected[a1 + b] = 1;
                                    if (collected[a1 + b] == 1 && counted[a1 + b] == 0)
                                    {
                                        audio.PlaySound("chimes");
                                        counted[a1 + b] = 1;
                                        if ((a1 + ii) % 5 == 4)
                                            life--;
                                        else
                                            score += 10;
                                    }
                                }
                                if (collected[a1 + b] == 0)
                                    spriteBatch.Draw(treasure, dRect2, dRect[(a1 + ii) % 5], Color.White);
                            }
                            if (ii == stackHeights.Length)
                            {
                                life = 1;
                            }
                        }

                        // The sprite shrinks as lives drop. A life of 1 or below uses the smallest
                        // sprite.
                        if (life == 3)
                        {
                            if (keyState.IsKeyDown(Keys.Left))
                            {
                                // The sprite height is subtracted, so the bottom edge stays at 670
                                // - Y for every sprite size. pRect is set after the treasures have
                                // been tested, so hits use the rectangle from the previous pass.
                                Vector2 position = new Vector2(X, graphics.PreferredBackBufferHeight - player1.Height - 30 - Y);//角色原始位置
                            spriteBatch.Draw(player1, position, Color.White);//畫角色
                            pRect = new Rectangle((int)position.X, (int)position.Y, player1.Width, player1.Height);//角色矩形
                        }
                        else if (keyState.IsKeyDown(Keys.Right))
                        {
                            Vector2 position = new Vector2(X, graphics.PreferredBackBufferHeight - player1.Height - 30 - Y);//角色原始位置
                            spriteBatch.Draw(player1, position, Color.White);//畫角色
                            pRect = new Rectangle((int)position.X, (int)position.Y, player1.Width, player1.Height);//角色矩形
                        }
                        else
                             {
                            Vector2 position = new Vector2(X, graphics.PreferredBackBufferHeight - player1.Height - 30 - Y);//角色原始位置
                            spriteBatch.Draw(player1, position, Color.White);//畫角色
                            pRect = new Rectangle((int)position.X, (int)position.Y, player1.Width, player1.Height);//角色矩形
                             }
                        }
                        else if (life == 2)
                        {
                            if (keyState.IsKeyDown(Keys.Left))
                        {
                            Vector2 position = new Vector2(X, graphics.PreferredBackBufferHeight - player2.Height - 30 - Y);//角色原始位置
                            spriteBatch.Draw(player2, position, Color.White);//畫角色
                            pRect = new Rectangle((int)position.X, (int)position.Y, player2.Width, player2.Height);//角色矩形
                        }
                        else if (keyState.IsKeyDown(Keys.Right))
                        {
                            Vector2 position = new Vector2(X, graphics.PreferredBackBufferHeight - player2.Height - 30 - Y);//角色原始位置
                            spriteBatch.Draw(player2, position, Color.White);//畫角色
                            pRect = new Rectangle((int)position.X, (int)position.Y, player2.Width, player2.Height);//角色矩形
                        }
                        else
                        {
                            Vector2 position = new Vector2(X, graphics.PreferredBackBufferHeight - player2.Height - 30 - Y);//角色原始位置
                            spriteBatch.Draw(player2, position, Color.White);//畫角色
                            pRect = new Rectangle((int)position.X, (int)position.Y, player2.Width, player2.Height);//角色矩形
                        }
                        }
                        else if (life <= 1)
                        {
                            if (keyState.IsKeyDown(Keys.Left))
                        {
                            Vector2 position = new Vector2(X, graphics.PreferredBackBufferHeight - player3.Height - 30 - Y);//角色原始位置
                            spriteBatch.Draw(player3, position, Color.White);//畫角色
                            pRect = new Rectangle((int)position.X, (int)position.Y, player3.Width, player3.Height);//角色矩形
                        }
                        else if (keyState.IsKeyDown(Keys.Right))
                        {
                            Vector2 position = new Vector2(X, graphics.PreferredBackBufferHeight - player3.Height - 30 - Y);//角色原始位置
                            spriteBatch.Draw(player3, position, Color.White);//畫角色
                            pRect = new Rectangle((int)position.X, (int)position.Y, player3.Width, player3.Height);//角色矩形
                        }
                        else
                        {
                            Vector2 position = new Vector2(X, graphics.PreferredBackBufferHeight - player3.Height - 30 - Y);//角色原始位置
                            spriteBatch.Draw(player3, position, Color.White);//畫角色
                            pRect = new Rectangle((int)position.X, (int)position.Y, player3.Width, player3.Height);//角色矩形
                        }
                        }
                    }
                }

                // The origin is half the text size, so the score text is centred on (800, 50).
                spriteBatch.DrawString(Font1, text, textpos, Color.Black, 0, FontOrigin, 1, SpriteEffects.None, 0);
                // Enter at any time during play, including at game over, goes back to the title
                // and resets score, lives, scroll and treasures.
                if (keyState.IsKeyDown(Keys.Enter) && oldState.IsKeyUp(Keys.Enter) )
                {
                    enter = 0;
                    oldState = keyState;
                    b = 0;
                    score = 0;
                    life = 3;
                    Offset_X = 0;
                    for (int a = 0; a < collected.Length; a++)
                    {
                        collected[a] = 0;
                    counted[a] = 0;
                    }
                }
                // Hearts are placed at x = 50, 101 and 152 for three lives.
                for (int a = 0; a < life; a++)
                {
                    Vector2 v3 = new Vector2(50 * (a + 1) + a, 30);
                    spriteBatch.Draw(heart, v3, Color.White);
                }
            }
            // Stored on every frame so the next frame can detect a new Enter press.
            oldState = keyState;
            // Reached only from play, because life changes only there. The game-over art is drawn
            // over the final scene and score.
            if (life <= 0)
            {

                Vector2 v4 = new Vector2(270, 0);
                Vector2 v5 = new Vector2(180, 400);
                spriteBatch.Draw(player4, v4, Color.White);
                spriteBatch.Draw(over, v5, Color.White);
            }
            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
