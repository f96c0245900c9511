using System;
using System.Linq;
using System.Text;
using BrainEngine;
using Microsoft.Xna.Framework;
using BrainEngine.BrainEngine2;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace System
{
	#region Misc. Class
	public static class BrainHelper
	{
		#region Create Matrix From Normal
		/// <summary>
		/// Creates a matrix rotation when all you have is
		/// a normal vector.  Mainly for use in the editor
		/// </summary>
		/// <param name="normal">The normal.</param>
		/// <returns></returns>
		public static Matrix CreateMatrixRotationNormal(Vector3 normal)
		{
			// Turns Up onto the normal: about the axis square to both, by the angle between them.
			// For Up itself, or Down, any level axis serves.
			float dot = Vector3.Dot(normal, Vector3.Up);
			Vector3 axis = Vector3.Cross(Vector3.Up, normal);
			if (axis.LengthSquared() < 1e-12f)
				axis = Vector3.Right;
			return Matrix.CreateFromAxisAngle(Vector3.Normalize(axis), (float)Math.Acos(MathHelper.Clamp(dot, -1.0f, 1.0f)));
		}
		#endregion
		/// <summary>
		/// StringBuilder.Append is extremely bad. It generates a lot of garbage by creating new strings.
		/// This method extends StringBuilder to allow appending primitives with no garbage.
		/// Only works with ints due to a bug in netcf.
		/// </summary>
		/// <param name="stringBuilder">The StringBuilder.</param>
		/// <param name="number">The number to append.</param>

		public static void StringBuilderAppend(System.Text.StringBuilder stringBuilder, int number)
		{
			// Only the sign goes in here; the digit loop below handles negative values through the
			// mirrored digit table.
			if (number < 0)
			{
				stringBuilder.Append('-');
			}

			int originalLength = stringBuilder.Length;

			// Digits are produced lowest first and each is inserted at the same position, so they
			// end up in reading order: 123 inserts 3, then 2 before it, then 1.
			do
			{
				// The digit table is centred on index 9, so a remainder from -9 to 9 maps to
				// '9'..'0'..'9'; -45 % 10 is -5 and picks '5'.
				stringBuilder.Insert(originalLength, _digits, 9 + number % 10, 1);
				number /= 10;
			}
			while (number != 0);
		}

		public static void StringBuilderAppend(System.Text.StringBuilder stringBuilder, float number)
		{
			// The cast truncates toward zero, so 3.9 appends "3" and -3.9 appends "-3".
			int NumberIn = (int)number;

			BrainHelper.StringBuilderAppend(stringBuilder, NumberIn);
		}

		public static bool TextStartsWith(StringBuilder builder, string text)
		{
			if (builder.Length < text.Length)
				return false;
			// Compares character by character; an empty text always matches.
			for (int i = 0; i < text.Length; i++)
				if (builder[i] != text[i])
					return false;
			return true;
		}

		public static double Log(double a, double newBase)
		{
			// Returns NaN for a base of 1, 0 or positive infinity, except that a value of 1 still
			// divides through.
			if (newBase != 1 && (a == 1 || (newBase != 0 && !Double.IsPositiveInfinity(newBase))))
				return Math.Log(a) / Math.Log(newBase);
			else
				return Double.NaN;
		}
		#region Color From Uint
		/// <summary>
		/// Used for editor colors
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns></returns>
		public static Color ColorFromUint(uint value)
		{
			// Reads the value as XNA packs a colour, 0xAARRGGBB, so a Color's PackedValue gives
			// back the same colour.
			byte blue = (byte)(value & 0xff);
			byte green = (byte)((value >> 8) & 0xff);
			byte red = (byte)((value >> 16) & 0xff);
			byte alpha = (byte)((value >> 24) & 0xff);
			return new Color(red, green, blue, alpha);
		}
		#endregion
		#region Clamps
		public static int Clamp(int value, int min, int max)
		{
			// The max test runs first, so when min is greater than max a value above max still
			// returns max.
			if (value > max) return max;
			if (value < min) return min;
			return value;
		}
		#endregion
		#region Percentages

		public static int Percent(int value, int percent)
		{
			// Integer division truncates: Percent(7, 50) gives 3.
			return (percent * value) / 100;
		}
		public static float Percent(float value, float percent)
		{
			return (percent * value) / 100;
		}
		public static float PercentInRange(int min, int max, float percent)
		{
			// Interpolates from min toward max: min 10, max 20, percent 25 gives 12.5.
			float dist = (float)(max - min);
			return (dist * percent / 100) + min;
		}
		public static float Percent(float value, int percent)
		{
			return (percent * value) / 100;
		}
		#endregion
		#region Create Joint Target World Matrix
		public static Matrix CreateJointMatrix(BrainSceneObjectModel model, BrainEngine.BrainAnimation.JointType joint)
		{
			Matrix? jointTransform = model.Animator.GetMatrixFromJoint(joint);
			// A joint with no transform falls back to identity, so the result is the model's
			// helper and world transform alone.
			if (!jointTransform.HasValue)
				jointTransform = Matrix.Identity;
			return jointTransform.Value * model.HelperTransformMatrix * model.WorldMatrix;
		}
		#endregion
		#region Create Vector3Array of all Model Positions
		public static Vector3[] CreateJointPosistionArray(BrainSceneObjectModel model)
		{
			// Returns null when the model has no animator; callers have to check for it.
			if (model.Animator == null)
				return null;
			return model.Animator.JointPositions;
		}
		public static Vector3[] CreatePositionsFromVertices(BrainSceneObjectModel model)
		{
			return model.VertexPositions;
		}
		#endregion
		public static readonly BrainTime ZeroGameTime = new BrainTime();
		private static readonly char[] _digits = {
		'9', '8', '7', '6', '5', '4', '3', '2', '1', '0',
		'1', '2', '3', '4', '5', '6', '7', '8', '9'};




	}

    #endregion
}
