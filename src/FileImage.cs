/*
 * Loads a picture into a Bitmap remembered with its path, so a list of these can be searched by
 * path.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

namespace CS.Rescue.Map
{
    public class FileImage
    {
        public Bitmap bmp;
        public string FileName;

        public FileImage(string PicName)
        {
            Bitmap b = new Bitmap(PicName);
            bmp = b;
            FileName = PicName;
        }

        /// <summary>
        /// Matches the path exactly, case included, as it was given when loaded; a null list or no
        /// match gives null.
        /// </summary>
        public static Bitmap GetBitmap(List<FileImage> fileIms, string IFile)
        {
            if (fileIms == null)
                return null;
            foreach (FileImage fi in fileIms)
            {
                if (fi.FileName.Equals(IFile))
                    return fi.bmp;
            }
            return null;
        }
    };
}
