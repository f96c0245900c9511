/*
 * Saves engine settings as XML and reads them back as typed values. The writer keeps a stack of
 * open elements. StartNode nests each new element under the top of that stack, or makes it the
 * document root. WriteAttribute always targets the top element, and CloseNode pops it, so
 * StartNode and CloseNode calls must be balanced before CloseFile saves. Each value is flattened
 * into one attribute string of space-separated tokens, with floats in the invariant culture. The
 * reader loads a document from a path or a stream and offers static helpers that split those
 * strings on single spaces to rebuild the values, plus switches that turn names into engine and
 * graphics enums, throwing on unknown names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using System.Globalization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using BrainEngine.BrainGraphics;
using BrainEngine.BrainParticleSpace;

namespace BrainEngine.BrainEngine2
{
    /// <summary>
    /// Builds a document from the top down; attributes can only go on the most recently started
    /// node that is still open.
    /// </summary>
    public class BrainXmlWriter : BrainXmlFile
    {
        /// <summary>
        /// Stack of open elements with the innermost last; its count is the current nesting depth
        /// and must be zero when the file is closed.
        /// </summary>
        List<XmlElement> mHelperElementWriteList = new List<XmlElement>(10);

        public BrainXmlWriter()
            : base()
        {
            // The writer starts from an empty document; the first StartNode creates its root.
            mXmlDoc = new XmlDocument();
        }

        // nodes

        public void StartNode(string id)
        {
            // Creating an element does not place it in the tree; the branch below attaches it. If
            // the stack is empty after the root has been closed, XmlDocument rejects a second root
            // element with an exception.
            XmlElement element = mXmlDoc.CreateElement(id);

            // if its not empty ie. this is not the first element..
            if (mHelperElementWriteList.Count > 0)
            {
                // append this node to the last node in our list
                (mHelperElementWriteList[mHelperElementWriteList.Count - 1]).AppendChild(element);
            }
            else
            {
                // else this is the root, so just append to the main doc
                mXmlDoc.AppendChild(element);
            }

            // Pushed after attaching, so later StartNode calls nest inside this element until
            // CloseNode removes it.
            mHelperElementWriteList.Add(element);
        }


        public void CloseNode()
        {
            // Pops the innermost element; the element stays in the document, and later writes
            // simply stop targeting it. On an empty stack RemoveAt(-1) throws.
            mHelperElementWriteList.RemoveAt(mHelperElementWriteList.Count - 1);
        }

        // attribs

        public void WriteAttribute(String id , String value)
        {
            XmlAttribute attrib = mXmlDoc.CreateAttribute(id);
            attrib.Value = value;
            // Targets the innermost open node; SetAttributeNode replaces any attribute already
            // there with the same name, so writing an id twice keeps the last value.
            mHelperElementWriteList[mHelperElementWriteList.Count - 1].SetAttributeNode(attrib);
        }

        public void WriteAttribute(String id , MinMaxVar<float> value)
        {
            // Stored as "min max", e.g. Min 0.5 and Max 2 give "0.5 2", the same two-token layout
            // GetVector2 splits.
            WriteAttribute(id, (value.Min.ToString(CultureInfo.InvariantCulture) + " " + value.Max.ToString(CultureInfo.InvariantCulture)));
        }

        public void WriteAttribute(string id, bool value)
        {
            // bool.ToString yields "True" or "False", which bool.Parse accepts back.
            WriteAttribute(id, value.ToString());
        }

        public void WriteAttribute(string id, MinMaxVar<int> value)
        {
            // Written as two tokens, e.g. Min 1 and Max 5 give "1 5".
            WriteAttribute(id, (value.Min + " " + value.Max));
        }

        public void WriteAttribute(String id , float value)
        {
            // Invariant formatting keeps the decimal point a '.', so 0.25 is never written as
            // "0,25" on comma-decimal locales and still parses back in the reader.
            WriteAttribute(id, value.ToString(CultureInfo.InvariantCulture));
        }

        public void WriteAttribute(String id , int value)
        {
            WriteAttribute(id, value.ToString());
        }

        public void WriteAttribute(string id , Color color)
        {
            // Channels are written as 0-255 byte values in R G B A order, e.g. opaque red gives
            // "255 0 0 255", the layout GetColor expects.
            String attribValue = color.R + " " + color.G + " " + color.B + " " + color.A;

            WriteAttribute(id, attribValue);
        }

        public void WriteAttribute(String id , Vector2 vector)
        {
            String attribValue = vector.X.ToString(CultureInfo.InvariantCulture) + " " + vector.Y.ToString(CultureInfo.InvariantCulture);

            WriteAttribute(id, attribValue);
        }

        public void WriteAttribute(String id, Vector3 vector)
        {
            String attribValue = vector.X.ToString(CultureInfo.InvariantCulture) + " " + vector.Y.ToString(CultureInfo.InvariantCulture) + " " + vector.Z.ToString(CultureInfo.InvariantCulture);

            WriteAttribute(id, attribValue);
        }

        public void WriteAttribute(String id , Color[] array)
        {
            // Starts null; += treats null as empty, so the first item is appended without a
            // leading separator.
            String attribValue = null;

            for (int i = 0; i < array.Length; ++i)
            {
                // Each color adds four tokens, so two colors produce eight, which GetColorArray
                // reads back in groups of four.
                attribValue += (array[i].R + " " + array[i].G + " " + array[i].B + " " + array[i].A);

                // A separator goes only between items, never after the last one.
                if (i < array.Length - 1)
                {
                    attribValue += " ";
                }
            }

            WriteAttribute(id, attribValue);
        }

        public void WriteAttribute(String id, Vector3[] array)
        {
            String attribValue = null;

            for (int i = 0; i < array.Length; ++i)
            {
                // Three tokens per vector in X Y Z order, the layout GetVector3Array reads back.
                attribValue += (array[i].X.ToString(CultureInfo.InvariantCulture) + " " + array[i].Y.ToString(CultureInfo.InvariantCulture) + " " + array[i].Z.ToString(CultureInfo.InvariantCulture));

                if (i < array.Length - 1)
                {
                    attribValue += " ";
                }
            }

            WriteAttribute(id, attribValue);
        }

        public void WriteAttribute(String id , Attenunation attenuation)
        {
            // The labels are kept as their own tokens: Start 1 and End 10 give "Start: 1 End: 10",
            // which is why GetAttenuation reads tokens 1 and 3.
            WriteAttribute(id, "Start: " + attenuation.Start.ToString(CultureInfo.InvariantCulture) + " End: " + attenuation.End.ToString(CultureInfo.InvariantCulture));
        }

        public void WriteAttribute(string id, float[] array)
        {
            String attribValue = null;

            for (int i = 0; i < array.Length; ++i)
            {
                // Produces a flat space-separated list that GetFloatArray splits back into the
                // same number of floats.
                attribValue += (array[i].ToString(CultureInfo.InvariantCulture));

                if (i < array.Length - 1)
                {
                    attribValue += " ";
                }
            }

            WriteAttribute(id, attribValue);
        }

        public void WriteAttribute(String id , float[,] array)
        {
            String attribValue = null;

            // Walks column by column with rows in the inner loop, so a 2x2 array is written as
            // [0,0] [1,0] [0,1] [1,1]. GetUpperBound returns the last valid index, hence the <=
            // test.
            for (int column = 0; column <= array.GetUpperBound(1); ++column)
            {
                for (int row = 0; row <= array.GetUpperBound(0); ++row)
                {
                    attribValue += (array[row, column].ToString(CultureInfo.InvariantCulture));
                    // A space follows every value, including the last, so the string ends with a
                    // separator.
                    attribValue += " ";
                }
            }

            WriteAttribute(id, attribValue);
        }

        public void CloseFile(String path)
        {
            // sanity check
            if (mHelperElementWriteList.Count != 0)
            {
                // Refuses to save while StartNode calls outnumber CloseNode calls.
                throw new Exception("There are still open nodes");
            }

            // Writes the whole in-memory document to the path in one call.
            mXmlDoc.Save(path);
        }
    }

    /// <summary>
    /// Wraps a loaded XmlDocument; callers walk elements from RootElement and convert attribute
    /// strings with the static helpers, which need no instance.
    /// </summary>
    public class BrainXmlReader : BrainXmlFile
    {
        public XmlElement RootElement
        {
            get { return mXmlDoc.DocumentElement; }
        }

        public BrainXmlReader(String path)
            : base()
        {
            // FileShare.Read lets other readers open the file at the same time; the using block
            // closes the stream once Load has consumed it.
            using (FileStream fs = new FileStream(path, FileMode.Open,
                                         FileAccess.Read, FileShare.Read))
            {
                mXmlDoc = new XmlDocument();
                // With no resolver, external DTDs and entities referenced by the XML are not
                // fetched.
                mXmlDoc.XmlResolver = null;

                mXmlDoc.Load(fs);
            }


        }

        /// <summary>
        /// The caller keeps ownership of the stream; it is not disposed here.
        /// </summary>
        public BrainXmlReader(Stream fs)
            : base()
        {
            mXmlDoc = new XmlDocument();
            mXmlDoc.XmlResolver = null;

            // Load reads from the stream's current position and throws XmlException if the content
            // is not well-formed.
            mXmlDoc.Load(fs);
        }


        /// <summary>
        /// Maps exact, case-sensitive names to enum values; any other text, including null or
        /// empty, reaches the default case and throws.
        /// </summary>
        public static EmitterSpecialEffect GetEmitterSpecialEffect(String value)
        {
            switch (value)
            {
                case "HeatHaze":
                    return EmitterSpecialEffect.HeatHaze;
                case "None":
                    return EmitterSpecialEffect.None;
                default:
                    throw new Exception("failed to find EmitterSpecialEffect");
            }
        }

        /// <summary>
        /// Same exact-match scheme as the other enum helpers; unknown names throw.
        /// </summary>
        public static ParticleForceType GetParticleForceType(String value)
        {
            switch(value)
            {
                case "None":
                    return ParticleForceType.None;
                case "Inward":
                    return ParticleForceType.Inward;
                case "Outward":
                    return ParticleForceType.Outward;
                default :
                    throw new Exception("failed to find force type"); 

            }
        }

        public static EmitterType GetEmitterType(String value)
        {
            switch(value)
            {
                case "Default":
                    return EmitterType.Default;
                case "Explosion":
                    return EmitterType.Explosion;
                case "SingleParticle":
                    return EmitterType.SingleParticle;
                default :
                    throw new Exception("failed to find EmitterType"); 

            }
        }

        public static ScreenAlignmentType GetScreenAlignment(String value)
        {
            switch(value)
            {
                case "View":
                    return ScreenAlignmentType.View;
                case "XPlane":
                    return ScreenAlignmentType.XPlane;
                case "XZPlane":
                    return ScreenAlignmentType.XZPlane;
                case "YPlane":
                    return ScreenAlignmentType.YPlane;
                case "ZPlane":
                    return ScreenAlignmentType.ZPlane;
                default :
                    throw new Exception("failed to find ScreenAlignmentType"); 

            }
        }

        public static BrainEmitterSpawnType GetSpawnType(String value)
        {
            switch(value)
            {
                case "Body":
                    return BrainEmitterSpawnType.Body;
                case "Box":
                    return BrainEmitterSpawnType.Box;
                case "Circle":
                    return BrainEmitterSpawnType.Circle;
                case "Floor":
                    return BrainEmitterSpawnType.Floor;
                case "Point":
                    return BrainEmitterSpawnType.Point;
                default :
                    throw new Exception("failed to find BrainEmitterSpawnType"); 

            }
        }

        /// <summary>
        /// Each case name matches the XNA Blend member it returns; unlisted names throw.
        /// </summary>
        public static Blend GetBlend(String value)
        {
            switch(value)
            {
                case "Zero":
                    return Blend.Zero;
                case "One":
                    return Blend.One;
                case "SourceColor":
                    return Blend.SourceColor;
                case "InverseSourceColor":
                    return Blend.InverseSourceColor;
                case "SourceAlpha":
                    return Blend.SourceAlpha;
                case "InverseSourceAlpha":
                    return Blend.InverseSourceAlpha;
                case "DestinationAlpha":
                    return Blend.DestinationAlpha;
                case "InverseDestinationAlpha":
                    return Blend.InverseDestinationAlpha;
                case "DestinationColor":
                    return Blend.DestinationColor;
                case "InverseDestinationColor":
                    return Blend.InverseDestinationColor;
                case "SourceAlphaSaturation":
                    return Blend.SourceAlphaSaturation;
                case "BothSourceAlpha":
                    return Blend.BothSourceAlpha;
                case "BothInverseSourceAlpha":
                    return Blend.BothInverseSourceAlpha;
                case "BlendFactor":
                    return Blend.BlendFactor;
                case "InverseBlendFactor":
                    return Blend.InverseBlendFactor;
                default:
                    throw new Exception("failed to find blend mode");
            }
        }

        /// <summary>
        /// Besides the named functions, the token "0" is accepted and maps to GreaterEqual.
        /// </summary>
        public static CompareFunction GetAlphaCompare(String value)
        {
            switch (value)
            {
                case "0":
                    return CompareFunction.GreaterEqual;
                case "Never":
                    return CompareFunction.Never;
                case "Less":
                    return CompareFunction.Less;
                case "Equal":
                    return CompareFunction.Equal;
                case "LessEqual":
                    return CompareFunction.LessEqual;
                case "Greater":
                    return CompareFunction.Greater;
                case "NotEqual":
                    return CompareFunction.NotEqual;
                case "GreaterEqual":
                    return CompareFunction.GreaterEqual;
                case "Always":
                    return CompareFunction.Always;
                default:
                    throw new Exception("failed to find blend mode");
            }
        }

        public static Color GetColor(String value)
        {
            // Expects the writer's "R G B A" layout; byte.Parse rejects values above 255, and
            // tokens after the fourth are ignored.
            String[] values = value.Split(' ');

            // prefer to use bytes but colors take the values as literal byte values, ie 255 count, not 0 - 1.0 

            return new Color(byte.Parse(values[0]), byte.Parse(values[1]), byte.Parse(values[2]), byte.Parse(values[3]));
        }

        public static Vector2 GetVector2(String value)
        {
            String[] values = value.Split(' ');

            // Tokens after the second are ignored; fewer than two tokens throw
            // IndexOutOfRangeException.
            return new Vector2(float.Parse(values[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(values[1], System.Globalization.CultureInfo.InvariantCulture));
        }

        public static Vector3 GetVector3(String value)
        {
            String[] values = value.Split(' ');

            return new Vector3(float.Parse(values[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(values[1], System.Globalization.CultureInfo.InvariantCulture), float.Parse(values[2], System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// For "Start: 1 End: 10" the split yields "Start:", "1", "End:", "10", so the numbers sit
        /// at odd indices.
        /// </summary>
        public static Attenunation GetAttenuation(String value)
        {
            String[] values = value.Split(' ');

            // 1 and 3 here
            return new Attenunation(float.Parse(values[1], System.Globalization.CultureInfo.InvariantCulture), float.Parse(values[3], System.Globalization.CultureInfo.InvariantCulture));
        }

        public static float[] GetFloatArray(String value)
        {
            String[] values = value.Split(' ');

            // One float per token; an empty string splits into a single empty token, which
            // float.Parse rejects.
            float[] array = new float[values.Length];

            for (int i = 0; i < values.Length; ++i)
            {
                array[i] = float.Parse(values[i], System.Globalization.CultureInfo.InvariantCulture);
            }

            return array;
        }

        public static Color[] GetColorArray(String value)
        {
            String[] values = value.Split(' ');

            // Integer division drops trailing tokens that do not fill a whole color, e.g. 10
            // tokens give 2 colors.
            int number_colors = values.Length / 4;

            Color[] colors = new Color[number_colors];

            // index advances four times per color, walking the flat token list in step with i.
            int index = 0;
            for (int i = 0; i < number_colors; ++i)
            {
                byte red = byte.Parse(values[index++]);
                byte green = byte.Parse(values[index++]);
                byte blue = byte.Parse(values[index++]);
                byte alpha = byte.Parse(values[index++]);

                colors[i] = new Color(red, green, blue, alpha);
            }

            return colors;
        }

        public static Vector3[] GetVector3Array(String value)
        {
            String[] values = value.Split(' ');

            // Integer division drops any leftover tokens, e.g. 7 tokens give 2 vectors and the
            // seventh is ignored.
            int number_vectors = values.Length / 3;

            Vector3[] array = new Vector3[number_vectors];

            int index = 0;
            for (int i = 0; i < number_vectors; ++i)
            {
                float x = float.Parse(values[index++], System.Globalization.CultureInfo.InvariantCulture);
                float y = float.Parse(values[index++], System.Globalization.CultureInfo.InvariantCulture);
                float z = float.Parse(values[index++], System.Globalization.CultureInfo.InvariantCulture);

                array[i] = new Vector3(x, y, z);
            }

            return array;
        }
    }
}
