// Stand-in for Unity's RenderSettings and Gizmos (UnityEngine): scene lighting values are kept
// (and reset with the engine); gizmo drawing does nothing.
namespace UnityEngine
{
    /// <summary>Scene-wide lighting values.</summary>
    public static class RenderSettings
    {
        static RenderSettings()
        {
            Engine.Resetting += Clear;
            Clear();
        }

        public static Color ambientLight { get; set; }

        public static float ambientIntensity { get; set; }

        public static Color fogColor { get; set; }

        public static Material skybox { get; set; }

        private static void Clear()
        {
            ambientLight = new Color(0.212f, 0.227f, 0.259f, 1f);
            ambientIntensity = 1f;
            fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
            skybox = null;
        }
    }

    /// <summary>Editor gizmos; nothing is drawn.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawRay(Vector3 from, Vector3 direction)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }
}
