/*
 * Steps an alpha value on a 0 to 255 scale toward full at the start of an object's life and toward
 * zero near its end.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BrainEngine
{
    public static class FadeInOut
    {
        /// <summary>
        /// Each step is 255 / length × frametime × fade_speed: with fadein_length 2, frametime 0.1
        /// and fade_speed 1, alpha rises by 12.75 per call. If the age is inside both windows, both
        /// steps apply in one call.
        /// </summary>
        public static float UpdateFading(float frametime, float gametime, float object_age, float object_max_age, 
            float fade_speed, float fadein_length, float fadeout_length, float alpha)
        {
            if (object_age < fadein_length)
            {
                // Fade in.
                float alphaChange = 255 / fadein_length * frametime * fade_speed;
                alpha += alphaChange;

                if (alpha > 255)
                {
                    alpha = 255;
                }
            }
            if (object_max_age - object_age <= fadeout_length)
            {
                // Fade out.
                float alphaChange = 255 / fadeout_length * frametime * fade_speed;
                alpha -= alphaChange;

                if (alpha < 0)
                {
                    alpha = 0;
                }
            }
            return alpha;
        }
    }
}
