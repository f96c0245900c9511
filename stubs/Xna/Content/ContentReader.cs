// Stand-in for XNA Game Studio 3.1: content (ContentReader, the XNB container reader).
// Layout, all little-endian and uncompressed: "XNB", platform byte, version byte, flags byte (0x80 =
// compressed, refused), int32 file size; 7-bit count of type readers, each (string reader name,
// int32 version); 7-bit count of shared resources; the root object; then the shared resources
// (the stand-in writes none, and reads only the root object).
// An object is a 7-bit reader index + 1 (0 = null) followed by what that reader reads.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Content
{
    public sealed class ContentReader : BinaryReader
    {
        ContentManager mContentManager;
        string mAssetName;
        Action<IDisposable> mRecordDisposableObject;
        ContentTypeReader[] mReaders;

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
            Read7BitEncodedInt();

            object result = ReadObject<object>();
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

        T Record<T>(object value)
        {
            IDisposable disposable = value as IDisposable;
            if (disposable != null && mRecordDisposableObject != null)
                mRecordDisposableObject(disposable);
            return (T)value;
        }

        // C# evaluates arguments left to right, so it reads the fields in file order.
        public Matrix ReadMatrix()
        {
            return new Matrix(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle(),
                ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle(),
                ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle(),
                ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle());
        }
    }
}
