/*
 * Holds a scene GameObject with its Guid, user id, object type, active flag and DeadUpdatedDate
 * timestamp.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Core.GeneralModels
{
    public class ObjectForSocketModel
    {
        public Guid Id { get; set; }
        public int UserId { get; set; }
        public GameObject GameObject { get; set; }
        public GameObjectType ObjectType { get; set; }
        public bool Active { get; set; }
        public DateTime DeadUpdatedDate { get; set; }
    }
}
