// Stand-in for the maker's control library CommControl (downSynProgress), written from this program's calls.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CommControl
{
    /// <summary>
    /// 同步进度条：labelSecond 源文件、label2 目标，xpProgressBar/labelForProgress 当前文件进度，
    /// xpProgressBar1/label1 总进度；按钮“暂停”（按后变“继续”）与“终止”以 BtnClick 报出按钮上的字。
    /// isStop 为 true 时，下次显示会把按钮恢复为“暂停”。
    /// </summary>
    public class downSynProgress : UserControl
    {
        public delegate void BtnClickEventHandler(object sender, BtnClickEventArgs e);

        public class BtnClickEventArgs : EventArgs
        {
            private string btnText;

            public BtnClickEventArgs(string btnText)
            {
                this.btnText = btnText;
            }

            public string BtnText
            {
                get { return this.btnText; }
            }
        }

        public event BtnClickEventHandler BtnClick;

        public Label labelSecond;
        public Label label2;
        public Label labelForProgress;
        public Label label1;
        public XpProgressBar xpProgressBar;
        public XpProgressBar xpProgressBar1;
        public bool isStop;
        private MyButton btnPause;
        private MyButton btnStop;

        /// <summary>
        /// 建立界面上的各控件。
        /// </summary>
        public void InitialFace()
        {
            this.Controls.Clear();
            this.Size = new Size(600, 58);
            this.labelSecond = this.NewLabel(new Rectangle(8, 2, 250, 16), AnchorStyles.Left | AnchorStyles.Top);
            this.label2 = this.NewLabel(new Rectangle(262, 2, 180, 16), AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top);
            this.NewLabel(new Rectangle(8, 20, 40, 16), AnchorStyles.Left | AnchorStyles.Top).Text = "当前";
            this.NewLabel(new Rectangle(8, 38, 40, 16), AnchorStyles.Left | AnchorStyles.Top).Text = "总计";
            this.xpProgressBar = this.NewBar(22);
            this.xpProgressBar1 = this.NewBar(40);
            this.labelForProgress = this.NewLabel(new Rectangle(400, 20, 44, 16), AnchorStyles.Right | AnchorStyles.Top);
            this.label1 = this.NewLabel(new Rectangle(400, 38, 44, 16), AnchorStyles.Right | AnchorStyles.Top);
            this.btnPause = this.NewButton("暂停", 450);
            this.btnStop = this.NewButton("终止", 524);
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            if (this.Visible && this.isStop && this.btnPause != null)
            {
                this.btnPause.Text = "暂停";
                this.isStop = false;
            }
            base.OnVisibleChanged(e);
        }

        private Label NewLabel(Rectangle bounds, AnchorStyles anchor)
        {
            Label label = new Label();
            label.Bounds = bounds;
            label.Anchor = anchor;
            label.AutoEllipsis = true;
            this.Controls.Add(label);
            return label;
        }

        private XpProgressBar NewBar(int y)
        {
            XpProgressBar bar = new XpProgressBar();
            bar.Bounds = new Rectangle(50, y, 346, 12);
            bar.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            bar.ColorOutBorder = Color.FromArgb(102, 154, 204);
            bar.SteepDistance = 0;
            this.Controls.Add(bar);
            return bar;
        }

        private MyButton NewButton(string text, int x)
        {
            MyButton button = new MyButton();
            button.Text = text;
            button.Bounds = new Rectangle(x, 17, 68, 24);
            button.Anchor = AnchorStyles.Right | AnchorStyles.Top;
            button.Selectable = false;
            button.Click += new EventHandler(this.button_Click);
            this.Controls.Add(button);
            return button;
        }

        private void button_Click(object sender, EventArgs e)
        {
            MyButton button = (MyButton)sender;
            string text = button.Text;
            if (button == this.btnPause)
            {
                this.btnPause.Text = text.Equals("暂停") ? "继续" : "暂停";
            }
            else
            {
                this.isStop = true;
            }
            if (this.BtnClick != null)
            {
                this.BtnClick(this, new BtnClickEventArgs(text));
            }
        }
    }
}
