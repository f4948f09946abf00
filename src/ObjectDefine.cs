/*
 * Dialog for defining one library object. The user picks picture, OBJ and MTL files through file
 * dialogs and enters width, height and a background flag. OK requires all three files to exist,
 * parses the sizes and checks VE's library for any entry sharing a file name, asking before
 * overwriting. Accepted files, along with textures the MTL names, are copied into the root
 * directory, and env gets the bare file names. GetEnvObj and GetEnv_Del expose the result.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CS.Base.Doc;
using System.IO;

namespace CS.Rescue.Map
{
    public class ObjectDefine:Form
    {
        /// <summary>
        /// _rootDir is put in front of file names by plain concatenation, so it must end with a
        /// directory separator for copies to land inside it.
        /// </summary>
        public ObjectDefine(String rootDir, ref  VirtualEnv VE)
        {
            _VE = VE;
            _rootDir = rootDir;
            InitializeComponent();
        }

        public EnvObjDesp GetEnvObj()
        {
            return env;
        }

        /// <summary>
        /// This is the entry whose names clashed when the user chose to overwrite; it is null
        /// otherwise.
        /// </summary>
        public EnvObjDesp GetEnv_Del()
        {
            return env_del;
        }

        /// <summary>
        /// The path boxes are read-only, so these dialogs are the only way to fill them;
        /// FilterIndex 1 selects the first filter.
        /// </summary>
        private void bt_PICFile_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Title = "Open Picture";
            dialog.Filter = "Picture File|*.bmp;*.jpg;*.png|All File(*.*)|*.*";
            dialog.RestoreDirectory = true;
            dialog.FilterIndex = 1;
            if (dialog.ShowDialog() == DialogResult.OK)
                tb_PicFile.Text = dialog.FileName;
        }

        private void bt_ObjFile_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Title = "Open Obj File";
            dialog.Filter = "Obj File|*.obj";
            dialog.RestoreDirectory = true;
            dialog.FilterIndex = 1;
            if (dialog.ShowDialog() == DialogResult.OK)
                tb_ObjFile.Text = dialog.FileName;
        }

        private void bt_MTLFile_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Title = "Open MTL File";
            dialog.Filter = "MTL File|*.mtl";
            dialog.RestoreDirectory = true;
            dialog.FilterIndex = 1;
            if (dialog.ShowDialog() == DialogResult.OK)
                tb_MtlFile.Text = dialog.FileName;
        }

        /// <summary>
        /// Copies the chosen MTL into _rootDir, then scans the source MTL for map_Kd lines. Each
        /// texture that resolves inside _rootDir is copied to the same relative place there, with
        /// folders created as needed. A missing MTL path returns at once.
        /// </summary>
        private void CopyMtlFile()
        {
            /// 复制MTL材质定义文件
            if (File.Exists(tb_MtlFile.Text) == false)
                return;
            String mtlFile;
            String oldDir;
            mtlFile = Path.GetFileName(tb_MtlFile.Text);
            // Removes the name to keep the folder with its trailing separator: D:\src\m.mtl gives
            // D:\src\.
            oldDir = tb_MtlFile.Text.Remove(tb_MtlFile.Text.Length - mtlFile.Length);
            // The comparison ignores case, so a file already at its target is not copied onto
            // itself.
            if (tb_MtlFile.Text.Equals(_rootDir + mtlFile, StringComparison.InvariantCultureIgnoreCase)==false)
                File.Copy(tb_MtlFile.Text, _rootDir + mtlFile, true);
            /// 拿到MTL文件, 找贴图文件名
            StreamReader sr = File.OpenText(tb_MtlFile.Text);
            try
            {
                String line = "";
                while (line != null)
                {
                    line = sr.ReadLine();
                    if (line == null)
                        break;
                    int index = line.IndexOf("map_Kd ");
                    // Accepts the keyword with up to six characters of indentation; further into a
                    // line it is ignored.
                    if (index >= 0 && index <= 6)
                    {
                        String texturePathFile;
                        // For "  map_Kd  tex\wood.png" the keyword is cut at index 2 and the
                        // leading spaces are then trimmed, giving tex\wood.png relative to the
                        // MTL's folder. If nothing follows the keyword, the empty string makes the
                        // index throw and the catch ends the scan.
                        texturePathFile = line.Remove(index, "map_Kd ".Length);
                        while (texturePathFile[0] == ' ')
                            texturePathFile = texturePathFile.Remove(0, 1);
                        if (File.Exists(oldDir + texturePathFile) == false)
                            RscSYS.Show("Obj Texture File : " + oldDir + texturePathFile + " is not exist!", "物体材质文件 : " + oldDir + texturePathFile + " 不存在!");
                        // With the MTL already in _rootDir, the texture's source and target are
                        // the same file.
                        if (oldDir.Equals(_rootDir))
                            continue;
                        // Skips paths that resolve outside _rootDir, such as ..\x.png or an
                        // absolute path.
                        if (IsUnderRootDir(texturePathFile) == false)
                            continue;
                        /// 需要CopyFile
                        /// 1: 创建各级目录
                        String[] subDirs = texturePathFile.Split('\\');
                        // Creates each parent folder in turn: tex\sub\a.png makes tex, then
                        // tex\sub, under the root.
                        for (int i = 0; i < subDirs.Length - 1; i++)
                        {
                            String subDir = _rootDir + String.Join("\\", subDirs, 0, i + 1);
                            if (Directory.Exists(subDir) == false)
                                Directory.CreateDirectory(subDir);
                        }
                        /// 2: 复制文件
                        File.Copy(oldDir + texturePathFile, _rootDir + texturePathFile, true);
                    }
                }
                sr.Dispose();
            }
            catch (Exception ex)
            {
                RscSYS.Show("Error Info:\r\n\r\n" + ex.ToString(), "出错信息:\r\n\r\n" + ex.ToString());
            }
        }

        /// <summary>
        /// Resolves relPath against the root (the current directory when _rootDir is empty) and
        /// checks that the result starts with the root, ignoring case. The added trailing separator
        /// keeps a sibling such as Map2 from matching a root of Map.
        /// </summary>
        private bool IsUnderRootDir(String relPath)
        {
            String root = Path.GetFullPath(String.IsNullOrEmpty(_rootDir) ? "." : _rootDir);
            if (root.EndsWith(Path.DirectorySeparatorChar.ToString()) == false)
                root += Path.DirectorySeparatorChar;
            String target = Path.GetFullPath(Path.Combine(root, relPath));
            return target.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Copies the picture and OBJ into _rootDir unless the chosen path already is the target,
        /// then copies the MTL and its textures. It then fills env with bare file names and the
        /// background flag, and records evd (null for a new object) for GetEnv_Del.
        /// </summary>
        private void OverWriteEnvObj(EnvObjDesp evd, String despFile, String objFile, String mtlFile)
        {
            if (tb_PicFile.Text.Equals(_rootDir + despFile)==false)
                File.Copy(tb_PicFile.Text, _rootDir + despFile, true);
            if (tb_ObjFile.Text.Equals(_rootDir + objFile) == false)
                File.Copy(tb_ObjFile.Text, _rootDir + objFile, true);
            CopyMtlFile();

            env.DespFile = Path.GetFileName(tb_PicFile.Text);
            env.MtlFile = Path.GetFileName(tb_MtlFile.Text);
            env.ObjFile = Path.GetFileName(tb_ObjFile.Text);
            env.bBackgroundObj = this.checkBox1.Checked;
            env_del = evd;
        }

        /// <summary>
        /// Width and height are parsed in the current culture, as the designer writes the 0.3
        /// defaults; a bad number throws, and the catch keeps the dialog open.
        /// </summary>
        private void bt_OK_Click(object sender, EventArgs e)
        {
            try
            {
                if (File.Exists(tb_MtlFile.Text) == false ||
                    File.Exists(tb_ObjFile.Text) == false ||
                    File.Exists(tb_PicFile.Text) == false)
                {
                    RscSYS.Show("At least one file is not assigned!", "至少一个文件没有选定!");
                    return;
                }
                env.width = Convert.ToSingle(tb_width.Text);
                env.height = Convert.ToSingle(tb_Height.Text);
                String despFile = Path.GetFileName(tb_PicFile.Text);
                String objFile = Path.GetFileName(tb_ObjFile.Text);
                String mtlFile = Path.GetFileName(tb_MtlFile.Text);
                // Any one shared file name, compared with case, counts as a clash. The first
                // clashing entry is offered for overwrite, and answering No leaves the dialog open
                // with nothing copied.
                foreach (EnvObjDesp evd in _VE.EnvObjLib)
                {
                    if (evd.DespFile.Equals(despFile) == true ||
                        evd.MtlFile.Equals(mtlFile) == true ||
                        evd.ObjFile.Equals(objFile) == true)
                    {
                        if (RscSYS.Show("The 3D object library has a object with same file name, overwrite?", "3D物体库有同名的物体文件，覆盖文件?", RscSYS.Get("Overwrite?", "覆盖?"), MessageBoxButtons.YesNo) == DialogResult.Yes)
                        {
                            OverWriteEnvObj(evd, despFile, objFile, mtlFile);
                            this.DialogResult = DialogResult.OK;
                            this.Close();
                        }
                        return;
                    }
                }
                OverWriteEnvObj(null, despFile, objFile, mtlFile);
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch(Exception ex)
            {
                RscSYS.Show("Error Info:\r\n\r\n" + ex.ToString(), "出错信息:\r\n\r\n" + ex.ToString());
            }
        }

        private void bt_Cancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void ObjectDefine_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// It is created with the dialog, so its MyID is a new Guid for each dialog instance.
        /// </summary>
        private EnvObjDesp env = new EnvObjDesp();
        private String _rootDir;
        private VirtualEnv _VE;
        private EnvObjDesp env_del = null;


        #region Designer generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tb_width = new System.Windows.Forms.TextBox();
            this.tb_Height = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.tb_PicFile = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.tb_ObjFile = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.tb_MtlFile = new System.Windows.Forms.TextBox();
            this.bt_MTLFile = new System.Windows.Forms.Button();
            this.bt_ObjFile = new System.Windows.Forms.Button();
            this.bt_PICFile = new System.Windows.Forms.Button();
            this.bt_OK = new System.Windows.Forms.Button();
            this.bt_Cancel = new System.Windows.Forms.Button();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // tb_width
            // 
            this.tb_width.Location = new System.Drawing.Point(231, 51);
            this.tb_width.Margin = new System.Windows.Forms.Padding(4);
            this.tb_width.Name = "tb_width";
            this.tb_width.Size = new System.Drawing.Size(55, 22);
            this.tb_width.TabIndex = 0;
            this.tb_width.Text = 0.3f.ToString();
            // 
            // tb_Height
            // 
            this.tb_Height.Location = new System.Drawing.Point(369, 51);
            this.tb_Height.Margin = new System.Windows.Forms.Padding(4);
            this.tb_Height.Name = "tb_Height";
            this.tb_Height.Size = new System.Drawing.Size(59, 22);
            this.tb_Height.TabIndex = 0;
            this.tb_Height.Text = 0.3f.ToString();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(308, 55);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(53, 16);
            this.label1.TabIndex = 1;
            this.label1.Text = "Height";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(174, 55);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(47, 16);
            this.label2.TabIndex = 1;
            this.label2.Text = "Width";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(27, 94);
            this.label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(139, 16);
            this.label3.TabIndex = 1;
            this.label3.Text = "Description Picture";
            // 
            // tb_PicFile
            // 
            this.tb_PicFile.Location = new System.Drawing.Point(174, 94);
            this.tb_PicFile.Margin = new System.Windows.Forms.Padding(4);
            this.tb_PicFile.Name = "tb_PicFile";
            this.tb_PicFile.ReadOnly = true;
            this.tb_PicFile.Size = new System.Drawing.Size(450, 22);
            this.tb_PicFile.TabIndex = 2;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(104, 137);
            this.label4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(62, 16);
            this.label4.TabIndex = 1;
            this.label4.Text = "Obj File";
            // 
            // tb_ObjFile
            // 
            this.tb_ObjFile.Location = new System.Drawing.Point(174, 133);
            this.tb_ObjFile.Margin = new System.Windows.Forms.Padding(4);
            this.tb_ObjFile.Name = "tb_ObjFile";
            this.tb_ObjFile.ReadOnly = true;
            this.tb_ObjFile.Size = new System.Drawing.Size(450, 22);
            this.tb_ObjFile.TabIndex = 2;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(98, 180);
            this.label5.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(68, 16);
            this.label5.TabIndex = 1;
            this.label5.Text = "MTL File";
            // 
            // tb_MtlFile
            // 
            this.tb_MtlFile.Location = new System.Drawing.Point(174, 176);
            this.tb_MtlFile.Margin = new System.Windows.Forms.Padding(4);
            this.tb_MtlFile.Name = "tb_MtlFile";
            this.tb_MtlFile.ReadOnly = true;
            this.tb_MtlFile.Size = new System.Drawing.Size(450, 22);
            this.tb_MtlFile.TabIndex = 2;
            // 
            // bt_MTLFile
            // 
            this.bt_MTLFile.Location = new System.Drawing.Point(634, 172);
            this.bt_MTLFile.Margin = new System.Windows.Forms.Padding(4);
            this.bt_MTLFile.Name = "bt_MTLFile";
            this.bt_MTLFile.Size = new System.Drawing.Size(54, 28);
            this.bt_MTLFile.TabIndex = 3;
            this.bt_MTLFile.Text = "...";
            this.bt_MTLFile.UseVisualStyleBackColor = true;
            this.bt_MTLFile.Click += new System.EventHandler(this.bt_MTLFile_Click);
            // 
            // bt_ObjFile
            // 
            this.bt_ObjFile.Location = new System.Drawing.Point(634, 133);
            this.bt_ObjFile.Margin = new System.Windows.Forms.Padding(4);
            this.bt_ObjFile.Name = "bt_ObjFile";
            this.bt_ObjFile.Size = new System.Drawing.Size(54, 28);
            this.bt_ObjFile.TabIndex = 3;
            this.bt_ObjFile.Text = "...";
            this.bt_ObjFile.UseVisualStyleBackColor = true;
            this.bt_ObjFile.Click += new System.EventHandler(this.bt_ObjFile_Click);
            // 
            // bt_PICFile
            // 
            this.bt_PICFile.Location = new System.Drawing.Point(634, 92);
            this.bt_PICFile.Margin = new System.Windows.Forms.Padding(4);
            this.bt_PICFile.Name = "bt_PICFile";
            this.bt_PICFile.Size = new System.Drawing.Size(54, 28);
            this.bt_PICFile.TabIndex = 3;
            this.bt_PICFile.Text = "...";
            this.bt_PICFile.UseVisualStyleBackColor = true;
            this.bt_PICFile.Click += new System.EventHandler(this.bt_PICFile_Click);
            // 
            // bt_OK
            // 
            this.bt_OK.Location = new System.Drawing.Point(267, 233);
            this.bt_OK.Margin = new System.Windows.Forms.Padding(4);
            this.bt_OK.Name = "bt_OK";
            this.bt_OK.Size = new System.Drawing.Size(112, 28);
            this.bt_OK.TabIndex = 4;
            this.bt_OK.Text = "Ok";
            this.bt_OK.UseVisualStyleBackColor = true;
            this.bt_OK.Click += new System.EventHandler(this.bt_OK_Click);
            // 
            // bt_Cancel
            // 
            this.bt_Cancel.Location = new System.Drawing.Point(434, 233);
            this.bt_Cancel.Margin = new System.Windows.Forms.Padding(4);
            this.bt_Cancel.Name = "bt_Cancel";
            this.bt_Cancel.Size = new System.Drawing.Size(112, 28);
            this.bt_Cancel.TabIndex = 4;
            this.bt_Cancel.Text = "Cancel";
            this.bt_Cancel.UseVisualStyleBackColor = true;
            this.bt_Cancel.Click += new System.EventHandler(this.bt_Cancel_Click);
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.Location = new System.Drawing.Point(465, 52);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(142, 20);
            this.checkBox1.TabIndex = 5;
            this.checkBox1.Text = "Backgroud Objct";
            this.checkBox1.UseVisualStyleBackColor = true;
            // 
            // ObjectDefine
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(777, 321);
            this.ControlBox = false;
            this.Controls.Add(this.checkBox1);
            this.Controls.Add(this.bt_Cancel);
            this.Controls.Add(this.bt_OK);
            this.Controls.Add(this.bt_PICFile);
            this.Controls.Add(this.bt_ObjFile);
            this.Controls.Add(this.bt_MTLFile);
            this.Controls.Add(this.tb_MtlFile);
            this.Controls.Add(this.tb_ObjFile);
            this.Controls.Add(this.tb_PicFile);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.tb_Height);
            this.Controls.Add(this.tb_width);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ObjectDefine";
            this.Text = "Object Defination";
            this.Load += new System.EventHandler(this.ObjectDefine_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private System.Windows.Forms.TextBox tb_width;
        private System.Windows.Forms.TextBox tb_Height;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox tb_PicFile;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox tb_ObjFile;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox tb_MtlFile;
        private System.Windows.Forms.Button bt_MTLFile;
        private System.Windows.Forms.Button bt_ObjFile;
        private System.Windows.Forms.Button bt_PICFile;
        private System.Windows.Forms.Button bt_OK;
        private System.Windows.Forms.Button bt_Cancel;
        /// <summary>
        /// Its state is copied to env.bBackgroundObj when the object is accepted.
        /// </summary>
        private System.Windows.Forms.CheckBox checkBox1;
    }
}
