// Stand-in for the maker's common library (downLoad_Music), written from this program's calls.
using System.IO;
using System.Media;
using System.Windows.Forms;

namespace common
{
    /// <summary>
    /// 下载完成的提示音（程序目录下 Config/downLoad_Music.wav）
    /// </summary>
    public class downLoad_Music
    {
        public void playSound()
        {
            using (SoundPlayer player = new SoundPlayer(Path.Combine(Path.Combine(Application.StartupPath, "Config"), "downLoad_Music.wav")))
            {
                player.Play();
            }
        }
    }
}
