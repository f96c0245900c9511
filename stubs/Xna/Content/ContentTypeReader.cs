// Stand-in for XNA Game Studio 3.1: content (ContentTypeReader, ContentTypeReader<T>).
using System;

namespace Microsoft.Xna.Framework.Content
{
    public abstract class ContentTypeReader
    {
        Type mTargetType;

        protected ContentTypeReader(Type targetType) { mTargetType = targetType; }

        public Type TargetType { get { return mTargetType; } }

        protected internal abstract object Read(ContentReader input, object existingInstance);
    }

    public abstract class ContentTypeReader<T> : ContentTypeReader
    {
        protected ContentTypeReader() : base(typeof(T)) { }

        protected internal override object Read(ContentReader input, object existingInstance)
        {
            return Read(input, existingInstance == null ? default(T) : (T)existingInstance);
        }

        protected internal abstract T Read(ContentReader input, T existingInstance);
    }
}
