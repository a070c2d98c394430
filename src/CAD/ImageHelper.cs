using System.Drawing;
using System.IO;
using FSCommon;

namespace ZenleVio.CAD
{
    /// <summary>
    /// 命令图标
    /// </summary>
    public static class ImageHelper
    {
        /// <summary>
        /// 读取插件目录下的图标文件（如bar.dat的imgpath），缩放为16×16，large为true时为32×32；文件不存在时返回null
        /// </summary>
        public static Image GetImage(string path, bool large = false)
        {
            // path is appended as is, so it must bring any separator between the folder and the
            // file name.
            string file = Utilities.GetDllPath() + path;
            if (string.IsNullOrEmpty(path) || !File.Exists(file))
            {
                return null;
            }
            int size = large ? 32 : 16;
            // The stream and source image are disposed before returning; the new Bitmap holds its
            // own pixels.
            using (Stream stream = File.OpenRead(file))
            using (Image image = Image.FromStream(stream))
            {
                // Aspect ratio is not kept: a 64×32 icon becomes 16×16.
                return new Bitmap(image, size, size);
            }
        }
    }
}
