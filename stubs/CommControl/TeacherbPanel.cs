// Stand-in for the maker's control library CommControl (TeacherbPanel), written from this program's calls.
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using MyDownloader.App;
using MyDownloader.App.UI;

namespace CommControl
{
    /// <summary>
    /// 老师信息面板：左边照片，右上姓名与学校；说明文字经 SetRichBoxText 交给宿主放进它的文本框。
    /// </summary>
    public class TeacherbPanel : Panel
    {
        private Image photo;
        private string title = "";

        public event SetRichBoxTextEventHandler SetRichBoxText;

        /// <summary>
        /// 显示 teacher，text 为说明文字。照片路径不是绝对路径时相对程序目录。
        /// </summary>
        public void setTeacher(common.Teacher teacher, string text)
        {
            this.title = teacher.Name + "    " + teacher.School;
            this.photo = null;
            if (!string.IsNullOrEmpty(teacher.PhotoPath))
            {
                string path = Path.Combine(Application.StartupPath, teacher.PhotoPath.Replace('\\', Path.DirectorySeparatorChar));
                if (File.Exists(path))
                {
                    this.photo = Image.FromStream(new MemoryStream(File.ReadAllBytes(path)));
                }
            }
            this.Invalidate();
            if (this.SetRichBoxText != null)
            {
                this.SetRichBoxText(this, new SetRichBoxTextEventArgs(true, text));
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle frame = new Rectangle(40, 20, 120, 140);
            if (this.photo != null)
            {
                e.Graphics.DrawImage(this.photo, frame);
            }
            e.Graphics.DrawRectangle(Pens.Silver, frame);
            using (Font bold = new Font(this.Font, FontStyle.Bold))
            {
                TextRenderer.DrawText(e.Graphics, this.title, bold, new Rectangle(202, 20, 408, 24), this.ForeColor,
                    TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            }
        }
    }
}
