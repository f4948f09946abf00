/*
 * Drives the ObjectLib dialog through the Ui helper, which answers each modal window in turn from
 * a queue, to test adding, deleting and importing 3D objects. Adding copies the picture, .obj,
 * .mtl and the .mtl's texture into Design\Entity and asks before replacing an object with the same
 * file name. Deleting refuses objects placed on either world, and saving leaves the list in the
 * caller's VirtualEnv. Importing reads a .CSF zip and skips entries whose names climb out of the
 * folder.
 */
using System;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using Xunit;

namespace CS.Rescue.Map.Tests
{
    public class ObjectLibTests
    {
        /// <summary>
        /// xUnit makes a new instance per test, so each test starts with an emptied ExpPlugin
        /// folder.
        /// </summary>
        private readonly string EP = Ui.NewExpPlugin();

        /// <summary>
        /// A picture, an .obj and an .mtl whose map_Kd texture stands two folders deep, in EP's Source folder.
        /// </summary>
        private string[] MakeObjectFiles(string name)
        {
            string folder = Path.Combine(EP, "Source");
            Directory.CreateDirectory(Path.Combine(folder, "tex", "sub"));
            File.WriteAllText(Path.Combine(folder, "tex", "sub", name + ".png"), "texture");
            string[] files = { Path.Combine(folder, name + ".png"), Path.Combine(folder, name + ".obj"), Path.Combine(folder, name + ".mtl") };
            using (Bitmap b = new Bitmap(4, 4))
                b.Save(files[0]);
            File.WriteAllText(files[1], "# obj\nmtllib " + name + ".mtl\nv 0 0 0\nv 1 0 0\nv 0 0 1\nf 1 2 3\n");
            // The texture path uses backslashes and a sub-folder, so the test can show that the
            // copy keeps tex\sub\ under Design\Entity.
            File.WriteAllText(files[2], "newmtl m\n    map_Kd tex\\sub\\" + name + ".png\n");
            return files;
        }

        private static EnvObjDesp[] Items(ObjectLib lib)
        {
            return Ui.Find<ListBox>(lib, "lB_Objects").Items.Cast<EnvObjDesp>().ToArray();
        }

        /// <summary>
        /// Fills ObjectDefine and clicks OK; the three file dialogs it opens are answered after it.
        /// </summary>
        private static Action<Form>[] Define(string[] files, string width, bool background, params Action<Form>[] then)
        {
            // Each click on a file button opens a modal file dialog; the Picks queued after fill
            // answer them in button order: picture, .obj, .mtl.
            Action<Form> fill = od =>
            {
                Ui.Find<TextBox>(od, "tb_width").Text = width;
                Ui.Find<CheckBox>(od, "checkBox1").Checked = background;
                Ui.Click(od, "bt_PICFile");
                Ui.Click(od, "bt_ObjFile");
                Ui.Click(od, "bt_MTLFile");
                Ui.Click(od, "bt_OK");
            };
            // fill must come first because windows are answered in the order they open, and any
            // extra answers follow the OK click.
            return new[] { fill, Ui.Pick(files[0]), Ui.Pick(files[1]), Ui.Pick(files[2]) }.Concat(then).ToArray();
        }

        [Fact]
        public void AddObject_CopiesFilesAndJoinsList_SameNameOverwritesOnYes()
        {
            string[] files = MakeObjectFiles("box");
            VirtualEnv VE = new VirtualEnv();
            using (ObjectLib lib = new ObjectLib(ref VE))
            {
                lib.Show();
                // The width 0,5 is typed with a German comma while the culture is de-DE, and is
                // read as 0.5.
                using (new Ui(Define(files, "0,5", true)))
                    Ui.InGerman(() => Ui.Click(lib, "bt_AddObj"));
                EnvObjDesp first = Items(lib).Single();
                // No height is typed in, yet 0.3 is expected from the dialog.
                Assert.Equal(new object[] { "box.png", "box.obj", "box.mtl", 0.5f, 0.3f, true },
                    new object[] { first.DespFile, first.ObjFile, first.MtlFile, first.width, first.height, first.bBackgroundObj });
                foreach (string f in new[] { "box.png", "box.obj", "box.mtl", @"tex\sub\box.png" })
                    Assert.True(File.Exists(EP + @"Design\Entity\" + f), f);

                // Adding the same files again raises the overwrite question, which is answered
                // Yes.
                using (new Ui(Define(files, "0.3", false, Ui.Box("Yes"))))
                    Ui.Click(lib, "bt_AddObj");
                // The text comes from RscSYS, so it is English unless the UI language is Chinese;
                // InGerman changes only the number culture.
                Assert.Equal(new[] { "The 3D object library has a object with same file name, overwrite?" }, Ui.Messages);
                EnvObjDesp second = Items(lib).Single();
                // The old entry is replaced by a new object, not updated in place, and the list
                // still holds one entry.
                Assert.NotSame(first, second);
                Assert.Equal(0.3f, second.width);
            }
        }

        [Fact]
        public void AddObject_FileNotPickedStaysOpen_CancelAddsNothing()
        {
            VirtualEnv VE = new VirtualEnv();
            bool stayed = false;
            using (ObjectLib lib = new ObjectLib(ref VE))
            {
                lib.Show();
                Action<Form> okThenCancel = od =>
                {
                    Ui.Click(od, "bt_OK");
                    // This is read before Cancel: the missing-file message, answered OK, must
                    // leave ObjectDefine open.
                    stayed = od.Visible;
                    Ui.Click(od, "bt_Cancel");
                };
                using (new Ui(okThenCancel, Ui.Box("OK")))
                    Ui.Click(lib, "bt_AddObj");
                Assert.True(stayed);
                Assert.Equal(new[] { "At least one file is not assigned!" }, Ui.Messages);
                Assert.Empty(Items(lib));
            }
        }

        [Fact]
        public void Delete_RefusesPlacedObject_RemovesUnused_SaveWritesListAndTidiesDesign()
        {
            EnvObjDesp placed = new EnvObjDesp { DespFile = "a.png", ObjFile = "a.obj", MtlFile = "a.mtl" };
            EnvObjDesp unused = new EnvObjDesp { DespFile = "b.png", ObjFile = "b.obj", MtlFile = "b.mtl" };
            VirtualEnv VE = new VirtualEnv();
            VE.EnvObjLib.AddRange(new[] { placed, unused });
            // The object is placed only in World2, so the delete check must look at both worlds.
            VE.World2.FieldObjects.Add(new FieldObject { ObjType = FieldObjectType.Env_Entity, ObjID = placed.MyID });
            File.WriteAllText(EP + @"Design\a.obj", "stray copy");
            File.WriteAllText(EP + @"Design\keep.txt", "other");
            using (ObjectLib lib = new ObjectLib(ref VE))
            {
                lib.Show();
                Assert.Equal(new[] { placed, unused }, Items(lib));
                ListBox list = Ui.Find<ListBox>(lib, "lB_Objects");
                // Two boxes are queued, for the empty selection and the placed object; deleting
                // the unused one asks nothing.
                using (new Ui(Ui.Box("OK"), Ui.Box("OK")))
                {
                    list.SelectedItem = null;
                    Ui.Click(lib, "bt_DeleteObject");
                    list.SelectedItem = placed;
                    Ui.Click(lib, "bt_DeleteObject");
                    list.SelectedItem = unused;
                    Ui.Click(lib, "bt_DeleteObject");
                }
                Assert.Equal(new[] { "Please select an Obj", "Object is used, can't be deleted!" }, Ui.Messages);
                Assert.Equal(new[] { placed }, Items(lib));

                // Save closes the dialog with OK, which Program takes as the cue to write
                // Field.FD.
                Ui.Click(lib, "bt_Save");
                Assert.Equal(DialogResult.OK, lib.DialogResult);
            }
            // The edited list reaches the caller through the VirtualEnv passed by ref.
            Assert.Equal(new[] { placed }, VE.EnvObjLib);
            // After Save the stray Design\a.obj is gone, while keep.txt stays.
            Assert.False(File.Exists(EP + @"Design\a.obj"));
            Assert.True(File.Exists(EP + @"Design\keep.txt"));
        }

        [Fact]
        public void Import_AddsObjectsFromCSF_OverwritesOnYes_SkipsNamesLeavingTheFolder()
        {
            string[] files = MakeObjectFiles("box");
            EnvObjDesp good = new EnvObjDesp { DespFile = "box.png", ObjFile = "box.obj", MtlFile = "box.mtl" };
            // bad's picture name climbs two folders up and out of Entity, so the import must leave
            // it out.
            EnvObjDesp bad = new EnvObjDesp { DespFile = @"..\..\evil.png", ObjFile = "evil.obj", MtlFile = "evil.mtl" };
            VirtualEnv field = new VirtualEnv();
            field.EnvObjLib.AddRange(new[] { good, bad });
            string csf = Path.Combine(EP, "Field.CSF");
            // The archive holds Field.FD at its root and the object files under Entity/.
            using (ZipArchive zip = ZipFile.Open(csf, ZipArchiveMode.Create))
            {
                using (Stream s = zip.CreateEntry("Field.FD").Open())
                    new XmlSerializer(typeof(VirtualEnv)).Serialize(s, field);
                foreach (string f in files)
                    zip.CreateEntryFromFile(f, "Entity/" + Path.GetFileName(f));
            }

            // old shares box.obj with the imported good entry, which raises the overwrite question
            // quoting old.
            EnvObjDesp old = new EnvObjDesp { DespFile = "old.png", ObjFile = "box.obj", MtlFile = "old.mtl" };
            VirtualEnv VE = new VirtualEnv();
            VE.EnvObjLib.Add(old);
            using (ObjectLib lib = new ObjectLib(ref VE))
            {
                lib.Show();
                using (new Ui(Ui.Pick(csf), Ui.Box("Yes")))
                    Ui.Click(lib, "bt_Import");
                Assert.Equal(new[] { "The 3D Object : (" + old + ") is already existed!, overwrite?" }, Ui.Messages);
                // Afterwards only good remains, carrying its own MyID, so old was replaced and bad
                // skipped.
                Assert.Equal(new[] { good.MyID }, Items(lib).Select(o => o.MyID));
            }
            foreach (string f in new[] { "box.png", "box.obj", "box.mtl" })
                Assert.True(File.Exists(EP + @"Design\Entity\" + f), f);
        }
    }
}
