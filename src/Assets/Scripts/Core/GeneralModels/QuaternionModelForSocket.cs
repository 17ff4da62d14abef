/*
 * Plain float copy of a quaternion's X, Y, Z and W, for JSON.
 */
namespace Assets.Scripts.Core.GeneralModels
{
    public class QuaternionModelForSocket
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }
        public float W { get; set; }
    }
}
