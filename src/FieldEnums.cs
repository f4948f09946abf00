/*
 * Enumerations for map fields: the edition, which of the two worlds, the kind of object placed on
 * a field, and a quarter-turn rotation. FieldObjectType gives each member an explicit number.
 */
using System;
using System.Windows.Forms;

using CS.Base.Doc;

namespace CS.Rescue.Map
{
    public enum FieldEdtion
    {
        Version14,
        Version15,
        Version16,
    }
    [Serializable]
    public enum FieldType
    {
        World1,
        World2,
    }
    [Serializable]
    public enum FieldObjectType
    {
        /// <summary>
        /// Because each number is explicit, adding or reordering members leaves existing values
        /// unchanged. The values have gaps, so casting an arbitrary int can produce an unnamed
        /// value.
        /// </summary>
        ObjectBox = 10,
        SpecialZone = 20,
        Trap = 30,
        SwampLand = 31,
        Road = 40,

        Obstacle = 50,
        Env_Entity = 51,

        Object_Red = 60,
        Object_Green = 61,
        Object_Black = 62,
        Object_Super = 63,
        Object_Red6 = 64,
        Object_Green6 = 65,
        Object_Black6 = 66,

        ResetPoint = 70,

        Robot_BlueA = 80,
        Robot_RedA = 82,

        Teleport_Red1 = 90,
        Teleport_Red2 = 91,
        Teleport_Red3 = 92,
        Teleport_Blue1 = 93,
        Teleport_Blue2 = 94,
        Teleport_Blue3 = 95,

        Wall = 100,        
        None = 1001,
    }
    [Serializable]
    public enum FourDirection
    {
        /// <summary>
        /// The implicit values run 0 to 3 in quarter-turn order. For example, Degree180 is 2.
        /// </summary>
        Degree0,
        Degree90,
        Degree180,
        Degree270,
    }
}
