/*
 * A value-type decal whose alpha, on a 0-255 scale, rises over the first FadeinLength seconds of
 * its life and falls over the last FadeoutLength seconds. Update drives this from elapsed game
 * time, and Dead turns true once Age reaches MaxAge. Because Decal is a struct, Update must run on
 * the stored instance, such as an array element, and not on a local copy.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BrainEngine.BrainEffects
{
    public struct Decal
    {
        public Vector3 Position;
        public Vector2 MaxSize;
        public Vector2 Size;
        public Vector2 SizeChangeSpeed;
        public float Age;
        public float MaxAge;
        public float Alpha;


        public Vector3 DecalUpAxis;
        public Vector3 DecalRightAxis;

        public Color Color;

        public float FadeinLength;
        public float FadeoutLength;

        public bool Dead
        {
            get
            {
                if (Age >= MaxAge)
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }

        }

        /// <summary>
        /// Each frame adds the elapsed seconds to Age, then moves alpha by 255/length per second.
        /// For example, with FadeinLength 0.5, a 0.1 s frame adds 51. If the fade-in and fade-out
        /// windows overlap, both steps apply in the same frame. Each step is clamped to the 0-255
        /// range.
        /// </summary>
        public void Update(BrainTime time)
        {
            Age += (float)time.ElapsedGameTime.TotalSeconds;

            // Once the decal has expired, alpha is left as it is.
            if (Age >= MaxAge)
            {
                return;
            }

            if (Age < FadeinLength)
            {
                float inc = 255.0f / FadeinLength * (float)time.ElapsedGameTime.TotalSeconds;
                Alpha += inc;
                if (Alpha > 255.0f)
                {
                    Alpha = 255.0f;
                }
            }

            if ((MaxAge - Age) <= FadeoutLength)
            {
                float inc = 255.0f / FadeoutLength * (float)time.ElapsedGameTime.TotalSeconds;

                Alpha -= inc;
                if (Alpha < 0.0f)
                {
                    Alpha = 0.0f;
                }

            }

        }



        /// <summary>
        /// Every field is zero, so Dead is already true here (0 &gt;= 0).
        /// </summary>
        public static Decal Empty = new Decal();
    }
}
