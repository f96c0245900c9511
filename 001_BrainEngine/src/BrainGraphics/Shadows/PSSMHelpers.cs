/*
 * Computes the data for parallel-split shadow maps: camera and light view and projection matrices,
 * split distances along the camera's depth, frustum corners, and a light projection cropped to fit
 * a set of corners. The methods share state through public fields. AdjustCameraPlanes derives
 * _fCameraFar, which CalculateSplitDistances reads. CalculateFrustumCorners fills an eight-point
 * array of the kind AdjustCameraPlanes and CalculateLightForFrustum read, and the latter writes
 * the cropped _mLightProj and _fLightFar.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BrainEngine.BrainGraphics.Shadows
{
    public class PSSMHelpers
    {


        public Matrix _mLightView;

        public Matrix _mLightProj;

        public Vector3 _vLightSource;

        public Vector3 _vLightTarget;

        public Matrix _mCameraView;

        public Matrix _mCameraProj;

        public Vector3 _vCameraSource = new Vector3(0.0f, 20.0f, -110.0f);

        public Vector3 _vCameraTarget = new Vector3(0.0f, 20.0f, -109.0f);

        public Vector3 _vCameraUpVector = new Vector3(0.0f, 1.0f, 0.0f);

        public float _fCameraNear = 0.5f;

        /// <summary>
        /// Derived by AdjustCameraPlanes; the camera projection itself is always built with
        /// _fCameraFarMax.
        /// </summary>
        public float _fCameraFar = 400.0f;

        public float _fCameraFarMax = 400.0f;

        public float _fCameraFOV = 45.0f;

        public float _fLightNear = 10.0f;

        public float _fLightFar = 400.0f;

        public float _fLightFarMax = 400.0f;

        public float _fLightFOV = 90.0f;

        public float _fLightRotation = MathHelper.ToRadians(150);

        /// <summary>
        /// Blends logarithmic (1) and uniform (0) split spacing; it is clamped into [0, 1] before
        /// every use.
        /// </summary>
        public float _fSplitSchemeLambda;

        public const int _iNumSplits = 2;

        public float[] _pSplitDistances;



        public PSSMHelpers()
        {
            // Two splits need three boundaries: the near plane, one inner distance, and the far
            // plane.
            _pSplitDistances = new float[3];
        }

        public void CalculateViewProj(out Matrix view, out Matrix projection, Vector3 position, Vector3 target, Vector3 up, float fov, float near, float far, float aspect)
        {

            // Equal points would give no look direction, so the target is moved off by (10, 10,
            // 10). fov is taken in degrees.
            if (position == target)
                target += new Vector3(10, 10, 10);

            view = Matrix.CreateLookAt(position, target, up);
            projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(fov), aspect, near, far);
        }

        public void AdjustCameraPlanes(Vector3 scene_max, Vector3 scene_min, Vector3[] corners)
        {
            CalculateViewProj(out _mCameraView, out _mCameraProj, _vCameraSource, _vCameraTarget, _vCameraUpVector, _fCameraFOV, _fCameraNear, _fCameraFarMax, 1.0f);


            float minz = 0.0f;
            // The third column of the view matrix gives each corner's view-space Z. Points in
            // front of the camera have negative Z, so minz ends at the farthest corner. For
            // example, a farthest corner at Z = -150 gives a far plane of 150.5 with near 0.5. If
            // no corner is in front, minz stays 0 and far equals near.
            for (int i = 0; i < 8; i++)
            {
                float z = (corners[i].X * _mCameraView.M13 + corners[i].Y * _mCameraView.M23 + corners[i].Z * _mCameraView.M33 + 1.0f * _mCameraView.M43);

                if (z < minz)
                    minz = z;
            }
            _fCameraFar = -minz + _fCameraNear;
        }

        public void CalculateSplitDistances(float split_helper)
        {
            _fSplitSchemeLambda = MathHelper.Clamp(_fSplitSchemeLambda, 0f, 1f);

            // With near 0.5, far 400 and lambda 0.5, i = 1 gives f = 0.5, a logarithmic value of
            // 0.5*sqrt(800) ≈ 14.14 and a uniform value of 200.25, blending to about 107.2.
            for (int i = 0; i < _iNumSplits; ++i)
            {
                float f = (float)(i) / (1f * (float)(_iNumSplits));

                float f1 = _fCameraNear * (float)(Math.Pow((_fCameraFar / _fCameraNear), f));

                float f2 = _fCameraNear + (_fCameraFar - _fCameraNear) * f;

                _pSplitDistances[i] = f1 * _fSplitSchemeLambda + f2 * (1.0f - _fSplitSchemeLambda);
            }

            // The loop's index-0 result is overwritten, and index 2 is set here, so the outer
            // boundaries are exactly near and far.
            _pSplitDistances[0] = _fCameraNear;
            _pSplitDistances[2] = _fCameraFar;
        }

        public void CalculateLightForFrustum(Vector3[] pCorners)
        {
            CalculateViewProj(out _mLightView, out _mLightProj, _vLightSource, _vLightTarget, Vector3.Up, _fLightFOV, _fLightNear, _fLightFarMax, 1.0f);

            // Despite the names, the loop leaves minX and minY as the largest projected X and Y,
            // and maxX and maxY as the smallest.
            float minX = float.MinValue;
            float minY = float.MinValue;
            float minZ = 0.0f;

            float maxX = float.MaxValue;
            float maxY = float.MaxValue;

            Matrix worldToTextureClipSpace = _mLightView * _mLightProj;

            Vector4 screenspace;
            for (int i = 0; i < 8; ++i)
            {

                screenspace = Vector4.Transform(pCorners[i], worldToTextureClipSpace);
                screenspace.X = screenspace.X / screenspace.W;
                // Only X and Y are divided by W; Z stays in undivided clip space, and the largest
                // Z above 0 becomes minZ.
                screenspace.Y = screenspace.Y / screenspace.W;

                if (screenspace.X > minX)
                    minX = screenspace.X;

                if (screenspace.Y > minY)
                    minY = screenspace.Y;

                if (screenspace.Y < maxY)
                    maxY = screenspace.Y;

                if (screenspace.X < maxX)
                    maxX = screenspace.X;

                if (screenspace.Z > minZ)
                    minZ = screenspace.Z;
            }

            // Clamping keeps the crop inside the light's original frustum, so corners outside its
            // view do not widen it.
            minX = MathHelper.Clamp(minX, -1.0f, 1.0f);
            minY = MathHelper.Clamp(minY, -1.0f, 1.0f);
            maxX = MathHelper.Clamp(maxX, -1.0f, 1.0f);
            maxY = MathHelper.Clamp(maxY, -1.0f, 1.0f);

            // The light's far plane is pulled in to just past the deepest corner, with 1.5 added
            // as slack, and the projection is rebuilt with it.
            _fLightFar = (minZ + _fLightNear + 1.5f);

            CalculateViewProj(out _mLightView, out _mLightProj, _vLightSource, _vLightTarget, Vector3.Up, _fLightFOV, _fLightNear, _fLightFar, 1.0f);
            

            // Maps the projected X range onto [-1, 1]. For example, with minX = 0.3 and maxX =
            // -0.5, the scale is 2/0.8 = 2.5 and the offset is 0.25, so -0.5 goes to -1 and 0.3
            // goes to 1.
            float fScaleX = 2.0f / (minX - maxX);
            float fScaleY = 2.0f / (minY - maxY);
            float fOffsetX = -0.5f * (minX + maxX) * fScaleX;
            float fOffsetY = -0.5f * (minY + maxY) * fScaleY;

            Matrix mCropMatrix = new Matrix(fScaleX, 0.0f, 0.0f, 0.0f,
                                            0.0f, fScaleY, 0.0f, 0.0f,
                                            0.0f, 0.0f, 1.0f, 0.0f,
                                            fOffsetX, fOffsetY, 0.0f, 1.0f);

            _mLightProj *= mCropMatrix;

            // Divides the clip-space Z the projection produces by _fLightFar.
            _mLightProj.M33 /= _fLightFar;
            _mLightProj.M43 /= _fLightFar;
        }

        public void CalculateFrustumCorners (Vector3 vSource, Vector3 vTarget, Vector3 vUp, float fNear, float fFar, float fFOV, float fAspect, float fScale, ref Vector3[] corners)
        {
            // Builds an orthonormal basis: n looks forward, u = up × n runs sideways, and v = n ×
            // u runs up. fFOV is vertical and in degrees, and fAspect widens it.
            Vector3 n = vTarget - vSource;
            n = Vector3.Normalize(n);

            Vector3 u = Vector3.Cross(vUp, n);
            u = Vector3.Normalize(u);

            Vector3 v = Vector3.Cross(n, u);

            float nearH = (float)(Math.Tan((MathHelper.ToRadians(fFOV) * 0.5f))) * fNear;
            float nearW = nearH * fAspect;

            float farH = (float)(Math.Tan((MathHelper.ToRadians(fFOV) * 0.5f))) * fFar;
            float farW = farH * fAspect;

            Vector3 nc = vSource + n * fNear;
            Vector3 fc = vSource + n * fFar;

            // Corners 0-3 lie on the near plane and corners 4-7 on the far plane, each quad
            // ordered (-u,-v), (-u,+v), (+u,+v), (+u,-v). The array needs at least eight slots.
            corners[0] = nc - u * nearW - v * nearH;
            corners[1] = nc - u * nearW + v * nearH;
            corners[2] = nc + u * nearW + v * nearH;
            corners[3] = nc + u * nearW - v * nearH;

            corners[4] = fc - u * farW - v * farH;
            corners[5] = fc - u * farW + v * farH;
            corners[6] = fc + u * farW + v * farH;
            corners[7] = fc + u * farW - v * farH;

            Vector3 vCenter = new Vector3(0, 0, 0);
            for (int i = 0; i < 8; i++)
            {
                vCenter += corners[i];
            }
            vCenter /= 8.0f;

            Vector3 vOffset;
            // Scales the corners about their centroid: an fScale of 1 leaves them unchanged, and
            // 1.1 moves each 10% farther from the centre.
            for (int i = 0; i < 8; i++)
            {
                vOffset = (corners[i] - vCenter);

                corners[i] += vOffset * (fScale - 1.0f);
            }        
        }



    }
}
