using System;
using System.Xml.Serialization;

namespace CS.Rescue.Map
{
    [Serializable()]

    public class FieldObject
    {
        public FieldObjectType ObjType;
        public FourDirection Direction;

        /// <summary>
        /// ObjToBMP uses CX as the X and CY as the Z coordinate in the X-Z plane.
        /// </summary>
        public float CX, CY;
        public float rX = 0.0f; /// Absolute rot
        /// <summary>
        /// In degrees; ObjToBMP converts with /180*PI.
        /// </summary>
        public float Rot = 0.0f; //> 在X-Z平面上,绕Y轴的转弯角度
        public float rZ = 0.0f; /// Absolute rot
        public float width = 0.0f, height = 0.0f;
        public bool bBackgroundObj = false;

        // CV -> Capability Value => 初始值
        // MV -> Measure Value => 当前值
        public float CV = 0.0f;

        /// <summary>
        /// ObjToBMP and VirtualEnv.GetObj use this to find the matching EnvObjDesp by its MyID.
        /// </summary>
        public Guid ObjID = Guid.NewGuid();
        public Guid MyID = new Guid();

        public int level = 1;
    };
}
