/*
 * Holds engine-wide rendering and display options, exposed as plain get/set properties. The
 * platform constructor fills them with preset values for Windows or Xbox 360.
 * DetermineAndSetScreenMode reads the resolution from BrainRoot.EngineSettings, not from the
 * instance, and sets BrainRoot.IsWidescreen. It then switches InterfaceDevice into standard or
 * widescreen mode to match. That method should run after the global settings hold the final
 * resolution.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BrainEngine.Interface;

namespace BrainEngine
{
    public class EngineSettings
    {
        public const int MaxLights = 4;
        public const int MaxSkinMatrices = 74;

        // lighting type
        EngineLightingType m_EngineLightingType;

        // shader quality, simple shader quality setting
        ShaderQuality m_ShaderQuality;

        // shadow quality
        ShadowQuality m_Shadows;

        // anti aliasing
        MultiSampleType m_MultiSampleType;

        // graphics
        int m_ResolutionWidth;
        int m_ResolutionHeight;
        bool m_VerticalSync;
        bool m_Fullscreen;

        // motion blur
        bool m_MotionBlur;

        // texture quality
        private TextureQuality mTextureQuality;

        // shadowmap size
        private int mShadowMapSize;

        /// <summary>
        /// EngineLightingType
        /// </summary>
        public EngineLightingType EngineLightingType
        {
            get { return m_EngineLightingType; }
            set { m_EngineLightingType = value; }
        }

        /// <summary>
        /// ShaderQuality
        /// </summary>
        public ShaderQuality ShaderQuality
        {
            get { return m_ShaderQuality; }
            set { m_ShaderQuality = value; }
        }

        /// <summary>
        /// Shadow technique
        /// </summary>
        public ShadowQuality Shadows
        {
            get { return m_Shadows; }
            set { m_Shadows = value; }
        }

        /// <summary>
        /// Shadowmap size (platform settings use 1024)
        /// </summary>
        public int ShadowMapSize
        {
            get { return mShadowMapSize; }
            set { mShadowMapSize = value; }
        }

        /// <summary>
        /// Anti-Aliasing Mode
        /// </summary>
        public MultiSampleType MultiSampleType
        {
            get { return m_MultiSampleType; }
            set { m_MultiSampleType = value; }
        }

        /// <summary>
        /// Graphics mode - width
        /// </summary>
        public int ResolutionWidth
        {
            get { return m_ResolutionWidth; }
            set { m_ResolutionWidth = value; }
        }

        /// <summary>
        /// Graphics mode - height
        /// </summary>
        public int ResolutionHeight
        {
            get { return m_ResolutionHeight; }
            set { m_ResolutionHeight = value; }
        }

        /// <summary>
        /// Vertical sync
        /// </summary>
        public bool VerticalSync
        {
            get { return m_VerticalSync; }
            set { m_VerticalSync = value; }
        }

        /// <summary>
        /// Fullscreen mode enabled / disable
        /// </summary>
        public bool Fullscreen
        {
            get { return m_Fullscreen; }
            set { m_Fullscreen = value; }
        }

        /// <summary>
        /// Motion Blur
        /// </summary>
        public bool MotionBlur
        {
            get { return m_MotionBlur; }
            set { m_MotionBlur = value; }
        }

        /// <summary>
        /// Texture quality
        /// </summary>
        public TextureQuality TextureQuality
        {
            get { return mTextureQuality; }
            set { mTextureQuality = value; }
        }

        /// <summary>
        /// Leaves every field at its default value, so callers must set at least the resolution
        /// themselves.
        /// </summary>
        public EngineSettings()
        { 
        }

        public EngineSettings(EngineSettingsPlatform settype)
        {
            // A platform value other than the two handled cases leaves every field at its default
            // value.
            switch (settype)
            {
                // Windows settings are safe
                case EngineSettingsPlatform.Windows:

                    m_ResolutionWidth = 640;
                    m_ResolutionHeight = 480;
                    m_MultiSampleType = MultiSampleType.None;
                    m_Shadows = ShadowQuality.None;
                    m_ShaderQuality = ShaderQuality.Medium;
                    m_EngineLightingType = EngineLightingType.Standard;
                    m_VerticalSync = true;
                    m_Fullscreen = false;
                    m_MotionBlur = false;
                    mTextureQuality = TextureQuality.Medium;                    
                    mShadowMapSize = 1024;

                    break;

                // Xbox 360 conservative settings
                case EngineSettingsPlatform.Xbox360:

                    // On Xbox 360, the default adapter's widescreen flag picks 1280x720; otherwise
                    // the resolution is 1024x768.
                    if (!GraphicsAdapter.DefaultAdapter.IsWideScreen)
                    {
                        m_ResolutionWidth = 1024;
                        m_ResolutionHeight = 768;
                    }
                    else
                    {
                        m_ResolutionWidth = 1280;
                        m_ResolutionHeight = 720;
                    }
                    m_MultiSampleType = MultiSampleType.None;
                    m_Shadows = ShadowQuality.Bit32Soft;
                    m_ShaderQuality = ShaderQuality.High;
                    m_EngineLightingType = EngineLightingType.LowDynamicRange;
                    m_VerticalSync = true;
                    m_Fullscreen = true;
                    m_MotionBlur = false;
                    mTextureQuality = TextureQuality.High;
                    mShadowMapSize = 1024;

                    break;
            }
        }

        /// <summary>
        /// Standard mode is switched on and IsWidescreen is cleared first. A resolution that
        /// matches the 4:3 list therefore returns with no further change.
        /// </summary>
        public static void DetermineAndSetScreenMode()
        {
            // determine screen modes
            BrainRoot.IsWidescreen = false;

            // set viewport
            InterfaceDevice.EnableStandardMode();

            // Only these five exact pairs count as 4:3. Any other size, even a 4:3 one such as
            // 1400x1050, is treated as widescreen.
            Point[] standard4by3resolutions = new Point[]
            {
                new Point(1600, 1200),
                new Point(1280, 1024),
                new Point(1024, 768),
                new Point(800, 600),
                new Point(640, 480)
            };

            // The flag is cleared when the resolution matches a 4:3 entry, and a cleared flag
            // makes the method return early.
            bool found = true;

            for (int i = 0; i < standard4by3resolutions.Length; i++)
            {
                if (BrainRoot.EngineSettings.ResolutionWidth == standard4by3resolutions[i].X &&
                    BrainRoot.EngineSettings.ResolutionHeight == standard4by3resolutions[i].Y)
                {
                    found = false;
                    break;
                }
            }

            if (!found)
                return;

            // Reaching this point means the resolution is not in the 4:3 list, so the screen is
            // treated as widescreen.
            BrainRoot.IsWidescreen = true;

            bool format16to9 = false;

            // Because && binds tighter than ||, each width/height pair is tested as a unit, and
            // the 854-or-853 widths share the 480 height. For example, 1280x720 sets the 16:9
            // flag, while 1280x800 stays widescreen with the flag false.
            if (BrainRoot.EngineSettings.ResolutionWidth == 1280 && BrainRoot.EngineSettings.ResolutionHeight == 720 || // 720p
                BrainRoot.EngineSettings.ResolutionWidth == 1920 && BrainRoot.EngineSettings.ResolutionHeight == 1080 || // 1080p
                BrainRoot.EngineSettings.ResolutionWidth == 1000 && BrainRoot.EngineSettings.ResolutionHeight == 562 || // 16:9 widescreen TV format
                (BrainRoot.EngineSettings.ResolutionWidth == 854 || BrainRoot.EngineSettings.ResolutionWidth == 853) && BrainRoot.EngineSettings.ResolutionHeight == 480 || // 16:9 PC
                BrainRoot.EngineSettings.ResolutionWidth == 640 && BrainRoot.EngineSettings.ResolutionHeight == 360 )
            {
                format16to9 = true;
            }

            // Widescreen mode is enabled for every resolution outside the 4:3 list; the argument
            // only says whether the size is one of the listed 16:9 ones.
            InterfaceDevice.EnableWidescreenMode(format16to9);
        }
    }
}
