/*
 * Holds two fixed directional lights, each a normalized direction and a colour, set once in the
 * constructor. Dispose and OnDeserialized do nothing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BrainEngine
{
    /// <summary>
    /// Sonnenlicht
    /// </summary>

    public class BrainSceneObjectSunLight
    {
        private Vector3 m_Direction0;
        public Vector3 Direction0
        {
            get { return m_Direction0; }
            set { m_Direction0 = value; }
        }
        private Vector3 m_Direction1;
        public Vector3 Direction1
        {
            get { return m_Direction1; }
            set { m_Direction1 = value; }
        }
        private Color m_Color0;
        public Color Color0
        {
            get { return m_Color0; }
            set { m_Color0 = value; }
        }
        private Color m_Color1;
        public Color Color1
        {
            get { return m_Color1; }
            set { m_Color1 = value; }
        }
        public BrainSceneObjectSunLight()
        {
            // Hier die LOS Richtung des Lichts berechnen (Vector FRom ToVector)
            Vector3 color0 = new Vector3(63, 100, 95) * 1.99f;
            // Casting the scaled channels to byte drops the fraction: (63,100,95)*1.99 gives
            // colour (125,199,189), and (70,50,0)*1.99 gives (139,99,0).
            Vector3 color1 = new Vector3(70, 50, 0) * 1.99f;

            // Subtracting Vector3.Zero leaves the vector unchanged; normalizing (-20,10,0) gives
            // about (-0.894,0.447,0).
            m_Direction0 = new Vector3(-20, 10, 0) - Vector3.Zero;
            m_Direction0.Normalize();
            m_Color0 = new Color((byte)color0.X, (byte)color0.Y, (byte)color0.Z);

            // (15,7.2,0) normalizes to about (0.901,0.433,0), so both directions lie in the XY
            // plane.
            m_Direction1 = new Vector3(15, 7.2f, 0) - Vector3.Zero;
            m_Direction1.Normalize();
            m_Color1 = new Color((byte)color1.X, (byte)color1.Y, (byte)color1.Z);

        }
        public void Dispose()
        {
        }
        public void OnDeserialized()
        {
        }
    }
}
