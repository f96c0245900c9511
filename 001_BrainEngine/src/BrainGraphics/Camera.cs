/*
 * Holds a camera's position, target and lens settings, and builds view and projection matrices
 * from them. BuildCamera, BuildFaceView and BuildTopView each replace both matrices and refresh
 * the frustum from view times projection. The property setters only store values, so changes show
 * up only after one of those build calls. The constructor takes the aspect ratio from the back
 * buffer and builds at once. Projection to screen and the basis vectors read whichever matrices
 * were built last.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using BrainEngine.Physics;

namespace BrainEngine.BrainGraphics
{
    public class Camera
    {
        protected Vector3 m_TargetPoint = Vector3.Zero;


        protected Matrix m_ViewMatrix = Matrix.Identity;
        protected Matrix m_ProjectionMatrix = Matrix.Identity;

        /// <summary>
        /// 45 degrees, stored in radians as CreatePerspectiveFieldOfView expects.
        /// </summary>
        protected float m_FieldOfView = MathHelper.ToRadians(45f);
        protected float m_NearClipPlane = 0.1f;
        protected float m_FarClipPlane = 80f;
        /// <summary>
        /// A 4:3 default, replaced in the constructor by the back buffer's width over height.
        /// </summary>
        protected float m_AspectRatio = 80f / 60f;

        protected BrainFrustum m_Frustum = new BrainFrustum(Matrix.Identity);

        public BrainFrustum Frustum
        {
            get { return m_Frustum; }
        }
        /// <summary>
        /// Starting position; with TargetPoint at the origin it looks diagonally down toward it.
        /// </summary>
        protected Vector3 m_Position = new Vector3(-40, 40, -40);
        protected Vector3 mLastPosition = new Vector3(-40, 40, -40);

        public Vector3 Position
        {
            get { return m_Position; }
            set { m_Position = value; }
        }

        public Vector3 LastPosition
        {
            get { return mLastPosition; }
        }

        public Vector3 TargetPoint
        {
            get { return m_TargetPoint; }
            set { m_TargetPoint = value; }
        }

        /// <summary>
        /// Uses the current view and projection with an identity world, so the point must be in
        /// world space; the result's X and Y are viewport pixels and Z is depth.
        /// </summary>
        public Vector3 Convert3DPointTo2D(Vector3 point)
        {
            return GraphicDevice.DefaultViewport.Project(point, m_ProjectionMatrix, m_ViewMatrix, Matrix.Identity);
        }

        public Camera()
        {

            // Example: a 1280 by 720 back buffer gives about 1.778; the float casts avoid integer
            // division.
            AspectRatio = (float)GraphicDevice.PresentParameters.BackBufferWidth / (float)GraphicDevice.PresentParameters.BackBufferHeight;
            // Building here makes the matrices and frustum valid right after construction.
            BuildCamera();
        }

        /// <summary>
        /// These setters only store the value; call BuildCamera to apply it.
        /// </summary>
        public float NearClipPlane
        {
            get { return m_NearClipPlane; }
            set { m_NearClipPlane = value; }
        }

        public float FarClipPlane
        {
            get { return m_FarClipPlane; }
            set { m_FarClipPlane = value; }
        }

        public float AspectRatio
        {
            get { return m_AspectRatio; }
            set { m_AspectRatio = value; }
        }

        public float FieldOfView
        {
            get { return m_FieldOfView; }
            set { m_FieldOfView = value; }
        }


        /// <summary>
        /// Reads the camera basis from the columns of the view matrix. This works because the
        /// rotation part is orthonormal. The third column is the backward axis, so forward is its
        /// negation.
        /// </summary>
        public Vector3 GetRightVector()
        {
            return new Vector3(m_ViewMatrix.M11, m_ViewMatrix.M21, m_ViewMatrix.M31);
        }
        public Vector3 GetForwardVector()
        {
            return new Vector3(-m_ViewMatrix.M13, -m_ViewMatrix.M23, -m_ViewMatrix.M33);
        }
        public Vector3 GetUpVector()
        {
            return new Vector3(m_ViewMatrix.M12, m_ViewMatrix.M22, m_ViewMatrix.M32);
        }
        public Matrix ViewMatrix
        {
            get
            {
                return m_ViewMatrix;
            }
        }
        public Matrix ProjectionMatrix
        {
            get
            {
                return m_ProjectionMatrix;
            }
        }

        /// <summary>
        /// Up is fixed at +Y, so a position straight above or below the target gives CreateLookAt a
        /// degenerate basis.
        /// </summary>
        public virtual void BuildCamera()
        {
            m_ProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(m_FieldOfView, m_AspectRatio, m_NearClipPlane, m_FarClipPlane);


            m_ViewMatrix = Matrix.CreateLookAt(m_Position, m_TargetPoint, new Vector3(0, 1, 0));
            Matrix temp;
            // Under XNA's row-vector convention, view times projection applies the view first; the
            // frustum is built from this combined matrix.
            Matrix.Multiply(ref m_ViewMatrix, ref m_ProjectionMatrix, out temp);
            m_Frustum.SetMatrix(ref temp);
        }

        public virtual void BuildFaceView()
        {
            // Orthographic projection with one unit per back-buffer pixel, looking down -Z with
            // Up as up.
            m_ProjectionMatrix = Matrix.CreateOrthographic(GraphicDevice.PresentParameters.BackBufferWidth, GraphicDevice.PresentParameters.BackBufferHeight, 0, 1000);

            // The camera sits at z 0.5 looking toward -z, so with near 0 and far 1000, depths from
            // z 0.5 down to z -999.5 are kept.
            Vector3 pos = new Vector3(0.5f, -0.5f, 0.5f);
            Vector3 look_at = new Vector3(0.5f, -0.5f, -0.51f);
            m_ViewMatrix = Matrix.CreateLookAt(pos, look_at, Vector3.Up);
            Matrix temp;
            Matrix.Multiply(ref m_ViewMatrix, ref m_ProjectionMatrix, out temp);
            m_Frustum.SetMatrix(ref temp);
        }

        public virtual void BuildTopView(AxisAlignedBoundingBox aabb)
        {
            // Width and height match the box's X and Z extents, so the box's footprint fills the
            // view exactly.
            m_ProjectionMatrix = Matrix.CreateOrthographic(aabb.Length.X, aabb.Length.Z, 0, 1000);

            // The camera is 200 units up, looking down at the center with Forward (-Z) as screen
            // up; near 0 and far 1000 keep world Y from 200 down to -800.
            Vector3 pos = new Vector3(aabb.Center.X + 0.01f, 200, aabb.Center.Z);
            m_ViewMatrix = Matrix.CreateLookAt(pos, aabb.Center, Vector3.Forward);
            Matrix temp;
            Matrix.Multiply(ref m_ViewMatrix, ref m_ProjectionMatrix, out temp);
            m_Frustum.SetMatrix(ref temp);
        }

        private void DeviceWindow_SizeChanged(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// Only the aspect ratio changes; the matrices keep their old values until the next build
        /// call.
        /// </summary>
        public  void Resize(int w, int h)
        {
            this.AspectRatio = (float)w / (float)h;
        }
    }
}
