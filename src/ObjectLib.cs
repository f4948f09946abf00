/*
 * A dialog that edits the 3D object library of the VirtualEnv passed in. On load, the list box is
 * filled from EnvObjLib. Add, delete and import change only the list box items, although import
 * also copies files to disk. Save clears EnvObjLib and refills it from the list. Cancel leaves
 * EnvObjLib as it was. Both Save and Cancel then run UpdateObjLib, which deletes files in the top
 * level of the Design folder whose names match library entries.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using CS.Base.Doc;

namespace CS.Rescue.Map
{
    public class ObjectLib : Form
    {
        private ListBox lB_Objects;
        private Label label1;
        private Button bt_AddObj;
        private Button bt_DeleteObject;
        private Button bt_Import;
        private Button bt_Save;
        private Button bt_Cancel;
        /// <summary>
        /// Holds the caller's environment. Its library is overwritten on Save, and its two worlds
        /// are checked before an item is deleted.
        /// </summary>
        private VirtualEnv _VE = null;
        private IContainer components = null;

        public ObjectLib( ref VirtualEnv VE)
        {
            _VE = VE;
            InitializeComponent();
        }

        private void ObjectLib_Load(object sender, EventArgs e)
        {
            // The items are the EnvObjDesp objects themselves, so the list shows their ToString.
            // The other handlers cast the items back.
            foreach (EnvObjDesp d in _VE.EnvObjLib)
                lB_Objects.Items.Add(d);
        }

        private void bt_AddObj_Click(object sender, EventArgs e)
        {
            string SourceDir = CSF.Get(CSFolder.ExpPlugin) + @"Design\Entity\";           
            // ObjectDefine works on a temporary VirtualEnv holding the current list items, so _VE
            // is not touched before Save.
            VirtualEnv tVE = new VirtualEnv();
            foreach(object o in lB_Objects.Items)
                tVE.EnvObjLib.Add((EnvObjDesp)o);

            ObjectDefine OD = new ObjectDefine(SourceDir,ref tVE);

            if (OD.ShowDialog() == DialogResult.OK)
            {
                // When ObjectDefine returns a replaced descriptor, it is removed before the new
                // one is added, so an edit replaces the old entry instead of adding a duplicate.
                EnvObjDesp  Del_EnvOBJ = OD.GetEnv_Del();
                if (Del_EnvOBJ != null)
                    lB_Objects.Items.Remove(Del_EnvOBJ);                       
                lB_Objects.Items.Add (OD.GetEnvObj());
            }
        }

        private void bt_DeleteObject_Click(object sender, EventArgs e)
        {
            if (lB_Objects.SelectedItem != null)
            {
                EnvObjDesp Envo = (EnvObjDesp)lB_Objects.SelectedItem;
                // A deletion is refused if either world of _VE still places the object by MyID.
                // Removal affects only the list and deletes no files.
                if (_VE.World1.IsObjOnTheField(Envo.MyID) || _VE.World2.IsObjOnTheField(Envo.MyID))
                {
                    RscSYS.Show("Object is used, can't be deleted!", "物体正在使用,不能删除!");
                }
                else
                    lB_Objects.Items.Remove(lB_Objects.SelectedItem);
            }
            else
                RscSYS.Show("Please select an Obj", "请选择一个物体");
        }

        private void bt_Import_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog1 = new OpenFileDialog();
            string TempDir = CSF.Get(CSFolder.ExpPlugin) + @"Temp\";
            string InitialDirectory = CSF.Get(CSFolder.ExpPlugin) ;

            if (InitialDirectory != null)
                openFileDialog1.InitialDirectory = InitialDirectory;

            openFileDialog1.Filter = @"CoSpace Rescue Field(*.CSF)|*.CSF";
            openFileDialog1.DefaultExt = @"Design.CSF";
            openFileDialog1.RestoreDirectory = true;
            openFileDialog1.FilterIndex = 1;
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                // The archive is extracted to Temp\Design\, and its Field.FD is then deserialized
                // to find the entries to import.
                BRASAREL.Archive.UnZipFolder(openFileDialog1.FileName, TempDir + @"Design\", BRASAREL.Archive.GetMap());

                VirtualEnv VE = (VirtualEnv)BRASAREL.Archive.Load_XMLObj(TempDir + @"Design\Field.FD", typeof(VirtualEnv));
                EnvObjDesp Orig = null ;
                TempDir +=  @"Design\Entity\";
                InitialDirectory += @"Design\Entity\";

                foreach (EnvObjDesp NewObj  in VE.EnvObjLib)
                {
                    // Each of the three file names must resolve inside both the temp Entity folder
                    // and the plugin Entity folder. A name such as ..\..\a.obj resolves outside
                    // those folders, so the entry is skipped.
                    if (!IsInsideFolder(TempDir, NewObj.DespFile) || !IsInsideFolder(InitialDirectory, NewObj.DespFile) ||
                        !IsInsideFolder(TempDir, NewObj.ObjFile) || !IsInsideFolder(InitialDirectory, NewObj.ObjFile) ||
                        !IsInsideFolder(TempDir, NewObj.MtlFile) || !IsInsideFolder(InitialDirectory, NewObj.MtlFile))
                    {
                        continue; // Skip this file
                    }
                    Orig = null ;
                    // An existing item matches if any one of its three file names is equal. Only
                    // the first match is used.
                    foreach(object TempObj in lB_Objects.Items )
                    {
                        if (((EnvObjDesp)TempObj).DespFile.Equals(NewObj.DespFile) ||
                            ((EnvObjDesp)TempObj).MtlFile.Equals(NewObj.MtlFile) ||
                            ((EnvObjDesp)TempObj).ObjFile.Equals(NewObj.ObjFile) )
                        {
                            Orig = (EnvObjDesp)TempObj;
                            break;
                        }
                    }
                    if (Orig != null)
                    {
                        string s1 = "The 3D Object : (" + Orig.ToString() + ") is already existed!, overwrite?";
                        string s2 = "3D物体 : (" + Orig.ToString() +") 已经存在, 覆盖文件?";
                        // Answering No keeps the old item and skips this entry. Yes removes the
                        // old item so the imported one takes its place.
                        if (RscSYS.Show(s1,s2,RscSYS.Get("Overwrite","覆盖"),MessageBoxButtons.YesNo)== DialogResult.No)
                        {
                            continue; // Skip this file
                        }
                        lB_Objects.Items.Remove( Orig);
                    }

                    // Write to Dir
                    File.Copy(TempDir + NewObj.DespFile, InitialDirectory + NewObj.DespFile, true);
                    File.Copy(TempDir + NewObj.ObjFile, InitialDirectory + NewObj.ObjFile, true);
                    File.Copy(TempDir + NewObj.MtlFile, InitialDirectory + NewObj.MtlFile, true);
                    // The entry is added only after all three copies succeed. If a copy throws,
                    // the exception leaves the handler, and entries copied earlier stay on disk
                    // and in the list.
                    lB_Objects.Items.Add(NewObj);
                }
            }
        }

        /// <summary>
        /// The trailing separator stops a sibling folder from matching. For example, root
        /// C:\P\Entity\ does not prefix C:\P\EntityX\a.obj. The comparison ignores case.
        /// </summary>
        private static bool IsInsideFolder(string folder, string fileName)
        {
            string root = Path.GetFullPath(folder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(folder + fileName);
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private void UpdateObjLib()
        {
            // Only top-level files of Design are scanned, not the Entity subfolder. After a file
            // is deleted, break stops it being matched and deleted a second time.
            string SourceDir = CSF.Get(CSFolder.ExpPlugin) + @"Design";
            DirectoryInfo TheFolder = new DirectoryInfo(SourceDir);
            FileInfo[] TheFiles = TheFolder.GetFiles();
        
            foreach (FileInfo Fs in TheFiles)
            {
                foreach (EnvObjDesp Eo in _VE.EnvObjLib)
                {
                    if (Fs.Name.Equals(Eo.ObjFile) || Fs.Name.Equals(Eo.MtlFile) || Fs.Name.Equals(Eo.DespFile))
                    { File.Delete(Fs.FullName);
                        break;
                    }
                }
            }
        }
        private void bt_Save_Click(object sender, EventArgs e)
        {
            //无论如何, 先清空仓库, 并更新

            _VE.EnvObjLib.Clear();
            foreach (object o in lB_Objects.Items)
            {
                _VE.EnvObjLib.Add((EnvObjDesp)o);
            }
            UpdateObjLib();
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void bt_Cancel_Click(object sender, EventArgs e)
        {
            // Cancel also deletes matching files, using the library that _VE already had.
            UpdateObjLib();
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void label1_Click(object sender, EventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// ControlBox is false, so the title bar has no close button, and the dialog is closed with
        /// Save or Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.lB_Objects = new ListBox();
            this.label1 = new Label();
            this.bt_AddObj = new Button();
            this.bt_DeleteObject = new Button();
            this.bt_Import = new Button();
            this.bt_Save = new Button();
            this.bt_Cancel = new Button();
            this.SuspendLayout();
            // 
            // lB_Objects
            // 
            this.lB_Objects.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lB_Objects.FormattingEnabled = true;
            this.lB_Objects.ItemHeight = 15;
            this.lB_Objects.Location = new Point(1, 72);
            this.lB_Objects.Name = "lB_Objects";
            this.lB_Objects.Size = new Size(342, 319);
            this.lB_Objects.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Microsoft Sans Serif", 18F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new Point(146, 19);
            this.label1.Name = "label1";
            this.label1.Size = new Size(216, 29);
            this.label1.TabIndex = 1;
            this.label1.Text = "3D Object Library";
            this.label1.Click += new EventHandler(this.label1_Click);
            // 
            // bt_AddObj
            // 
            this.bt_AddObj.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.bt_AddObj.Location = new Point(367, 85);
            this.bt_AddObj.Name = "bt_AddObj";
            this.bt_AddObj.Size = new Size(113, 38);
            this.bt_AddObj.TabIndex = 2;
            this.bt_AddObj.Text = "Add Object";
            this.bt_AddObj.UseVisualStyleBackColor = true;
            this.bt_AddObj.Click += new EventHandler(this.bt_AddObj_Click);
            // 
            // bt_DeleteObject
            // 
            this.bt_DeleteObject.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.bt_DeleteObject.Location = new Point(367, 129);
            this.bt_DeleteObject.Name = "bt_DeleteObject";
            this.bt_DeleteObject.Size = new Size(113, 38);
            this.bt_DeleteObject.TabIndex = 2;
            this.bt_DeleteObject.Text = "Delete Object";
            this.bt_DeleteObject.UseVisualStyleBackColor = true;
            this.bt_DeleteObject.Click += new EventHandler(this.bt_DeleteObject_Click);
            // 
            // bt_Import
            // 
            this.bt_Import.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.bt_Import.Location = new Point(367, 177);
            this.bt_Import.Name = "bt_Import";
            this.bt_Import.Size = new Size(113, 38);
            this.bt_Import.TabIndex = 2;
            this.bt_Import.Text = "Import Objects ";
            this.bt_Import.UseVisualStyleBackColor = true;
            this.bt_Import.Click += new EventHandler(this.bt_Import_Click);
            // 
            // bt_Save
            // 
            this.bt_Save.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.bt_Save.Location = new Point(367, 289);
            this.bt_Save.Name = "bt_Save";
            this.bt_Save.Size = new Size(113, 36);
            this.bt_Save.TabIndex = 3;
            this.bt_Save.Text = "Save";
            this.bt_Save.UseVisualStyleBackColor = true;
            this.bt_Save.Click += new EventHandler(this.bt_Save_Click);
            // 
            // bt_Cancel
            // 
            this.bt_Cancel.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.bt_Cancel.Location = new Point(367, 340);
            this.bt_Cancel.Name = "bt_Cancel";
            this.bt_Cancel.Size = new Size(113, 34);
            this.bt_Cancel.TabIndex = 3;
            this.bt_Cancel.Text = "Cancel";
            this.bt_Cancel.UseVisualStyleBackColor = true;
            this.bt_Cancel.Click += new EventHandler(this.bt_Cancel_Click);
            // 
            // ObjectLib
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(501, 403);
            this.ControlBox = false;
            this.Controls.Add(this.bt_Cancel);
            this.Controls.Add(this.bt_Save);
            this.Controls.Add(this.bt_DeleteObject);
            this.Controls.Add(this.bt_Import);
            this.Controls.Add(this.bt_AddObj);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lB_Objects);
            this.Name = "ObjectLib";
            this.Load += new EventHandler(this.ObjectLib_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
