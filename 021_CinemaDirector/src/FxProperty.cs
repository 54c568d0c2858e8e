/*
 * Describes one animatable shader property: its name, its type, and a curve for each type.
 * ApplyCurve writes the value at a given time to a material, and ApplyLerp blends from another
 * material toward the curve's end. VectorCurve packs four float curves into a Vector4, and
 * TextureCurve steps through a list of texture keys.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class FxProperty
{
    [Serializable]
    public class VectorCurve
    {
        public AnimationCurve x;
        public AnimationCurve y;
        public AnimationCurve z;
        public AnimationCurve w;

        public VectorCurve()
        {
            x = new AnimationCurve();
            y = new AnimationCurve();
            z = new AnimationCurve();
            w = new AnimationCurve();
        }

        public Vector4 Evaluate(float time)
        {
            Vector4 v;
            v.x = x.Evaluate(time);
            v.y = y.Evaluate(time);
            v.z = z.Evaluate(time);
            v.w = w.Evaluate(time);
            return v;
        }
    }

    [Serializable]
    public class TextureCurve
    {
        [Serializable]
        public class TextureCurveKey
        {
            public float time;
            public Texture2D texture;
        }
        public string name;

        public List<TextureCurveKey> keys;

        public TextureCurve()
        {
            keys = new List<TextureCurveKey>();
        }

        /// <summary>
        /// Counts keys whose time is strictly below the given time. Keys must be sorted by time for
        /// that count to index the latest key reached, and there must be at least one key.
        /// </summary>
        public Texture2D Evaluate(float time)
        {
            int id = -1;
            foreach (TextureCurveKey key in keys)
            {
                if (key.time < time)
                {
                    id++;
                }
            }
            // With keys at 0, 1 and 2, time 1.5 counts two keys and picks index 1. Time 0 counts
            // none, giving -1, which is clamped to the first key.
            id = Mathf.Max(id, 0);
            return keys[id].texture;
        }
    }

    public string name;
    public ShaderPropertyType shaderPropertyType = ShaderPropertyType.Float;
    public bool enabled;

    public AnimationCurve floatCurve;
    public Gradient colorCurve;
    public VectorCurve vectorCurve;
    public TextureCurve textureCurve;


    public FxProperty()
    {
        floatCurve = new AnimationCurve();
        colorCurve = new Gradient();
        vectorCurve = new VectorCurve();
        textureCurve = new TextureCurve();
    }

    public enum ShaderPropertyType
    {
        Color,
        Vector,
        Float,
        Range,
        TexEnv
    };

    public void ApplyCurve(Material aMaterial, float aTime)
    {
        switch (shaderPropertyType)
        {
            // Float and Range are both stored as floats on the material, so both read floatCurve.
            case ShaderPropertyType.Float:
                float floatValue = floatCurve.Evaluate(aTime);
                aMaterial.SetFloat(name, floatValue);
                break;
            case ShaderPropertyType.Range:
                float rangeValue = floatCurve.Evaluate(aTime);
                aMaterial.SetFloat(name, rangeValue);
                break;
            case ShaderPropertyType.Color:
                Color color = colorCurve.Evaluate(aTime);
                aMaterial.SetColor(name, color);
                break;
            case ShaderPropertyType.Vector:
                Vector4 vector = vectorCurve.Evaluate(aTime);
                aMaterial.SetVector(name, vector);
                break;
            case ShaderPropertyType.TexEnv:
                Texture2D texture = textureCurve.Evaluate(aTime);
                aMaterial.SetTexture(name, texture);
                break;
        }
    }

    public void ApplyLerp(Material aFromMaterial, Material aMaterial, float aTime)
    {
        switch (shaderPropertyType)
        {
            case ShaderPropertyType.Float:
                // Blends from the source material's current value toward the curve's value at 1 by
                // aTime: going from 0 toward 10 with aTime 0.3 gives 3.
                float floatValue = Mathf.Lerp(aFromMaterial.GetFloat(name), floatCurve.Evaluate(1.0f), aTime);
                aMaterial.SetFloat(name, floatValue);
                break;
            case ShaderPropertyType.Range:
                float rangeValue = Mathf.Lerp(aFromMaterial.GetFloat(name), floatCurve.Evaluate(1.0f), aTime);
                aMaterial.SetFloat(name, rangeValue);
                break;
            case ShaderPropertyType.Color:
                Color color = Color.Lerp(aFromMaterial.GetColor(name), colorCurve.Evaluate(1.0f), aTime);
                aMaterial.SetColor(name, color);
                break;
            case ShaderPropertyType.Vector:
                // Vectors and textures are not blended; they are read straight from their curves
                // at aTime, as in ApplyCurve.
                aMaterial.SetVector(name, vectorCurve.Evaluate(aTime));
                break;
            case ShaderPropertyType.TexEnv:
                aMaterial.SetTexture(name, textureCurve.Evaluate(aTime));
                break;
        }

    }
}
