/*
 * Copies each component of a Unity Vector3 or Quaternion into a model with plain float properties,
 * which the socket envelope can serialize as simple fields.
 */
using Assets.Scripts.Core.GeneralModels;
using UnityEngine;

namespace Assets.Scripts.Core.Helpers
{
    public static class SocketHelper
    {
        /// <summary>
        /// Each field is copied one to one, so (1, 2, 3) becomes X = 1, Y = 2, Z = 3.
        /// </summary>
        public static Vector3ModelForSocket Vector3ModelForSocketCreator(Vector3 vector3)
        {

            return new Vector3ModelForSocket
            {
                X = vector3.x,
                Y = vector3.y,
                Z = vector3.z
            };
        }
        /// <summary>
        /// W is copied as well, so the rotation can be rebuilt from all four parts.
        /// </summary>
        public static QuaternionModelForSocket QuaternionModelForSocketCreator(Quaternion quaternion)
        {

            return new QuaternionModelForSocket
            {
                X = quaternion.x,
                Y = quaternion.y,
                Z = quaternion.z,
                W = quaternion.w
            };
        }
    }
}
