/*
 * Describes a box by two opposite corners. The constructor stores them and derives the center, the
 * edge lengths and all eight corner points once. Every property is a plain field accessor, so
 * setting Maximum or Minimum later leaves Center, Length and Corners unchanged. Position is a
 * separate value that starts at zero and takes no part in any calculation here.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BrainEngine.Physics
{
    public class OrientedBoundingBox
    {
        private Vector3 m_Maximum = Vector3.Zero;
        private Vector3 m_Minimum = Vector3.Zero;
        private Vector3 m_Center = Vector3.Zero;
        private Vector3[] m_Corners = null;
        private Vector3 m_Length = Vector3.Zero;
        private Vector3 m_Position = Vector3.Zero;


        public Vector3 Maximum
        {
            get { return m_Maximum; }
            set { m_Maximum = value; }
        }
        public Vector3 Minimum
        {
            get { return m_Minimum; }
            set { m_Minimum = value; }
        }
        public Vector3 Center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }
        public Vector3[] Corners
        {
            get { return m_Corners; }
            set { m_Corners = value; }
        }
        public Vector3 Length
        {
            get { return m_Length; }
            set { m_Length = value; }
        }

        /// <summary>
        /// Position der BOX
        /// </summary>
        public Vector3 Position
        {
            get { return m_Position; }
            set { m_Position = value; }
        }

        /// <summary>
        /// Generieren der Oriented BoundingShape
        /// </summary>
        /// <param name="maximum"></param>
        /// <param name="minimum"></param>
        public OrientedBoundingBox(Vector3 maximum, Vector3 minimum)
        {
            m_Maximum = maximum;
            m_Minimum = minimum;
            //center ist die MinPunkt - MaxPunkt geteilt durch 2 plus den Minimum
            m_Center = minimum + new Vector3((maximum.X - minimum.X) / 2, (maximum.Y - minimum.Y) / 2, (maximum.Z - minimum.Z) / 2);
            // For minimum (0,0,0) and maximum (2,4,6), the center above is (1,2,3) and Length is
            // (2,4,6). Any axis where the minimum exceeds the maximum gives a negative Length
            // component.
            m_Length = m_Maximum - m_Minimum;
            m_Corners = new Vector3[8];
            // Corners 0 to 3 lie at minimum Y and corners 4 to 7 at maximum Y. Each group walks
            // round its face in the same X/Z order, so corner i+4 sits directly above corner i.
            m_Corners[0] = new Vector3(minimum.X, minimum.Y, minimum.Z);
            m_Corners[1] = new Vector3(minimum.X, minimum.Y, maximum.Z);
            m_Corners[2] = new Vector3(maximum.X, minimum.Y, maximum.Z);
            m_Corners[3] = new Vector3(maximum.X, minimum.Y, minimum.Z);
            m_Corners[4] = new Vector3(minimum.X, maximum.Y, minimum.Z);
            m_Corners[5] = new Vector3(minimum.X, maximum.Y, maximum.Z);
            m_Corners[6] = new Vector3(maximum.X, maximum.Y, maximum.Z);
            m_Corners[7] = new Vector3(maximum.X, maximum.Y, minimum.Z);
        }

    }
}
