/*
 * Holds the objects placed on one field together with the field's type, relative picture names for
 * its layers and a completion flag.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CS.Rescue.Map
{
    [Serializable()]

    public class FieldLayout
    {
        [XmlArray("FieldObjects")]
        [XmlArrayItem("FOBJ", typeof(FieldObject))]
        public List<FieldObject> FieldObjects = new List<FieldObject>();
        public FieldType FieldType = FieldType.World1;

        /// <summary>
        /// Relative-Path
        /// </summary>
        public string Backgroud_PicFile, ObjBox_PicFile, Obstacle_PicFile, SpecialZone_PicFile, Swampland_PicFile, Trap_PicFile;

        public bool bCompleted = false;

        /// <summary>
        /// Scans the placed objects for one whose ObjID equals id; an empty list gives false.
        /// </summary>
        public bool IsObjOnTheField(Guid id)
        {
            foreach (FieldObject obj in FieldObjects)
            {
                if (id.Equals(obj.ObjID))
                    return true;
            }
            return false;
        }
    };
}
