using UnityEngine;

namespace TELRELOR
{
    /// <summary>
    /// The shape PlaneUtil.Generate builds: a regular polygon of PolygonVertices corners fitted
    /// into Size, facing along NormalAxis, centred on the object or with its corner there.
    /// </summary>
    public class PlaneDescription
    {
        public enum AxisEnum
        {
            X,
            Y,
            Z
        }

        public AxisEnum NormalAxis { get; set; }
        public int PolygonVertices { get; set; }
        public bool Center { get; set; }
        public Vector2 Size { get; set; }
    }
}
