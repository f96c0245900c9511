// Stand-in for XNA Game Studio 3.1: content (ContentTypeReader, ContentTypeReader<T>).
namespace Microsoft.Xna.Framework.Content
{
    public abstract class ContentTypeReader
    {
        protected internal abstract object Read(ContentReader input, object existingInstance);
    }

    public abstract class ContentTypeReader<T> : ContentTypeReader
    {
        protected internal override object Read(ContentReader input, object existingInstance)
        {
            return Read(input, existingInstance == null ? default(T) : (T)existingInstance);
        }

        protected internal abstract T Read(ContentReader input, T existingInstance);
    }
}
