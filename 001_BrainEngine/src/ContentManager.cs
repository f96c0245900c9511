/*
 * Serves game assets out of seven packed archives and keeps its own cache of loaded objects. Both
 * constructors open every archive through LoadPacks. OpenStream sends each lower-cased asset name,
 * by its folder prefix, to one archive and a reusable byte buffer. Load and Load2 clean the path
 * and search two parallel lists, and call ReadAsset, which reaches OpenStream, only on a miss.
 * UnloadObject disposes a cached object and drops its entry.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework.Content;
using System.Collections.Generic;
namespace BrainEngine
{
    public class ContentManager : Microsoft.Xna.Framework.Content.ContentManager
    {
        private BrainPacker mShaders;
        private BrainPacker mFonts;
        private BrainPacker mMaps;
        private BrainPacker mCreatures;
        private BrainPacker mModels;
        private BrainPacker mTextures;
        private BrainPacker mEffects;

        public BrainPacker Shaders
        {
            get
            {
                return mShaders;
            }
        }

        public BrainPacker Effects
        {
            get
            {
                return mEffects;
            }
        }

        /// <summary>
        /// Textures, shaders and fonts share this buffer, creatures and models the second, so a
        /// stream from GetData may be overwritten by the next load from the same group. A map
        /// gets its own, as reading it loads the models its groups link.
        /// </summary>
        private byte[] mLoadingBuffer = new byte[3242880];
        /// <summary>
        /// Effects also read into this second buffer, along with creatures and models.
        /// </summary>
        private byte[] mLoadingBuffer1 = new byte[3242880];

        public ContentManager(System.IServiceProvider serviceProvider) : base(serviceProvider)
        {
            LoadPacks();
        }

        public ContentManager(System.IServiceProvider serviceProvider, string rootDirectory) : base(serviceProvider, rootDirectory)
        {
            LoadPacks();
        }

        /// <summary>
        /// Both constructors call this, so every instance opens all seven archives from fixed
        /// relative paths before any load.
        /// </summary>
        private void LoadPacks()
        {
            mShaders = new BrainPacker("Content\\Shaders.bpa");
            mEffects = new BrainPacker("Content\\Effects.bpa");
            mTextures = new BrainPacker("Content\\Textures.bpa");
            mCreatures = new BrainPacker("Content\\Creatures.bpa");
            mModels = new BrainPacker("Content\\Models.bpa");
            mFonts = new BrainPacker("Content\\Fonts.bpa");
            mMaps = new BrainPacker("Content\\Maps.bpa");
        }

        protected override Stream OpenStream(string assetName)
        {
            // Lower-casing makes the prefix tests case-insensitive, so Content\Textures\x and
            // content\textures\x reach the same archive, which then gets the lower-cased name.
            assetName = assetName.ToLower();
            if (assetName.StartsWith("content\\textures"))
            {
                return mTextures.Content.GetData(assetName, mLoadingBuffer);
            }

            if (assetName.StartsWith("content\\shaders"))
            {
                return mShaders.Content.GetData(assetName, mLoadingBuffer);
            }

            if (assetName.StartsWith("content\\creatures"))
            {
                return mCreatures.Content.GetData(assetName, mLoadingBuffer1);
            }

            if (assetName.StartsWith("content\\models"))
            {
                return mModels.Content.GetData(assetName, mLoadingBuffer1);
            }

            if (assetName.StartsWith("content\\fonts"))
            {
                return mFonts.Content.GetData(assetName, mLoadingBuffer);
            }

            if (assetName.StartsWith("content\\maps"))
            {
                return mMaps.Content.GetData(assetName);
            }

            if (assetName.StartsWith("content\\effects"))
            {
                return mEffects.Content.GetData(assetName, mLoadingBuffer1);
            }


            // Names outside the seven folders go to the base class's own stream opening.
            return base.OpenStream(assetName);
        }

        /// <summary>
        /// Collapses each "segment\..\" pair so that one asset reached by different relative paths
        /// gets one cache key. Example: a\b\..\..\c first matches at 3, and removing b\..\ leaves
        /// a\..\c. The index then steps back to 1, so the separator before the removed segment can
        /// start the next match, which removes a\..\ and leaves c. The search starts at 1, so a
        /// match at position 0 stays.
        /// </summary>
        private string GetCleanPath(string path)
        {
            // Normalize slashes
            path = path.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
            int segmentStart;
            int index = 1;
            while (index < path.Length)
            {
                index = path.IndexOf("\\..\\", index);
                if (index < 0)
                {
                    return path;
                }
                // LastIndexOf returns -1 when no separator comes before the match, so the segment
                // starts at 0.
                segmentStart = path.LastIndexOf(Path.DirectorySeparatorChar, index - 1) + 1;
                path = path.Remove(segmentStart, index - segmentStart + "\\..\\".Length);
                index = Math.Max(segmentStart - 1, 1);
            }
            return path;
        }


        /// <summary>
        /// The key at each index is the cleaned path of the object at the same index, so every add
        /// and every remove must touch both lists.
        /// </summary>
        List<string> m_LoadedKeys = new List<string>();
        List<object> m_LoadedValues = new List<object>();

        /// <summary>
        /// Finds the first entry holding this exact reference. A cached object that is not
        /// IDisposable throws and stays cached, and an unknown object only prints a message. Other
        /// holders of the object keep a disposed instance.
        /// </summary>
        public void UnloadObject(object theobject)
        {
            int index = 0;
            bool foundit = false;
            foreach (object o in m_LoadedValues)
            {
                if (o == theobject)
                {
                    foundit = true;
                    break;
                }
                index++;
            }

            if (foundit == true)
            {
                if (m_LoadedValues[index] is IDisposable == false)
                {
                    throw new Exception("u need to implement idsisposable");
                }
                IDisposable dispose = (IDisposable)m_LoadedValues[index];
                dispose.Dispose();
                m_LoadedKeys.RemoveAt(index);
                m_LoadedValues.RemoveAt(index);
            } else
            {
                Console.WriteLine("failed to unload object");
            }
        }

        /// <summary>
        /// Does the same lookup as Load, but exists tells whether the asset was already cached.
        /// Every failure, an empty name included, is caught, printed, and returns default(T) with
        /// exists false and nothing cached.
        /// </summary>
        public T Load2<T>(string assetName, out bool exists)
        {
            try
            {
                if (string.IsNullOrEmpty(assetName))
                {
                    throw new ArgumentNullException("assetName");
                }

                assetName = GetCleanPath(assetName);

                for (int i = 0; i < m_LoadedKeys.Count; i++)
                {
                    if (m_LoadedKeys[i] == assetName)
                    {
                        if (m_LoadedValues[i] is T == false)
                        {
                            throw new Exception("2 different assets have same name but are different!");
                        }
                        exists = true;
                        return (T)m_LoadedValues[i];
                    }
                }
                exists = false;

                T result = ReadAsset<T>(assetName, null);
                m_LoadedKeys.Add(assetName);
                m_LoadedValues.Add(result);
                return result;
            }
            catch (Exception e)
            {
                Console.Write(e.ToString());
                exists = false;
                return default(T);
            }
        }

        /// <summary>
        /// Does not use the base class cache. A cached name stored under another type throws, and
        /// an empty name throws. A failed read prints the error and returns default(T) without
        /// caching, so the next call tries again.
        /// </summary>
        public override T Load<T>(string assetName)
        {
            if (string.IsNullOrEmpty(assetName))
            {
                throw new ArgumentNullException("assetName");
            }

            assetName = GetCleanPath(assetName);

            for (int i = 0; i < m_LoadedKeys.Count; i++)
            {
                if (m_LoadedKeys[i] == assetName)
                {
                    if (m_LoadedValues[i] is T == false)
                    {
                        throw new Exception("2 different assets have same name but are different!");
                    }
                    return (T)m_LoadedValues[i];
                }
            }
            try
            {
                T result = ReadAsset<T>(assetName, null);
                m_LoadedKeys.Add(assetName);
                m_LoadedValues.Add(result);
                return result;
            }
            catch (Exception e)
            {
                Console.Write(e.ToString());
                return default(T);
            }
        }
    }
}
