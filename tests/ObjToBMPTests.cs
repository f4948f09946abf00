/*
 * Checks that SaveObstacleBMP draws, for each world, the ground-level faces of placed entity
 * objects in black on white. It leaves out background objects, other object types and raised
 * faces, and reads the .obj numbers the same under a German culture.
 */
using System.Drawing;
using System.IO;
using Xunit;

namespace CS.Rescue.Map.Tests
{
    public class ObjToBMPTests
    {
        [Fact]
        public void SaveObstacleBMP_DrawsLowFacesOfPlacedEntities_LeavesOutBackgroundAndOtherTypes_AnyCulture()
        {
            string EP = Ui.NewExpPlugin();
            // The .obj written below mixes plain indices with vertex/texture pairs such as 5/1,
            // and its decimals use points, which must still parse under de-DE.
            string entity = EP + @"Design\Entity\";
            // a low square at the object's centre, and a high one beside it
            File.WriteAllText(entity + "rock.obj", "# rock\n" +
                "v -0.1 0 -0.1\nv 0.1 0 -0.1\nv 0.1 0 0.1\nv -0.1 0 0.1\n" +
                "v 0.3 0.5 -0.1\nv 0.5 0.5 -0.1\nv 0.5 0.5 0.1\nv 0.3 0.5 0.1\n" +
                "f 1 2 3 4\nf 5/1 6/1 7/1 8/1\n");
            EnvObjDesp rock = new EnvObjDesp { ObjFile = "rock.obj" };
            VirtualEnv VE = new VirtualEnv();
            VE.EnvObjLib.Add(rock);
            VE.World1.FieldObjects.Add(new FieldObject { ObjType = FieldObjectType.Env_Entity, ObjID = rock.MyID });
            VE.World1.FieldObjects.Add(new FieldObject { ObjType = FieldObjectType.Env_Entity, ObjID = rock.MyID, CX = -0.5f, bBackgroundObj = true });
            VE.World1.FieldObjects.Add(new FieldObject { ObjType = FieldObjectType.Wall, ObjID = rock.MyID, CY = -0.5f });
            // World2 holds the same object, so its picture, of another size, is checked at its own
            // centre.
            VE.World2.FieldObjects.Add(new FieldObject { ObjType = FieldObjectType.Env_Entity, ObjID = rock.MyID });
            string bmp1 = Path.Combine(EP, "Obstacle1.bmp"), bmp2 = Path.Combine(EP, "Obstacle2.bmp");

            using (new Ui())
                Ui.InGerman(() => new ObjToBMP().SaveObstacleBMP(entity, VE, bmp1, bmp2));
            // No message box may come up, since the Ui helper records any unanswered window as
            // unexpected.
            Assert.Empty(Ui.Messages);

            using (Bitmap w1 = new Bitmap(bmp1))
            using (Bitmap w2 = new Bitmap(bmp2))
            {
                Assert.Equal(new Size(480, 360), w1.Size);
                Assert.Equal(new Size(720, 540), w2.Size);
                // The low square sits on the object's centre, so the middle pixel of each picture
                // is black.
                Assert.Equal(Color.Black.ToArgb(), w1.GetPixel(240, 180).ToArgb());
                Assert.Equal(Color.Black.ToArgb(), w2.GetPixel(360, 270).ToArgb());
                Assert.Equal(Color.White.ToArgb(), w1.GetPixel(160, 180).ToArgb()); // the high face
                Assert.Equal(Color.White.ToArgb(), w1.GetPixel(340, 180).ToArgb()); // the background object
                Assert.Equal(Color.White.ToArgb(), w1.GetPixel(240, 280).ToArgb()); // the wall
            }
        }
    }
}
