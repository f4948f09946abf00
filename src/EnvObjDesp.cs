/*
 * Describes one library object: picture, OBJ and MTL file names, size and background flag, plus a
 * fresh Guid that VirtualEnv's lookups match against placed objects' ids.
 */
using System;
using System.Xml.Serialization;

namespace CS.Rescue.Map
{
    [Serializable()]
    public class EnvObjDesp
    {
        public Guid MyID = Guid.NewGuid();
        public int AppearTime = 1000;
        public int DisappearTime = 0;
        public string DespFile;
        public string ObjFile;
        public string MtlFile;
        public float width = 0.0f;
        public float height = 0.0f;
        public bool bBackgroundObj = false;

        public override string ToString()
        {
            return "Desp:" + DespFile + " -- Obj:" + ObjFile;
        }
    } ;
}
