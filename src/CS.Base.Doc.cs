/*
 * Small shared helpers: CSF turns a folder enum into a path under the program's base directory,
 * and RscSYS picks the Chinese or English text by UI language and can show it in a message box.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace CS.Base.Doc
{
    public enum CSFolder
    {
        ExpPlugin,
    }

    /// <summary>
    /// 程序的文件夹: 程序所在文件夹下的同名文件夹, 以分隔符结尾
    /// </summary>
    public static class CSF
    {
        public static string Get(CSFolder folder)
        {
            // The trailing separator lets callers append names directly, so a base of C:\App\
            // gives C:\App\ExpPlugin\.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder.ToString()) + Path.DirectorySeparatorChar;
        }
    }

    /// <summary>
    /// 用户的语言: 中文界面用中文, 否则用英文
    /// </summary>
    public static class RscSYS
    {
        public static string Get(string en, string cn)
        {
            return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "zh" ? cn : en;
        }

        public static DialogResult Show(string en, string cn)
        {
            return MessageBox.Show(Get(en, cn));
        }

        public static DialogResult Show(string en, string cn, string caption, MessageBoxButtons buttons)
        {
            return MessageBox.Show(Get(en, cn), caption, buttons);
        }
    }
}
