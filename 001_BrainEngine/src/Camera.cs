/*
 * Holds camera settings as public fields for other code to read and write; the constructor and
 * UpdateBrainCamera run no logic on them.
 */
using System;
using BrainEngine.BrainGraphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BrainEngine
{
	/// <summary>
	/// Camera Object
	/// More or less ment to be a property object.
	/// </summary>
	public class Camera
	{
		#region Variables
		
		/// <summary>
		/// Every new camera starts on the shared BrainRoot.GlobalLayer object, not on a layer of
		/// its own.
		/// </summary>
		public BrainLayer Layer = BrainRoot.GlobalLayer;
		public bool Emulate2DMode = false;
		public string LayerName
		{
			get { return Layer.Name; }
			set
			{
				// Setting a name swaps in the layer object that BrainRoot.GetNewOrCasheLayer
				// returns for it; the getter reads Layer.Name, so a null Layer makes it throw.
				Layer = BrainRoot.GetNewOrCasheLayer(value);
			}
		}
		public bool SetNearFarToLocked = true;
		public Vector3 PitchYawRoll = new Vector3(0, 0, 0);
		public Vector3 m_Pitch = new Vector3(0, 0, 0);
		public Vector3 Up = new Vector3(0, 0, 0);
		public Vector3 Lerpable_Position = new Vector3(0, 0, 0);
		public Vector3 Chase_TargetOffset = new Vector3(0, 0, 0);
		public float Chase_XYTargetDistance;
		public float Chase_TargetDistance;
		public float Chase_Accel;
		public float Chase_MaxSpeed;
		public Vector3 Chase_Speed = new Vector3(0, 0, 0);
		/// <summary>
		/// Default bindings are W, S, A, D for movement, the left mouse button and Space; each
		/// camera can rebind them separately.
		/// </summary>
		public BrainVirtualKeys Movement_Forward = BrainVirtualKeys.W;
		public BrainVirtualKeys Movement_Backward = BrainVirtualKeys.S;
		public BrainVirtualKeys Movement_StrafeLeft = BrainVirtualKeys.A;
		public BrainVirtualKeys Movement_StrafeRight = BrainVirtualKeys.D;
		public BrainVirtualKeys Movement_UseMouseKey = BrainVirtualKeys.LeftButton;
		public BrainVirtualKeys Movement_JumpKey = BrainVirtualKeys.Space;
		/// <summary>
		/// These Type fields start as null and the float settings below start at zero until set.
		/// </summary>
		public Type Sweep_WorldEntity_LerpType;
		public Type Chase_ChaseObject_LerpType;
		public float Sweep_Joker_Distance;
		public float Sweep_Joker_Pow;
		public float Sweep_Joker_WeightPercentage;
		public float Chase_XYChaseWeightPercentage;
		public float Chase_ChaseWeightPercentage;
		public float Movement_MaxSpeed;
		public float Movement_Accel;
		#endregion
		#region New Methods

		/// <summary>
		/// Constructor method.
		/// </summary>
		public Camera()
		{
			InitializeBrainCamera();
		}
		/// <summary>
		/// Initializes the brain camera.
		/// </summary>
		private void InitializeBrainCamera()
		{
		}
		#endregion
		#region Update
		/// <summary>
		/// Updates the brain camera.
		/// </summary>
		/// <param name="time">The time.</param>
		public void UpdateBrainCamera(BrainTime time)
		{
		}
		#endregion
	}
}
