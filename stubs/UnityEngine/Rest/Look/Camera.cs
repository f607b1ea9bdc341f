// Stand-in for the game engine (no engine runs here): camera, skybox and light components, as stores of values.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity also names None as 0 and has DepthNormals and MotionVectors; only Depth is listed
    /// here, so the field's default of 0 has no name.
    /// </summary>
    [Flags]
    public enum DepthTextureMode { Depth = 1 }

    public sealed class Camera : Behaviour
    {
        [SerializeField] DepthTextureMode m_DepthTextureMode;
        [SerializeField] RenderTexture m_TargetTexture;
        [SerializeField] bool m_AllowHDR = true;
        [SerializeField] bool m_AllowMSAA = true;

        public DepthTextureMode depthTextureMode { get { return m_DepthTextureMode; } set { m_DepthTextureMode = value; } }
        public RenderTexture targetTexture { get { return m_TargetTexture; } set { m_TargetTexture = value; } }
        public bool allowHDR { get { return m_AllowHDR; } set { m_AllowHDR = value; } }
        public bool allowMSAA { get { return m_AllowMSAA; } set { m_AllowMSAA = value; } }
    }

    public sealed class Skybox : Behaviour
    {
        [SerializeField] Material m_Material;

        public Material material { get { return m_Material; } set { m_Material = value; } }
    }

    public sealed class Light : Behaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] float m_Intensity = 1f;
        [SerializeField] float m_Range = 10f;
        [SerializeField] float m_ShadowStrength = 1f;

        public Color color { get { return m_Color; } set { m_Color = value; } }
        public float intensity { get { return m_Intensity; } set { m_Intensity = value; } }
        public float range { get { return m_Range; } set { m_Range = value; } }
        public float shadowStrength { get { return m_ShadowStrength; } set { m_ShadowStrength = value; } }
    }
}
