/*
 * Counts a game clock down and draws it as minutes and seconds, red in the last minute. Time is a
 * DateTime pinned at hour 1 of day one, so 1:00:00 means no time left; Update subtracts elapsed
 * seconds and ResetTimer restores a full count and white color.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Minetix.Slink
{
    public class GameTimer
    {
        public DateTime Time;
        private Text timerText;
        private Color timeColor;

        public bool bTimeUp;

        public GameTimer(SpriteFont font)
        {
            // Hour 1 plus 20 minutes means 20 minutes left on the clock.
            Time = new DateTime(1, 1, 1, 1, 20, 0);
            timeColor = Color.WhiteSmoke;
            timerText = new Text(font, new Vector2(140, 57));
        }

        public void Update(int secsPassed)
        {
            try
            {
                // Reaching 1:00:00 sets bTimeUp only on the next call. For example, 1:00:30 minus
                // 45 seconds clamps to 1:00:00 and turns red, and the following Update then sets
                // bTimeUp.
                if (!Time.Equals(new DateTime(1, 1, 1, 1, 0, 0)))
                {
                    if (Time.Second > 0 || Time.Minute != 0)
                    {
                        Time = Time.AddSeconds(-secsPassed);
                        // A step longer than the time left stops at the 1:00:00 floor.
                        if (Time.Hour < 1)
                        {
                            Time = new DateTime(1, 1, 1, 1, 0, 0);
                        }

                        if (Time.Minute < 1)
                        {
                            timeColor = Color.Red;
                        }
                    }
                }
                else
                {
                    bTimeUp = true;
                }
            }
            catch
            {
            }
        }

        public void ResetTimer(int minutes)
        {
            // Minutes must be 0 to 59 or the DateTime constructor throws.
            this.Time = new DateTime(1, 1, 1, 1, minutes, 0);
            bTimeUp = false;
            timeColor = Color.WhiteSmoke;
        }

        public void Draw()
        {
            // The mm:ss format drops the hour, so the hour base never shows.
            timerText.Draw(string.Format("{0:mm:ss}", Time), timeColor);
        }
    }
}
