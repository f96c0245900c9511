// Stand-in for XNA Game Studio 3.1: content (ContentLoadException).
using System;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message) : base(message) { }
        public ContentLoadException(string message, Exception innerException) : base(message, innerException) { }
    }
}
