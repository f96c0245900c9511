/*
 * Defines the abstract base for objects placed in a scene. It holds visibility, transparency,
 * shadow flags, a bit set of visual effects, highlight and hue colours, a name and the owning
 * scene, plus virtual hooks that derived objects override for culling, updating, animation and
 * picking. Objects can be built from a type, copied through the clone constructor, or filled from
 * content data by Read, which consumes string tokens until an end marker. The special object
 * subclass adds a type code and a matrix and reads both before the base token stream.
 */
using System;

using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

using BrainEngine.BrainAnimation;

namespace BrainEngine
{
    public abstract class BrainSceneObject : IDisposable
    {
        protected bool m_Visible = true;
        protected float m_Alpha = 1f;

        public BrainSceneObject(BrainSceneObjectType objecttype)
        {
            mObjectType = objecttype;
        }

        /// <summary>
        /// Copies the name, scene reference, dynamic flag, both shadow flags, alpha and object
        /// type, and marks the copy as cloned. Visibility, effect flags, highlight and hue are not
        /// copied, so the copy starts visible with those values at their defaults.
        /// </summary>
        public BrainSceneObject(BrainSceneObject clone)
        {
            m_Cloned = true;
            m_DynamicObject = clone.m_DynamicObject;
            m_Name = clone.m_Name;
            m_SceneRef = clone.m_SceneRef;

            m_ReceiveShadow = clone.ReceiveShadow;
            m_CastShadow = clone.m_CastShadow;

            m_Alpha = clone.m_Alpha;
            mObjectType = clone.mObjectType;
        }
        /// <summary>
        /// The base version always throws, so only derived types that override it can be cloned.
        /// </summary>
        public virtual BrainSceneObject Clone()
        {
            throw new Exception("you must ovveride this");
        }

        public abstract void Cull(ref BrainFrustum frustum, CullPass pass);
        public abstract bool CullTest(ref BrainFrustum frustum);
        public abstract bool CullTest(ref BrainFrustum frustum, float bias);
        public abstract void Update(BrainTime time);

        public virtual void Dispose() { }
        public virtual void CloneTransform(Matrix matrix) { }
        public virtual void OnDeserialized() { }
        public virtual void OnInsertToScene() { }
        public virtual void Recycle() { }
        public virtual void SetImprovedBlending(bool enabled) { }
        public virtual void SetSpecialObject(bool enabled) { }
        public virtual Vector3[] GetTransformedBoundingBoxCorners()
        {
            return null;
        }
        public virtual bool HasAlphaGeometry()
        {
            return false;
        }
        public virtual void SetColor(Color color) { }
        /// <summary>
        /// The shadow setters are virtual and Read calls them, so overrides also run during
        /// deserialization.
        /// </summary>
        public virtual void SetReceiveShadow(bool value)
        {
            m_ReceiveShadow = value;
        }
        public virtual void SetCastShadow(bool value)
        {
            m_CastShadow = value;
        }

        public virtual void PlayAnimationLoop(SkinAnimationID id) { }
        public virtual void PlayAnimation(SkinAnimationID id) { }
        public virtual float? Intersects(Ray ray, bool trianglebasis)
        {
            return null;
        }
       

        protected BrainSceneObjectType mObjectType;
        public BrainSceneObjectType ObjectType
        {
            get { return mObjectType; }
        }

        protected BrainScene m_SceneRef;
        public BrainScene SceneRef
        {
            get { return m_SceneRef; }
            set { m_SceneRef = value; }
        }

        protected Vector4 mHighlightFxColorAlpha;
        public Vector4 HighlightFxColorAlpha
        {
            get { return mHighlightFxColorAlpha; }
        }
        /// <summary>
        /// Converts each byte channel to the 0 to 1 range; for example, R = 255 becomes 1.0 and A =
        /// 51 becomes 0.2.
        /// </summary>
        public void SetHighlightColorAlpha(Color color)
        {
            mHighlightFxColorAlpha = new Vector4(
                color.R / 255.0f,
                color.G / 255.0f,
                color.B / 255.0f,
                color.A / 255.0f);
        }

        private Color mHueColor;
        public Color HueColor
        {
            get { return mHueColor; }
            set { mHueColor = value; }
        }

        protected BrainSceneObjectFX mObjectFX;
        public BrainSceneObjectFX ObjectFX
        {
            get
            {
                return mObjectFX;
            }
            set
            {
                mObjectFX = value;
            }
        }
        /// <summary>
        /// Returns true when any bit of fx is set in the current flags. A combined value succeeds
        /// if either of its bits is on, and passing 0 always returns false.
        /// </summary>
        public bool IsEffectOn(BrainSceneObjectFX fx)
        {
            if ((mObjectFX & fx) != 0)
            {
                return true;
            }
            return false;
        }
        public virtual void EnableEffect(BrainSceneObjectFX fx)
        {
            mObjectFX |= fx;
        }
        /// <summary>
        /// Clears only the bits in fx and leaves every other effect as it was.
        /// </summary>
        public virtual void DisableEffect(BrainSceneObjectFX fx)
        {
            mObjectFX &= ~(fx);
        }

        protected string m_Name;
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        protected bool m_IsOnRenderer;
        public bool IsOnRenderer
        {
            get { return m_IsOnRenderer; }
            set { m_IsOnRenderer = value; }
        }

        protected bool m_DynamicObject;
        public bool DynamicObject
        {
            get { return m_DynamicObject; }
            set { m_DynamicObject = value; }
        }

        protected bool mRequiresLightingUpdate;
        public bool RequiresLightingUpdate
        {
            get { return mRequiresLightingUpdate; }
            set { mRequiresLightingUpdate = value; }
        }

        protected bool m_CastShadow;
        public bool CastShadow
        {
            get { return m_CastShadow; }
        }

        protected bool m_ReceiveShadow;
        public bool ReceiveShadow
        {
            get { return m_ReceiveShadow; }
        }

        public bool Visible { get { return m_Visible; } }

        protected bool m_Cloned;
        public bool Cloned { get { return m_Cloned; } }

        public bool Culled;
        public bool HelperCullTested;
        public bool HelperShadowCullTested;
        protected bool mShadowCameraCulled;
        public bool ShadowCameraCulled
        {
            get { return mShadowCameraCulled; }
            set { mShadowCameraCulled = value; }
        }

        /// <summary>
        /// This is hide or show transparancy, use SetReceiveShadow or SetCastShadow for adjusting shadows
        /// </summary>
        public float Alpha
        {
            get
            {
                return m_Alpha;
            }
            set
            {
                m_Alpha = value;
            }
        }

        public virtual bool IsSkinned
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Reads one string token per iteration and handles the name, dynamic and shadow markers,
        /// each of which is followed by its value. Any other token is skipped with nothing more
        /// read after it. The loop ends only on the end marker; if the stream runs out first,
        /// ContentReader throws at the end of the stream.
        /// </summary>
        public virtual void Read(ContentReader reader)
        {
            string token = null;

            do
            {
                token = reader.ReadString();

                if (token == "TOKEN_NAME_BEGIN")
                {
                    m_Name = reader.ReadString();
                }
                if (token == "TOKEN_ISDYNAMIC_BEGIN")
                {
                    m_DynamicObject = reader.ReadBoolean();
                }
                // The shadow marker is followed by two booleans: the cast flag first, then the
                // receive flag.
                if (token == "TOKEN_SHADOW_BEGIN")
                {
                    bool temp = reader.ReadBoolean();
                    SetCastShadow(temp);
                    temp = reader.ReadBoolean();
                    SetReceiveShadow(temp);
                }
            }
            while (token != "TOKEN_BRAINSCENEOBJECT_END");
        }

        public virtual void Show()
        {
            m_Visible = true;
        }
        public virtual void Hide()
        {
            m_Visible = false;
        }

        public virtual void SetWorldMatrix(Matrix matrix) { }
        public virtual void OnRemoveFromScene() { }
    }

    public class BrainSceneObjectSpecial : BrainSceneObject
    {
        protected BrainSceneObjectSpecialType m_SpecialType;
        public BrainSceneObjectSpecialType SpecialType
        {
            get { return m_SpecialType; }
            set { m_SpecialType = value; }
        }

        protected Matrix m_Matrix;

        public Matrix Matrix
        {
            get { return m_Matrix; }
            set { m_Matrix = value; }
        }

        public BrainSceneObjectSpecial()
            : base(BrainSceneObjectType.Special)
        {

        }

        /// <summary>
        /// Copies the special type and matrix on top of the fields the base clone constructor
        /// copies.
        /// </summary>
        public BrainSceneObjectSpecial(BrainSceneObjectSpecial clone)
            : base(clone)
        {
            m_SpecialType = clone.m_SpecialType;
            m_Matrix = clone.m_Matrix;
        }

        public override void Cull(ref BrainFrustum frustum, CullPass pass)
        {
            throw new NotImplementedException();
        }

        public override bool CullTest(ref BrainFrustum frustum)
        {
            throw new NotImplementedException();
        }

        public override bool CullTest(ref BrainFrustum frustum, float bias)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Reads the type code and matrix that precede the base token stream, then the base tokens,
        /// then one more string after the base end marker, which moves the reader past that string.
        /// </summary>
        public override void Read(ContentReader reader)
        {
            m_SpecialType = (BrainSceneObjectSpecialType)reader.ReadInt32();
            m_Matrix = reader.ReadMatrix();

            base.Read(reader);
            string meshname = reader.ReadString();
        }

        public override void Update(BrainTime time)
        {
            
        }
    }
}
