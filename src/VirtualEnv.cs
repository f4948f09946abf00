/*
 * Serializable root of a map: a library of object descriptions plus two field layouts of placed
 * instances, with constants for field sizes, object widths and default picture names. Placed
 * objects refer to library entries by Guid, and the lookups scan EnvObjLib for a matching MyID,
 * returning the first match or null.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;


namespace CS.Rescue.Map
{
    [Serializable()]
    /// <summary>
    /// XXXLayout为每个关卡上的物体实例，VirtualEnv包含了2个场景关卡，及上述各关卡的物体示
    /// 例，以及引擎载入所有需要的对象和对象定义
    /// </summary>
    public class VirtualEnv
    {
        public FieldEdtion Ver = FieldEdtion.Version16;
        public const string RootDir = @"CS.C\RSC\Map\";
        public const float FieldWidth_R = 2.4f;  /// 实际大小
        public const float FieldHeight_R = 1.8f;
        public const float FieldWidth_V = 3.6f;  /// 虚拟场地放大1.5倍
        public const float FieldHeight_V = 2.7f;
        public const float BlockWidth = 0.3f;
        public const float TrapCenterWidth = 0.1f;
        public const float RoadWidth = 0.04f;
        public const float RedObjectWidth = 0.06f;
        public const float GreenObjectWidth = 0.05f;
        public const float BlackObjectWidth = 0.04f;
        public const float SuperObjectWidth = 0.05f;

        /// <summary>
        /// PFN -> Picture File Name
        /// </summary>        
        public const string PFN_Background = "Background.bmp";
        public const string PFN_ObjectBox = "ObjectBox.bmp";
        public const string PFN_SpecialZone = "SpecialZone.bmp";
        public const string PFN_Trap = "Trap.bmp";
        public const string PFN_Swampland = "Swampland.bmp";
        public const string PFN_Obstacle = "Obstacle.bmp";

        [XmlArray("EnvObjLib")]
        [XmlArrayItem("EObj", typeof(EnvObjDesp))]
        public List<EnvObjDesp> EnvObjLib = new List<EnvObjDesp>();
        public FieldLayout World1 = new FieldLayout();
        public FieldLayout World2 = new FieldLayout();

        /// <summary>
        /// World1 already defaults to World1 in FieldLayout. When XmlSerializer reads a map back,
        /// it runs this constructor first, so values from the file replace these.
        /// </summary>
        public VirtualEnv()
        {
            World1.FieldType = FieldType.World1;
            World2.FieldType = FieldType.World2;
        }

        public string GetObjDespImage(Guid oid)
        {
            foreach (EnvObjDesp eoe in EnvObjLib)
            {
                if (oid.Equals(eoe.MyID))
                    return eoe.DespFile;
            }
            return null;
        }

        /// <summary>
        /// Returns only the stored OBJ file name, and ObjToBMP adds the root directory itself; null
        /// when no entry matches.
        /// </summary>
        public string GetObj(Guid oid)
        {
            foreach (EnvObjDesp eoe in EnvObjLib)
            {
                if (oid.Equals(eoe.MyID))
                    return eoe.ObjFile;
            }
            return null;
        }

        public EnvObjDesp GetObjDesp(Guid oid)
        {
            foreach (EnvObjDesp eoe in EnvObjLib)
            {
                if (oid.Equals(eoe.MyID))
                    return eoe;
            }
            return null;
        }
    };
}
