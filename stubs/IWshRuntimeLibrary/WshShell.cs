// Stand-in for the Windows Script Host object library (IWshRuntimeLibrary: WshShell, IWshShortcut), written from this program's calls.
using System;
using System.IO;
using System.Text;

namespace IWshRuntimeLibrary
{
    public interface WshShell
    {
        object CreateShortcut(string PathLink);
    }

    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        string Description { get; set; }
        string IconLocation { get; set; }
        void Save();
    }

    public class WshShellClass : WshShell
    {
        public object CreateShortcut(string PathLink)
        {
            return new WshShortcut(PathLink);
        }
    }

    /// <summary>
    /// 快捷方式（.lnk，Shell Link 二进制格式）：目标为本机路径，带说明和图标
    /// </summary>
    internal class WshShortcut : IWshShortcut
    {
        private string fullName;

        public WshShortcut(string fullName)
        {
            this.fullName = fullName;
            this.TargetPath = "";
            this.Description = "";
            this.IconLocation = "";
        }

        public string TargetPath { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// “文件, 序号”
        /// </summary>
        public string IconLocation { get; set; }

        public void Save()
        {
            string iconFile = this.IconLocation;
            int iconIndex = 0;
            int comma = iconFile.LastIndexOf(',');
            if (comma != -1 && int.TryParse(iconFile.Substring(comma + 1).Trim(), out iconIndex))
            {
                iconFile = iconFile.Substring(0, comma).Trim();
            }
            using (BinaryWriter writer = new BinaryWriter(File.Create(this.fullName)))
            {
                // ShellLinkHeader: HasLinkInfo | HasName | HasIconLocation | IsUnicode
                writer.Write(0x4C);
                writer.Write(new Guid("00021401-0000-0000-C000-000000000046").ToByteArray());
                writer.Write(0x02 | 0x04 | 0x40 | 0x80);
                writer.Write(Directory.Exists(this.TargetPath) ? 0x10 : 0x20);
                writer.Write(new byte[24]);
                writer.Write(0);
                writer.Write(iconIndex);
                writer.Write(1);
                writer.Write(new byte[12]);
                // LinkInfo: VolumeID and LocalBasePath, also in Unicode
                byte[] volumeId = new byte[17];
                BitConverter.GetBytes(17).CopyTo(volumeId, 0);
                BitConverter.GetBytes(3).CopyTo(volumeId, 4);
                BitConverter.GetBytes(16).CopyTo(volumeId, 12);
                byte[] basePath = Encoding.Default.GetBytes(this.TargetPath + "\0");
                byte[] basePathUnicode = Encoding.Unicode.GetBytes(this.TargetPath + "\0");
                int headerSize = 0x24;
                int basePathOffset = headerSize + volumeId.Length;
                int suffixOffset = basePathOffset + basePath.Length;
                int basePathUnicodeOffset = suffixOffset + 1;
                int suffixUnicodeOffset = basePathUnicodeOffset + basePathUnicode.Length;
                writer.Write(suffixUnicodeOffset + 2);
                writer.Write(headerSize);
                writer.Write(1);
                writer.Write(headerSize);
                writer.Write(basePathOffset);
                writer.Write(0);
                writer.Write(suffixOffset);
                writer.Write(basePathUnicodeOffset);
                writer.Write(suffixUnicodeOffset);
                writer.Write(volumeId);
                writer.Write(basePath);
                writer.Write((byte)0);
                writer.Write(basePathUnicode);
                writer.Write((short)0);
                // StringData: NAME_STRING, ICON_LOCATION
                foreach (string text in new string[] { this.Description, iconFile })
                {
                    writer.Write((ushort)text.Length);
                    writer.Write(Encoding.Unicode.GetBytes(text));
                }
                writer.Write(0);
            }
        }
    }
}
