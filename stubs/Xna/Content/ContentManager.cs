// Stand-in for XNA Game Studio 3.1: content (ContentManager).
// Asset names may use either separator; OpenStream opens RootDirectory/asset + ".xnb". Type readers
// are found by the name stored in the file, searched in all loaded assemblies, one instance per manager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentManager : IDisposable
    {
        IServiceProvider mServiceProvider;
        string mRootDirectory;
        Dictionary<string, object> mLoadedAssets = new Dictionary<string, object>();
        List<IDisposable> mDisposableAssets = new List<IDisposable>();
        Dictionary<string, ContentTypeReader> mTypeReaders = new Dictionary<string, ContentTypeReader>();

        public ContentManager(IServiceProvider serviceProvider) : this(serviceProvider, string.Empty) { }

        public ContentManager(IServiceProvider serviceProvider, string rootDirectory)
        {
            if (serviceProvider == null)
                throw new ArgumentNullException("serviceProvider");
            if (rootDirectory == null)
                throw new ArgumentNullException("rootDirectory");
            mServiceProvider = serviceProvider;
            mRootDirectory = rootDirectory;
        }

        public IServiceProvider ServiceProvider { get { return mServiceProvider; } }

        public string RootDirectory
        {
            get { return mRootDirectory; }
            set { mRootDirectory = value; }
        }

        public virtual T Load<T>(string assetName)
        {
            if (string.IsNullOrEmpty(assetName))
                throw new ArgumentNullException("assetName");
            string key = assetName.Replace('/', '\\');
            object asset;
            if (mLoadedAssets.TryGetValue(key, out asset))
            {
                if (!(asset is T))
                    throw new ContentLoadException("Asset " + assetName + " was loaded as " + asset.GetType().FullName + ", not " + typeof(T).FullName + ".");
                return (T)asset;
            }
            T result = ReadAsset<T>(assetName, null);
            mLoadedAssets[key] = result;
            return result;
        }

        protected T ReadAsset<T>(string assetName, Action<IDisposable> recordDisposableObject)
        {
            if (string.IsNullOrEmpty(assetName))
                throw new ArgumentNullException("assetName");
            Stream stream;
            try
            {
                stream = OpenStream(assetName);
            }
            catch (ContentLoadException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new ContentLoadException("Asset " + assetName + " could not be opened.", e);
            }
            if (stream == null)
                throw new ContentLoadException("Asset " + assetName + " was not found.");
            using (stream)
            {
                ContentReader reader = new ContentReader(this, stream, assetName, recordDisposableObject ?? mDisposableAssets.Add);
                return reader.ReadAsset<T>();
            }
        }

        protected virtual Stream OpenStream(string assetName)
        {
            // A relative root resolves against the working directory here; XNA resolves it against
            // the title's location.
            string path = Path.Combine(mRootDirectory, assetName + ".xnb")
                .Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
            try
            {
                return File.OpenRead(path);
            }
            catch (Exception e) when (e is FileNotFoundException || e is DirectoryNotFoundException)
            {
                throw new ContentLoadException("Asset file " + path + " was not found.", e);
            }
        }

        internal ContentTypeReader GetTypeReader(string readerName)
        {
            ContentTypeReader reader;
            if (!mTypeReaders.TryGetValue(readerName, out reader))
            {
                Type type = FindType(readerName);
                if (type == null || !typeof(ContentTypeReader).IsAssignableFrom(type))
                    throw new ContentLoadException("Type reader " + readerName + " was not found.");
                reader = (ContentTypeReader)Activator.CreateInstance(type, true);
                mTypeReaders[readerName] = reader;
            }
            return reader;
        }

        // "Ns.Type", "Ns.Type, Assembly, ..." or "Ns.Generic`1[[Ns.Arg, Assembly]]": the assembly part
        // is ignored and the type is searched in every loaded assembly.
        static Type FindType(string name)
        {
            name = name.Trim();
            int open = name.IndexOf('[');
            int comma = name.IndexOf(',');
            string typeName = open >= 0 ? name.Substring(0, open) : comma >= 0 ? name.Substring(0, comma) : name;
            Type type = null;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                if ((type = assembly.GetType(typeName.Trim())) != null)
                    break;
            if (type == null || open < 0)
                return type;
            List<Type> arguments = new List<Type>();
            int depth = 0, start = open + 1;
            for (int i = open + 1; i < name.Length && depth >= 0; i++)
            {
                if (name[i] == '[')
                    depth++;
                else if (name[i] == ']')
                    depth--;
                if ((name[i] == ',' && depth == 0) || depth < 0)
                {
                    arguments.Add(FindType(name.Substring(start, i - start).Trim().TrimStart('[').TrimEnd(']')));
                    start = i + 1;
                }
            }
            return arguments.Contains(null) ? null : type.MakeGenericType(arguments.ToArray());
        }

        public virtual void Unload()
        {
            foreach (IDisposable disposable in mDisposableAssets)
                disposable.Dispose();
            mDisposableAssets.Clear();
            mLoadedAssets.Clear();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Sets no disposed flag, so Load still works afterwards; XNA's ContentManager throws
        /// ObjectDisposedException once disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                Unload();
        }
    }
}
