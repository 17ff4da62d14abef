/*
 * Plain float copy of a vector's X, Y and Z, for JSON.
 */
namespace Assets.Scripts.Core.GeneralModels
{
    public class Vector3ModelForSocket
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }
    }
}
