// Stand-in for the maker's control library CommControl (MyMessageBox), written from this program's calls.
using System.Drawing;
using System.Windows.Forms;

namespace CommControl
{
    /// <summary>
    /// 模态提示框。show(...) 显示并等待关闭，结果在 Message 中：
    /// Returnflag 按了确定，RadioIndex 选中的单选项（0 未选，1 第一项，2 第二项），NoAskFlag 勾选框已勾。
    /// 调用方可以先往 Controls 里加自己的控件（如机型按钮，放在 y=150 一行）。
    /// </summary>
    public class MyMessageBox : Form
    {
        public class MessageResult
        {
            public bool Returnflag;
            public int RadioIndex;
            public bool NoAskFlag;
        }

        private MessageResult message = new MessageResult();
        private Label lblText;
        private Button btnOk;
        private Button btnCancel;
        private CheckBox chkNoAsk;
        private RadioButton rdoYes;
        private RadioButton rdoNo;

        public MyMessageBox()
        {
            this.Text = "提示";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.ClientSize = new Size(420, 230);
            this.BackColor = Color.White;

            this.lblText = new Label();
            this.lblText.Location = new Point(20, 20);
            this.lblText.Size = new Size(380, 110);
            this.btnOk = new Button();
            this.btnOk.Text = "确定";
            this.btnOk.DialogResult = DialogResult.OK;
            this.btnOk.Location = new Point(230, 192);
            this.btnCancel = new Button();
            this.btnCancel.Text = "取消";
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(320, 192);
            this.chkNoAsk = new CheckBox();
            this.chkNoAsk.Location = new Point(20, 195);
            this.chkNoAsk.Size = new Size(200, 22);
            this.rdoYes = new RadioButton();
            this.rdoYes.Location = new Point(40, 90);
            this.rdoYes.Size = new Size(360, 22);
            this.rdoNo = new RadioButton();
            this.rdoNo.Location = new Point(40, 118);
            this.rdoNo.Size = new Size(360, 22);
            this.rdoYes.Visible = false;
            this.rdoNo.Visible = false;
            this.Controls.AddRange(new Control[] { this.lblText, this.btnOk, this.btnCancel, this.chkNoAsk, this.rdoYes, this.rdoNo });
            this.AcceptButton = this.btnOk;
        }

        public MessageResult Message
        {
            get { return this.message; }
        }

        /// <summary>
        /// 带确定/取消的询问。
        /// </summary>
        public void show(string text, IWin32Window owner)
        {
            this.ShowBox(text, "提示", true, false, null, owner);
        }

        /// <summary>
        /// hasCancel 为 false 时只有确定按钮（一般提示）。
        /// </summary>
        public void show(string text, bool hasCancel, IWin32Window owner)
        {
            this.ShowBox(text, "提示", hasCancel, false, null, owner);
        }

        /// <summary>
        /// 带标题的确定/取消询问。
        /// </summary>
        public void show(string text, string title, IWin32Window owner)
        {
            this.ShowBox(text, title, true, false, null, owner);
        }

        /// <summary>
        /// hasCheck 为 true 时显示勾选框，文字为 checkText（空时为“不再提示”），勾选结果在 NoAskFlag。
        /// </summary>
        public void show(string text, bool hasCancel, bool hasCheck, IWin32Window owner, string checkText)
        {
            this.ShowBox(text, "提示", hasCancel, hasCheck, checkText, owner);
        }

        /// <summary>
        /// 两个单选项（yesText 为 1，noText 为 2，radioIndex 为初始选中项，0 为都不选），
        /// 问题为 title，下面是“不再提示”勾选框，初始为 noAsk。
        /// </summary>
        public void show(string yesText, string noText, string title, IWin32Window owner, int radioIndex, bool noAsk)
        {
            this.rdoYes.Text = yesText;
            this.rdoNo.Text = noText;
            this.rdoYes.Visible = true;
            this.rdoNo.Visible = true;
            this.rdoYes.Checked = radioIndex == 1;
            this.rdoNo.Checked = radioIndex == 2;
            this.lblText.Size = new Size(380, 60);
            this.chkNoAsk.Checked = noAsk;
            this.ShowBox(title, "提示", true, true, null, owner);
            this.message.RadioIndex = this.rdoYes.Checked ? 1 : (this.rdoNo.Checked ? 2 : 0);
        }

        private void ShowBox(string text, string title, bool hasCancel, bool hasCheck, string checkText, IWin32Window owner)
        {
            this.lblText.Text = text;
            this.Text = title;
            this.btnCancel.Visible = hasCancel;
            this.btnOk.Left = hasCancel ? 230 : 320;
            this.CancelButton = hasCancel ? this.btnCancel : this.btnOk;
            this.chkNoAsk.Visible = hasCheck;
            this.chkNoAsk.Text = string.IsNullOrEmpty(checkText) ? "不再提示" : checkText;
            this.message.Returnflag = this.ShowDialog(owner) == DialogResult.OK;
            this.message.NoAskFlag = hasCheck && this.chkNoAsk.Checked;
        }
    }
}
