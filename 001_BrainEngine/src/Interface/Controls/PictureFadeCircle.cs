/*
 * Builds a fan of triangles that approximates a circle of radius 30 around the center of the
 * control's rectangle. Each outer point is clamped into that rectangle, and every vertex is
 * colored black at alpha 220. Each constructor builds the vertex array once, from the position and
 * size known at that moment, so later changes to X, Y, Width or Height do not move it.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BrainEngine.Interface.Controls
{
    public class PictureFadeCircle : Control
    {
        Texture m_Texture;

        public Texture Texture
        {
            get { return m_Texture; }
            set { m_Texture = value; }
        }

        /// <summary>
        /// Three vertices per segment: the center, then the next point around the circle, then the
        /// current one. m_Quality sets the number of segments.
        /// </summary>
        VertexStructure2D[] m_Vertices;
        int m_Quality = 20;
        /// <summary>
        /// With no rectangle set, X, Y, Width and Height are all 0, so every outer point is clamped
        /// onto the origin.
        /// </summary>
        public PictureFadeCircle()
        {
            CreateCircle();
        }

        public PictureFadeCircle(float x, float y, float z, float width, float height, string image_file_name)
        {
            m_X = x;
            m_Y = y;
            m_Width = width;
            m_Height = height;
            m_Texture = InterfaceDevice.LoadTexture(image_file_name);

            CreateCircle();
        }

        public PictureFadeCircle(float x, float y, float z, float width, float height, Texture texture)
        {
            m_X = x;
            m_Y = y;
            m_Width = width;
            m_Height = height;
            m_Texture = texture;

            CreateCircle();
        }

        public PictureFadeCircle(float x, float y, float z, float width, float height, Color color)
        {
            m_X = x;
            m_Y = y;
            m_Width = width;
            m_Height = height;
            m_Color = color;

            CreateCircle();
        }

        void CreateCircle()
        {
            float circleReduce = 30;

            /////////// Create Circle
            m_Vertices = new VertexStructure2D[m_Quality * 3];

            float currentPosX = m_X + m_Width / 2;
            float currentPosY = m_Y + m_Height / 2;
            // 360 / m_Quality is integer division, giving an 18 degree step for quality 20. The
            // step passes through Helper.ToRadian before it reaches Math.Sin and Math.Cos, which
            // take radians.
            double circleAddX = Helper.ToRadian(360 / m_Quality);

            for (int circleLoop = 0; circleLoop < m_Vertices.Length; circleLoop += 3)
            {
                Vector3 radiusPoint = Vector3.Zero;

                //base point
                m_Vertices[circleLoop].Position = new Vector3(currentPosX, currentPosY, 0.4f);
                m_Vertices[circleLoop].Color = Color.Black;

                // Angle 0 points straight up on screen because the cosine term is negated. Segment
                // k puts its point at (cx + 30·sin, cy − 30·cos); k = 5 at 18 degree steps gives
                // 90 degrees, so the point is (cx + 30, cy).
                radiusPoint.X = (float)(circleReduce * Math.Sin(circleAddX * (circleLoop / 3)) + currentPosX);
                radiusPoint.Y = (float)(-circleReduce * Math.Cos(circleAddX * (circleLoop / 3)) + currentPosY);
                radiusPoint.Z = 0.4f;

                // Clamping keeps each point inside the control's rectangle, so on a rectangle
                // smaller than the 60-unit circle the fan is flattened against its edges.
                if (radiusPoint.X > Right)
                {
                    radiusPoint.X = Right;
                }

                if (radiusPoint.Y > Bottom)
                {
                    radiusPoint.Y = Bottom;
                }

                if (radiusPoint.X < X)
                {
                    radiusPoint.X = X;
                }

                if (radiusPoint.Y < Y)
                {
                    radiusPoint.Y = Y;
                }

                m_Vertices[circleLoop + 2].Position = radiusPoint;
                m_Vertices[circleLoop + 2].Color = Color.Black;

                radiusPoint.X = (float)(circleReduce * Math.Sin(circleAddX * (circleLoop / 3 + 1)) + currentPosX);
                radiusPoint.Y = (float)(-circleReduce * Math.Cos(circleAddX * (circleLoop / 3 + 1)) + currentPosY);

                radiusPoint.Z = 0.4f;

                if (radiusPoint.X > Right)
                {
                    radiusPoint.X = Right;
                }

                if (radiusPoint.Y > Bottom)
                {
                    radiusPoint.Y = Bottom;
                }

                if (radiusPoint.X < X)
                {
                    radiusPoint.X = X;
                }

                if (radiusPoint.Y < Y)
                {
                    radiusPoint.Y = Y;
                }

                m_Vertices[circleLoop + 1].Position = radiusPoint;
                m_Vertices[circleLoop + 1].Color = Color.Black;
            }

            // Replaces the per-vertex colors set above, so every vertex ends up black with alpha
            // 220.
            for (int i = 0; i < m_Vertices.Length; i++)
            {
                m_Vertices[i].Color = new Color(0, 0, 0, 220);
            }
        }

        private void AnimateCircle(BrainTime time)
        {
            for (int i = 0; i < m_Quality; i += 3)
            {
                float newAlpha1 = m_Vertices[i].Color.A;

                float newAlpha2 = m_Vertices[i + 1].Color.A;

                float newAlpha3 = m_Vertices[i + 2].Color.A;

                newAlpha1 -= ((float)time.ElapsedGameTime.TotalSeconds * 4);

                newAlpha2 = newAlpha1;
                newAlpha3 = newAlpha1;

                float minAlpha = 180f;
                newAlpha3 = minAlpha;
                newAlpha2 = minAlpha;
                newAlpha1 = minAlpha;

                m_Vertices[i].Color = new Color(m_Vertices[i].Color.R, m_Vertices[i].Color.G, m_Vertices[i].Color.B, (byte)newAlpha1);
                m_Vertices[i + 1].Color = new Color(m_Vertices[i + 1].Color.R, m_Vertices[i + 1].Color.G, m_Vertices[i + 1].Color.B, (byte)newAlpha2);
                m_Vertices[i + 2].Color = new Color(m_Vertices[i + 2].Color.R, m_Vertices[i + 2].Color.G, m_Vertices[i + 2].Color.B, (byte)newAlpha3);

                if (newAlpha1 != 0)
                {
                    return;
                }
            }
        }

        public override void UpdateContents(BrainTime time)
        {
            base.UpdateContents(time);
        }

        public override void DrawContents()
        {
        }
    }
}
