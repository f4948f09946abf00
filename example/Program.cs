/*
 * Runs one step of the map designer: it loads the field from Design\Field.FD under the ExpPlugin
 * folder, or starts an empty one, and lets the user edit the 3D object library in a modal dialog.
 * Only on OK does it write the field back and draw one obstacle picture per world from the entity
 * files.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

using CS.Base.Doc;

namespace CS.Rescue.Map.Example
{
    /// <summary>
    /// 地图设计器的一步: 在设计文件夹的场地上打开3D物体库, 保存后写回Field.FD并画出障碍物图
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            string Design = CSF.Get(CSFolder.ExpPlugin) + @"Design\";
            string Entity = Design + @"Entity\";
            Directory.CreateDirectory(Entity);
            string FieldFile = Design + "Field.FD";
            // Load_XMLObj deserializes with XmlSerializer, the same format that is written back
            // below.
            VirtualEnv VE = File.Exists(FieldFile) ? (VirtualEnv)BRASAREL.Archive.Load_XMLObj(FieldFile, typeof(VirtualEnv)) : new VirtualEnv();

            if (new ObjectLib(ref VE).ShowDialog() != DialogResult.OK)
                return;
            using (FileStream fs = File.Create(FieldFile))
                new XmlSerializer(typeof(VirtualEnv)).Serialize(fs, VE);
            // The pictures are written by GDI+, which takes the folder's own separators
            string Pictures = Path.Combine(CSF.Get(CSFolder.ExpPlugin), "Design");
            new ObjToBMP().SaveObstacleBMP(Entity, VE,
                Path.Combine(Pictures, FieldType.World1 + "_" + VirtualEnv.PFN_Obstacle),
                Path.Combine(Pictures, FieldType.World2 + "_" + VirtualEnv.PFN_Obstacle));
        }
    }
}
