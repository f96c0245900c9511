// Stand-in for XNA Game Studio 3.1: graphics (EffectParameter, EffectParameterCollection).
// A parameter keeps the value set on it and gives it back from GetValueX (an InvalidCastException
// when the value set was of another type).
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    public sealed class EffectParameter
    {
        readonly string m_Name;
        readonly EffectParameterCollection m_Elements;
        object m_Value;

        internal EffectParameter(string name, int elementCount)
        {
            m_Name = name;
            List<EffectParameter> elements = new List<EffectParameter>();
            for (int i = 0; i < elementCount; i++)
                elements.Add(new EffectParameter(name + "[" + i + "]", 0));
            m_Elements = new EffectParameterCollection(elements);
        }

        public string Name { get { return m_Name; } }

        /// <summary>The elements of an array parameter; empty for any other.</summary>
        public EffectParameterCollection Elements { get { return m_Elements; } }

        public void SetValue(bool value) { m_Value = value; }
        public void SetValue(int value) { m_Value = value; }
        public void SetValue(int[] value) { m_Value = value.Clone(); }
        public void SetValue(float value) { m_Value = value; }
        public void SetValue(float[] value) { m_Value = value.Clone(); }
        public void SetValue(Vector2 value) { m_Value = value; }
        public void SetValue(Vector2[] value) { m_Value = value.Clone(); }
        public void SetValue(Vector3 value) { m_Value = value; }
        public void SetValue(Vector3[] value) { m_Value = value.Clone(); }
        public void SetValue(Vector4 value) { m_Value = value; }
        public void SetValue(Vector4[] value) { m_Value = value.Clone(); }
        public void SetValue(Matrix value) { m_Value = value; }
        public void SetValue(Texture value) { m_Value = value; }

        public float GetValueSingle() { return (float)m_Value; }
        public float[] GetValueSingleArray(int count) { return GetArray<float>(count); }
        public Vector2[] GetValueVector2Array(int count) { return GetArray<Vector2>(count); }
        public Vector4 GetValueVector4() { return (Vector4)m_Value; }
        public Vector4[] GetValueVector4Array(int count) { return GetArray<Vector4>(count); }
        public Matrix GetValueMatrix() { return (Matrix)m_Value; }
        public Texture2D GetValueTexture2D() { return (Texture2D)m_Value; }

        /// <summary>The first count values set (zeros past the end of what was set).</summary>
        T[] GetArray<T>(int count)
        {
            T[] values = new T[count];
            if (m_Value != null)
            {
                T[] stored = (T[])m_Value;
                Array.Copy(stored, values, Math.Min(count, stored.Length));
            }
            return values;
        }
    }

    public sealed class EffectParameterCollection
    {
        readonly List<EffectParameter> m_Parameters;

        internal EffectParameterCollection(List<EffectParameter> parameters)
        {
            m_Parameters = parameters;
        }

        public int Count { get { return m_Parameters.Count; } }
        public EffectParameter this[int index] { get { return m_Parameters[index]; } }

        /// <summary>Null when the effect has no parameter of that name.</summary>
        public EffectParameter this[string name]
        {
            get { return m_Parameters.Find(p => p.Name == name); }
        }
    }
}
