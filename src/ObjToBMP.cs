/*
 * Draws top-down obstacle bitmaps from OBJ models. SaveObstacleBMP whitens two bitmaps and, for
 * each non-background environment entity of each world, calls AddOneObj. AddOneObj sets the
 * rotation and offset fields and then reads the model line by line. GetPoint turns vertex lines
 * into pixel coordinates using those fields, GetPolygon turns face lines into vertex indices, and
 * faces that reach low enough are filled black.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Drawing;

namespace CS.Rescue.Map
{
    public class ObjToBMP
    {
        /// <summary>
        /// Set by AddOneObj before each model is read and used by GetPoint, so no state carries
        /// over between objects.
        /// </summary>
        private float SinA = 0.0f;
        private float CosA = 1.0f;
        private V3 Offset = new V3(0, 0, 0);

        private struct V3
        {
            public int X, Y, Z;
            public V3(int x, int y, int z)
            {
                X = x;
                Y = y;
                Z = z;
            }
        }

        /// <summary>
        /// Gives the vertex indices of an OBJ face line, or null for any other line; only the part
        /// before each token's first '/' counts, so "f 1/2/3 4/5/6 7/8/9" gives [1, 4, 7]. A
        /// non-numeric index shows a message and gives null.
        /// </summary>
        List<int> GetPolygon(String line)
        {
            if (line == null)
                return null;
            /// 处理空格分隔符
            char[] splitChar = { ' ' };
            String[] vs = (line.Split(splitChar, StringSplitOptions.RemoveEmptyEntries));
            if (vs.Length < 4)
                return null;
            if (vs[0] != "f")
                return null;
            /// 拿到多边形
            List<int> list = new List<int>();
            /// 处理‘/’分隔符
            splitChar[0] = '/';
            try
            {
                for (int i = 1; i < vs.Length; i++)
                {
                    String[] v3 = vs[i].Split(splitChar, StringSplitOptions.RemoveEmptyEntries);
                    list.Add(Convert.ToInt32(v3[0]));
                }
                if (list.Count < 3)
                {
                    CS.Base.Doc.RscSYS.Show("Parse Failed!", "解析失败!");
                    return null;    /// 面积小于0
                }
                return list;
            }
            catch
            {
                CS.Base.Doc.RscSYS.Show("Parse Failed!", "解析失败!");
                return null;
            }
        }

        /// <summary>
        /// Reads a "v x y z" line in invariant culture, rotates x and z, scales them by 200 and
        /// adds Offset; y is only scaled. Other lines give the -10000 marker. Adding 0.5 before the
        /// cast rounds positive values, e.g. y = 0.2 gives Y = 40.
        /// </summary>
        V3 GetPoint(String line)
        {
            if (line == null || line.Length < 4)
                return new V3(-10000, -10000, -10000);
            /// 处理空格分隔符
            char[] splitChar = { ' ' };
            String[] vs = (line.Split(splitChar, StringSplitOptions.RemoveEmptyEntries));
            if (vs.Length < 4)
                return new V3(-10000, -10000, -10000);
            if (vs[0] != "v")
                return new V3(-10000, -10000, -10000);
            /// 拿到点坐标            
            try
            {
                float x = Convert.ToSingle(vs[1], System.Globalization.CultureInfo.InvariantCulture);
                float y = Convert.ToSingle(vs[2], System.Globalization.CultureInfo.InvariantCulture);
                float z = Convert.ToSingle(vs[3], System.Globalization.CultureInfo.InvariantCulture);

                int X = (int)((x * CosA - z * SinA) * 200.0f + 0.5f + Offset.X);
                int Z = (int)((x * SinA + z * CosA) * 200.0f + 0.5f + Offset.Z);
                int Y = (int)(y * 200.0f + 0.5f);
                return new V3(X, Y, Z);
            }
            catch
            {
                CS.Base.Doc.RscSYS.Show("Parse Failed!", "解析失败!");
                return new V3(-10000, -10000, -10000);
            }
        }

        /// <summary>
        /// Fills one model placed at (X, Z) with rotation R. Offset maps placement 0 to the bitmap
        /// centre and larger X or Z to smaller pixels: on a 480×360 bitmap, X = 0.3 gives Offset.X
        /// = 240 − 60 = 180. A file that cannot be opened throws to the caller.
        /// </summary>
        public void AddOneObj(Bitmap bmp, String objFile, float X, float Z, float R)
        {
            if (bmp == null)
                return;
            if (objFile == null)
                return;
            Offset = new V3((int)(bmp.Width / 2 - X * 200.0f + 0.5f), 0, (int)(bmp.Height / 2 - Z * 200.0f + 0.5f));
            StreamReader sr;
            sr = File.OpenText(objFile);
            List<V3> v = new List<V3>();
            // OBJ face indices start at 1, so this placeholder lets v[index] reach the first
            // vertex directly.
            v.Add(new V3(0, 0, 0));
            Graphics g = Graphics.FromImage(bmp);
            List<Point> points = new List<Point>();

            String line = sr.ReadLine();
            // The angle is 180 − R degrees; R = 180 gives SinA 0 and CosA 1, which means no
            // rotation.
            float angle = -R + 180.0f;
            SinA = (float)Math.Sin((angle) / 180.0f * Math.PI);
            CosA = (float)Math.Cos((angle) / 180.0f * Math.PI);
            try
            {
                while (line != null)
                {
                    // At end of file this is null, which both parsers reject quietly.
                    line = sr.ReadLine();
                    V3 point = GetPoint(line);
                    List<int> polygon = GetPolygon(line);
                    if (point.X > -9000 && point.X < 9000)
                        v.Add(point);   /// 加入的v[0]应该是null，这个设计没有水平布置的障碍物
                    if (polygon != null)
                    {
                        int minY = Int32.MaxValue;
                        points.Clear();
                        foreach (int index in polygon)
                        {
                            if (v[index].Y < minY)
                                minY = v[index].Y;
                            points.Add(new Point(v[index].X, v[index].Z));
                        }
                        // Faces whose lowest vertex has Y above 46 (raw y of about 0.23 or more)
                        // are not drawn.
                        if (minY > 46)
                            continue;
                        g.FillPolygon(Brushes.Black, points.ToArray());
                    }
                }
                sr.Dispose();
                g.Dispose();
            }
            catch (System.Exception ex)
            {
                // An error stops this model; faces already filled stay on the bitmap.
                CS.Base.Doc.RscSYS.Show("Error Info:\r\n\r\n" + ex.ToString(), "出错信息:\r\n\r\n" + ex.ToString());
            }
        }

        private void InitBMP(Bitmap bmp)
        {
            Graphics g = Graphics.FromImage(bmp);
            g.FillRectangle(Brushes.White, new Rectangle(0, 0, bmp.Width, bmp.Height));
            g.Dispose();
        }

        public void SaveObstacleBMP(String rootDir, VirtualEnv VE, String ObstacleBMPFile_1, String ObstacleBMPFile_2)
        {
            ObjToBMP t = new ObjToBMP();
            // These sizes are 200 times VirtualEnv's 2.4×1.8 and 3.6×2.7 field constants.
            Bitmap world1Bitmap = new Bitmap(480, 360);
            Bitmap world2Bitmap = new Bitmap(720, 540);
            InitBMP(world1Bitmap);
            InitBMP(world2Bitmap);
            try
            {
                foreach (FieldObject fobj in VE.World1.FieldObjects)
                {
                    if (fobj.ObjType != FieldObjectType.Env_Entity)
                        continue;
                    if (fobj.bBackgroundObj)
                        continue;
                    t.AddOneObj(world1Bitmap, rootDir + VE.GetObj(fobj.ObjID), fobj.CX, fobj.CY, fobj.Rot);
                }
                foreach (FieldObject fobj in VE.World2.FieldObjects)
                {
                    if (fobj.ObjType != FieldObjectType.Env_Entity)
                        continue;
                    if (fobj.bBackgroundObj)
                        continue;
                    t.AddOneObj(world2Bitmap, rootDir + VE.GetObj(fobj.ObjID), fobj.CX, fobj.CY, fobj.Rot);
                }
            }
            catch (System.Exception ex)
            {
                CS.Base.Doc.RscSYS.Show("Error Info:\r\n\r\n" + ex.ToString(), "出错信息:\r\n\r\n" + ex.ToString());
            }
            // Both bitmaps are saved even after an error above, and such an error ends drawing for
            // both worlds.
            world1Bitmap.Save(ObstacleBMPFile_1);
            world2Bitmap.Save(ObstacleBMPFile_2);
            world1Bitmap.Dispose();
            world2Bitmap.Dispose();
        }
    };
}
