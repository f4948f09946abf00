/*
 * Tests for the field model and two helpers. A VirtualEnv written to Field.FD and read back still
 * finds its objects by ID, the picture cache looks bitmaps up by file name, and RscSYS follows the
 * UI culture.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using CS.Base.Doc;
using Xunit;

namespace CS.Rescue.Map.Tests
{
    public class FieldModelTests
    {
        [Fact]
        public void FieldFD_WrittenAndRead_KeepsObjectsAndLookUps()
        {
            EnvObjDesp rock = new EnvObjDesp { DespFile = "rock.png", ObjFile = "rock.obj", MtlFile = "rock.mtl", width = 0.4f };
            VirtualEnv VE = new VirtualEnv();
            VE.EnvObjLib.Add(rock);
            // A field object points into EnvObjLib only through ObjID, so the lookups below work
            // only if MyID survives the round trip.
            VE.World1.FieldObjects.Add(new FieldObject { ObjType = FieldObjectType.Env_Entity, ObjID = rock.MyID });
            string fd = Path.Combine(Ui.NewExpPlugin(), "Field.FD");
            XmlSerializer xs = new XmlSerializer(typeof(VirtualEnv));
            using (FileStream fs = File.Create(fd))
                xs.Serialize(fs, VE);

            VirtualEnv read;
            using (FileStream fs = File.OpenRead(fd))
                read = (VirtualEnv)xs.Deserialize(fs);

            Assert.Equal("rock.obj", read.GetObj(rock.MyID));
            Assert.Equal("rock.png", read.GetObjDespImage(rock.MyID));
            Assert.Equal(0.4f, read.GetObjDesp(rock.MyID).width);
            Assert.True(read.World1.IsObjOnTheField(rock.MyID));
            Assert.False(read.World2.IsObjOnTheField(rock.MyID));
            // World2's FieldType must come back as World2 after reading, not as a default value.
            Assert.Equal(FieldType.World2, read.World2.FieldType);
            // A fresh Guid matches nothing, so every lookup gives null and IsObjOnTheField gives
            // false, rather than an exception.
            Guid other = Guid.NewGuid();
            Assert.Null(read.GetObj(other));
            Assert.Null(read.GetObjDespImage(other));
            Assert.Null(read.GetObjDesp(other));
            Assert.False(read.World1.IsObjOnTheField(other));
        }

        [Fact]
        public void FileImage_FindsPictureByFileName()
        {
            string file = Path.Combine(Ui.NewExpPlugin(), "pic.bmp");
            using (Bitmap b = new Bitmap(3, 2))
                b.Save(file);
            FileImage fi = new FileImage(file);
            List<FileImage> cache = new List<FileImage> { fi };

            // Same checks that GetBitmap hands back the cached Bitmap itself rather than loading a
            // new one.
            Assert.Same(fi.bmp, FileImage.GetBitmap(cache, file));
            Assert.Equal(new Size(3, 2), fi.bmp.Size);
            Assert.Null(FileImage.GetBitmap(cache, "other.bmp"));
            // A null cache gives null rather than an exception.
            Assert.Null(FileImage.GetBitmap(null, file));
        }

        [Fact]
        public void RscSYS_ChoosesChineseOnlyForChineseUICulture()
        {
            CultureInfo ui = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("zh-CN");
                Assert.Equal("覆盖", RscSYS.Get("Overwrite", "覆盖"));
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
                Assert.Equal("Overwrite", RscSYS.Get("Overwrite", "覆盖"));
            }
            finally
            {
                // The UI culture is thread state seen by later tests, so it is put back even when
                // an assert fails.
                Thread.CurrentThread.CurrentUICulture = ui;
            }
        }
    }
}
