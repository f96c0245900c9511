// Stand-in for XNA Game Studio 3.1: content (ContentReader, the XNB container reader).
// Layout, all little-endian and uncompressed: "XNB", platform byte, version byte, flags byte (0x80 =
// compressed, refused), int32 file size; 7-bit count of type readers, each (string reader name,
// int32 version); 7-bit count of shared resources; the root object; then the shared resources.
// An object is a 7-bit reader index + 1 (0 = null) followed by what that reader reads.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    public sealed class ContentReader : BinaryReader
    {
        ContentManager mContentManager;
        string mAssetName;
        Action<IDisposable> mRecordDisposableObject;
        ContentTypeReader[] mReaders;
        List<Action<object>>[] mSharedFixups;

        internal ContentReader(ContentManager manager, Stream input, string assetName, Action<IDisposable> recordDisposableObject)
            : base(input)
        {
            mContentManager = manager;
            mAssetName = assetName;
            mRecordDisposableObject = recordDisposableObject;
        }

        public ContentManager ContentManager { get { return mContentManager; } }
        public string AssetName { get { return mAssetName; } }

        internal T ReadAsset<T>()
        {
            byte[] magic = ReadBytes(3);
            if (magic.Length != 3 || magic[0] != 'X' || magic[1] != 'N' || magic[2] != 'B')
                throw new ContentLoadException("Asset " + mAssetName + " is not an XNB file.");
            ReadByte();
            ReadByte();
            if ((ReadByte() & 0x80) != 0)
                throw new ContentLoadException("Asset " + mAssetName + " is compressed; the stand-in reads uncompressed XNB only.");
            ReadInt32();

            mReaders = new ContentTypeReader[Read7BitEncodedInt()];
            for (int i = 0; i < mReaders.Length; i++)
            {
                mReaders[i] = mContentManager.GetTypeReader(ReadString());
                ReadInt32();
            }
            mSharedFixups = new List<Action<object>>[Read7BitEncodedInt()];

            object result = ReadObject<object>();
            for (int i = 0; i < mSharedFixups.Length; i++)
            {
                object resource = ReadObject<object>();
                if (mSharedFixups[i] != null)
                    foreach (Action<object> fixup in mSharedFixups[i])
                        fixup(resource);
            }
            if (result != null && !(result is T))
                throw new ContentLoadException("Asset " + mAssetName + " is a " + result.GetType().FullName + ", not a " + typeof(T).FullName + ".");
            return (T)result;
        }

        public T ReadObject<T>()
        {
            return ReadObject<T>(default(T));
        }

        public T ReadObject<T>(T existingInstance)
        {
            int index = Read7BitEncodedInt();
            if (index == 0)
                return default(T);
            if (index > mReaders.Length)
                throw new ContentLoadException("Bad type reader index " + index + " in " + mAssetName + ".");
            return Record<T>(mReaders[index - 1].Read(this, existingInstance));
        }

        public T ReadRawObject<T>()
        {
            foreach (ContentTypeReader reader in mReaders)
                if (reader.TargetType == typeof(T))
                    return Record<T>(reader.Read(this, null));
            throw new ContentLoadException("No type reader for " + typeof(T).FullName + " in " + mAssetName + ".");
        }

        T Record<T>(object value)
        {
            IDisposable disposable = value as IDisposable;
            if (disposable != null && mRecordDisposableObject != null)
                mRecordDisposableObject(disposable);
            return (T)value;
        }

        public void ReadSharedResource<T>(Action<T> fixup)
        {
            int index = Read7BitEncodedInt();
            if (index == 0)
                return;
            if (index > mSharedFixups.Length)
                throw new ContentLoadException("Bad shared resource index " + index + " in " + mAssetName + ".");
            if (mSharedFixups[index - 1] == null)
                mSharedFixups[index - 1] = new List<Action<object>>();
            mSharedFixups[index - 1].Add(delegate(object value) { fixup((T)value); });
        }

        public T ReadExternalReference<T>()
        {
            string name = ReadString();
            if (name.Length == 0)
                return default(T);
            // Relative to the folder of the asset being read, in the engine's Windows form.
            int cut = mAssetName.Replace('/', '\\').LastIndexOf('\\');
            return mContentManager.Load<T>(mAssetName.Substring(0, cut + 1) + name);
        }

        // C# evaluates arguments left to right, so each reads its fields in file order.
        public Vector2 ReadVector2() { return new Vector2(ReadSingle(), ReadSingle()); }
        public Vector3 ReadVector3() { return new Vector3(ReadSingle(), ReadSingle(), ReadSingle()); }
        public Vector4 ReadVector4() { return new Vector4(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle()); }
        public Quaternion ReadQuaternion() { return new Quaternion(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle()); }
        public Color ReadColor() { return new Color(ReadByte(), ReadByte(), ReadByte(), ReadByte()); }

        public Matrix ReadMatrix()
        {
            return new Matrix(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle(),
                ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle(),
                ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle(),
                ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle());
        }
    }
}
