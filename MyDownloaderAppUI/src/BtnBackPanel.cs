/*
 * Draws a toolbar panel of tab-like buttons cut from one sprite strip, tracks which enabled button
 * the mouse is over, and raises BtnClick with that button's label when the mouse is released over
 * it. Six buttons sit at fixed positions from the left; two more are placed from the panel's
 * current width each time OnPaint runs. Mouse handlers share the last mouse location and the
 * current and previous hovered labels. They redraw only the affected buttons through
 * CreateGraphics, and look up each button's area in a label-to-rectangle map. Static helpers also
 * draw a checkbox glyph by mapping CheckBoxStates onto ControlPaint's ButtonState flags.
 */
using MyDownloader.DownService;
using XPTable.Themes;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace MyDownloader.App {
    public class BtnBackPanel : Panel {
        /// <summary>
        /// Sprite strip holding 74x33 frames side by side: normal at x 0, hover at x 74, pressed at
        /// x 148.
        /// </summary>
        Image backImage;

        /// <summary>
        /// Used only for the background stretch in OnPaint, with TileFlipX wrapping set in the
        /// constructor.
        /// </summary>
        ImageAttributes imageAttrib;

        Rectangle normalImgRect;

        Rectangle enterImgRect;

        Rectangle clickImgRect;

        /// <summary>
        /// Destination rectangles for each button, 74x33, laid out left to right from x 24 so they
        /// sit edge to edge.
        /// </summary>
        Rectangle downRect;

        public Rectangle synRect;

        Rectangle pauseRect;

        Rectangle delRect;

        Rectangle resumeRect;

        Rectangle playRect;

        Rectangle sugRect;

        Rectangle selectRect;

        /// <summary>
        /// Hit-test areas: the same columns as the button rectangles, inset 4 pixels at the top and
        /// 4 at the bottom, so a hover needs y from 4 to 29.
        /// </summary>
        Rectangle downCutRect;

        Rectangle synCutRect;

        Rectangle pauseCutRect;

        Rectangle delCutRect;

        Rectangle playCutRect;

        Rectangle testCutRect;

        Rectangle resumeCutRect;

        Rectangle sugCutRect;

        Rectangle selectCutRect;

        /// <summary>
        /// Last mouse position from OnMouseMove; insideRect tests against it.
        /// </summary>
        Point location;

        StringFormat format = new StringFormat();

        string selectText = "状态筛选";

        string sugText = "意见反馈";

        string resumeText = "还原";

        string playText = "播放";

        string delText = "删除";

        string pauseText = "暂停";

        string synText = "同步";

        string downText = "下载";

        /// <summary>
        /// Label of the enabled button currently under the mouse, or empty when none; it doubles as
        /// the key into textToRectDic.
        /// </summary>
        string btnText = "";

        /// <summary>
        /// Label that was hovered before the latest move, so paintRectAndText can restore that
        /// button to its normal frame.
        /// </summary>
        string oldBtnText = "";

        Rectangle checkBoxRect = new Rectangle(5, 10, 14, 14);

        /// <summary>
        /// Rectangle is a struct, so entries hold copies; later changes to sugRect or selectRect
        /// reach the map only through the remove-and-add in OnPaint.
        /// </summary>
        System.Collections.Generic.Dictionary<string, Rectangle> textToRectDic = new System.Collections.Generic.Dictionary<string, Rectangle>();

        /// <summary>
        /// Each flag grays out its label in OnPaint and makes OnMouseMove skip that button, so a
        /// disabled button can't be hovered or clicked. Setting a flag does not repaint the panel
        /// here.
        /// </summary>
        public bool downEnable = true;

        public bool synEnable = true;

        public bool pauseEnable = true;

        public bool delEnable = true;

        public bool resumeEnable = true;

        public bool playEnable = true;

        public bool selectEnable = true;

        public bool sugEnable = true;

        BtnClickEventHandler btnClick;

        IContainer components;

        /// <summary>
        /// Both accessors are synchronized on the instance, so adding and removing handlers from
        /// different threads don't lose updates to btnClick.
        /// </summary>
        public event BtnClickEventHandler BtnClick {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                btnClick = (BtnClickEventHandler)Delegate.Combine(btnClick, value);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                btnClick = (BtnClickEventHandler)Delegate.Remove(btnClick, value);
            }
        }
        public BtnBackPanel() {
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;
            // The skin image must exist under the startup folder when the panel is built;
            // Image.FromFile throws if it can't load it.
            backImage = System.Drawing.Image.FromFile(System.Windows.Forms.Application.StartupPath + "/Skins/default/MyDownloader/tab/control_back_74X33-1.png");

            imageAttrib = new System.Drawing.Imaging.ImageAttributes();
            imageAttrib.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipX);

            // Source frames within the strip, all 74x33.
            normalImgRect = new Rectangle(0, 0, 74, 33);
            enterImgRect = new Rectangle(74, 0, 74, 33);
            clickImgRect = new Rectangle(74 * 2, 0, 74, 33);

            downRect = new Rectangle(24, 0, 74, 33);
            synRect = new Rectangle(24 + 74, 0, 74, 33);
            pauseRect = new Rectangle(24 + 74 * 2, 0, 74, 33);
            delRect = new Rectangle(24 + 74 * 3, 0, 74, 33);
            resumeRect = new Rectangle(24 + 74 * 4, 0, 74, 33);
            playRect = new Rectangle(24 + 74 * 5, 0, 74, 33);
            // The two right-side buttons start at x 0; OnPaint sets their real X from the panel
            // width before drawing them.
            sugRect = new Rectangle(0, 0, 74, 33);
            selectRect = new Rectangle(0, 0, 74, 33);

            // Only the six fixed buttons go into the map here; the right-side pair is added on
            // every paint, since their position depends on Width.
            textToRectDic.Add(downText, downRect);
            textToRectDic.Add(synText, synRect);
            textToRectDic.Add(pauseText, pauseRect);
            textToRectDic.Add(delText, delRect);
            textToRectDic.Add(resumeText, resumeRect);
            textToRectDic.Add(playText, playRect);

            // Cut rectangles are 25 pixels tall, 8 less than the button, starting at y 4.
            downCutRect = new Rectangle(24, 4, 74, 33 - 8);
            synCutRect = new Rectangle(24 + 74, 4, 74, 33 - 8);
            pauseCutRect = new Rectangle(24 + 74 * 2, 4, 74, 33 - 8);
            delCutRect = new Rectangle(24 + 74 * 3, 4, 74, 33 - 8);
            resumeCutRect = new Rectangle(24 + 74 * 4, 4, 74, 33 - 8);
            playCutRect = new Rectangle(24 + 74 * 5, 4, 74, 33 - 8);
            sugCutRect = new Rectangle(0, 4, 74, 33 - 8);
            selectCutRect = new Rectangle(0, 4, 74, 33 - 8);
        }

        protected override void OnPaint(PaintEventArgs pevent) {
            try {
                base.OnPaint(pevent);

                Graphics g = pevent.Graphics;
                {
                    // A one-pixel-wide, 33-pixel-tall column of the strip at x 222 is stretched
                    // across the whole client area as the bar background.
                    g.DrawImage(backImage, new Rectangle(0, 0, this.Width, this.Height), 74 * 3, 0, 1, 33, GraphicsUnit.Pixel, imageAttrib);

                    // Every button is first drawn in its normal frame, so a full repaint clears
                    // any hover or pressed look left by the mouse handlers.
                    g.DrawImage(backImage, downRect, normalImgRect, GraphicsUnit.Pixel);
                    g.DrawImage(backImage, synRect, normalImgRect, GraphicsUnit.Pixel);
                    g.DrawImage(backImage, pauseRect, normalImgRect, GraphicsUnit.Pixel);
                    g.DrawImage(backImage, delRect, normalImgRect, GraphicsUnit.Pixel);
                    g.DrawImage(backImage, resumeRect, normalImgRect, GraphicsUnit.Pixel);
                    g.DrawImage(backImage, playRect, normalImgRect, GraphicsUnit.Pixel);

                    // Right alignment, e.g. Width 800: selectRect.X = 800 - 24 - 74 = 702 and
                    // sugRect.X = 702 - 74 = 628, with 24 pixels of margin on the right.
                    selectRect.X = this.Width - 24 - 74;
                    sugRect.X = this.Width - 24 - 74 - 74;
                    selectCutRect.X = this.Width - 24 - 74;
                    sugCutRect.X = this.Width - 24 - 74 - 74;

                    // Dictionary.Add throws on a duplicate key, and OnPaint runs many times, so
                    // the old entries are removed before the fresh rectangles are added.
                    if (textToRectDic.ContainsKey(sugText)) {
                        textToRectDic.Remove(sugText);
                    }
                    if (textToRectDic.ContainsKey(selectText)) {
                        textToRectDic.Remove(selectText);
                    }
                    textToRectDic.Add(sugText, sugRect);
                    textToRectDic.Add(selectText, selectRect);

                    g.DrawImage(backImage, sugRect, normalImgRect, GraphicsUnit.Pixel);
                    g.DrawImage(backImage, selectRect, normalImgRect, GraphicsUnit.Pixel);

                    // Enabled labels use ForeColor and disabled ones fixed gray. Each is centered
                    // in the button area after cutTop, so text centers about 2 pixels below the
                    // button's middle.
                    using (SolidBrush brush = new SolidBrush(this.ForeColor)) {
                        if (downEnable) {
                            g.DrawString(downText, this.Font, brush, cutTop(downRect), format);
                        } else {
                            g.DrawString(downText, this.Font, System.Drawing.Brushes.Gray, cutTop(downRect), format);
                        }
                        if (synEnable) {
                            g.DrawString(synText, this.Font, brush, cutTop(synRect), format);
                        } else {
                            g.DrawString(synText, this.Font, System.Drawing.Brushes.Gray, cutTop(synRect), format);
                        }
                        if (pauseEnable) {
                            g.DrawString(pauseText, this.Font, brush, cutTop(pauseRect), format);
                        } else {
                            g.DrawString(pauseText, this.Font, System.Drawing.Brushes.Gray, cutTop(pauseRect), format);
                        }
                        if (delEnable) {
                            g.DrawString(delText, this.Font, brush, cutTop(delRect), format);
                        } else {
                            g.DrawString(delText, this.Font, System.Drawing.Brushes.Gray, cutTop(delRect), format);
                        }
                        if (resumeEnable) {
                            g.DrawString(resumeText, this.Font, brush, cutTop(resumeRect), format);
                        } else {
                            g.DrawString(resumeText, this.Font, System.Drawing.Brushes.Gray, cutTop(resumeRect), format);
                        }
                        if (playEnable) {
                            g.DrawString(playText, this.Font, brush, cutTop(playRect), format);
                        } else {
                            g.DrawString(playText, this.Font, System.Drawing.Brushes.Gray, cutTop(playRect), format);
                        }
                        if (selectEnable) {
                            g.DrawString(selectText, this.Font, brush, cutTop(selectRect), format);
                        } else {
                            g.DrawString(selectText, this.Font, System.Drawing.Brushes.Gray, cutTop(selectRect), format);
                        }
                        if (sugEnable) {
                            g.DrawString(sugText, this.Font, brush, cutTop(sugRect), format);
                        } else {
                            g.DrawString(sugText, this.Font, System.Drawing.Brushes.Gray, cutTop(sugRect), format);
                        }
                    }

                    // Four 2x2 light-gray squares stacked 3 pixels apart at x 13, in the 24-pixel
                    // margin left of the first button.
                    using (SolidBrush brush = new SolidBrush(Color.FromArgb(255, 184, 184, 184))) {
                        g.FillRectangle(brush, new Rectangle(13, 12, 2, 2));
                        g.FillRectangle(brush, new Rectangle(13, 15, 2, 2));
                        g.FillRectangle(brush, new Rectangle(13, 18, 2, 2));
                        g.FillRectangle(brush, new Rectangle(13, 21, 2, 2));
                    }
                }
            } catch (Exception e) {

            }
        }

        protected override void OnPaintBackground(PaintEventArgs pevent) {
            base.OnPaintBackground(pevent);
        }

        protected override void OnMouseMove(MouseEventArgs e) {
            // The branches are tested in order, and a point on a shared edge can fall in two
            // adjacent cut rectangles. For example, x 98 is inside both downCutRect (Right 98) and
            // synCutRect (X 98), and the earlier branch, down, wins.
            location = e.Location;
            if (insideRect(downCutRect) && downEnable) {
                this.Cursor = Cursors.Hand;
                btnText = downText;
            } else if (insideRect(synCutRect) && synEnable) {
                this.Cursor = Cursors.Hand;
                btnText = synText;
            } else if (insideRect(pauseCutRect) && pauseEnable) {
                this.Cursor = Cursors.Hand;
                btnText = pauseText;
            } else if (insideRect(delCutRect) && delEnable) {
                this.Cursor = Cursors.Hand;
                btnText = delText;
            } else if (insideRect(resumeCutRect) && resumeEnable) {
                this.Cursor = Cursors.Hand;
                btnText = resumeText;
            } else if (insideRect(playCutRect) && playEnable) {
                this.Cursor = Cursors.Hand;
                btnText = playText;
            } else if (insideRect(sugCutRect) && sugEnable) {
                this.Cursor = Cursors.Hand;
                btnText = sugText;
            } else if (insideRect(selectCutRect) && selectEnable) {
                this.Cursor = Cursors.Hand;
                btnText = selectText;
            } else {
                this.Cursor = Cursors.Default;
                btnText = "";
            }
            // Redrawing happens on every move, even when the hovered button hasn't changed.
            paintRectAndText();
            // Updated only after the redraw, because paintRectAndText needs the previous label to
            // restore it.
            oldBtnText = btnText;
        }

        protected override void OnMouseLeave(EventArgs eventargs) {
            this.Cursor = Cursors.Default;
            btnText = "";
            paintRectAndText();
            oldBtnText = btnText;
        }

        /// <summary>
        /// The old button is restored first and the new one drawn second, so when both labels are
        /// the same the hover frame ends up on top. An empty label is never a map key, so no
        /// drawing happens for it.
        /// </summary>
        public void paintRectAndText() {
            using (Graphics g = this.CreateGraphics()) {
                using (SolidBrush brush = new SolidBrush(this.ForeColor)) {
                    // A right-side label is found only once OnPaint has put it in the map.
                    if (textToRectDic.ContainsKey(oldBtnText)) {
                        g.DrawImage(backImage, textToRectDic[oldBtnText], normalImgRect, GraphicsUnit.Pixel);
                        g.DrawString(oldBtnText, this.Font, brush, cutTop(textToRectDic[oldBtnText]), format);
                    }
                    if (textToRectDic.ContainsKey(btnText)) {
                        g.DrawImage(backImage, textToRectDic[btnText], enterImgRect, GraphicsUnit.Pixel);
                        g.DrawString(btnText, this.Font, brush, cutTop(textToRectDic[btnText]), format);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the pressed frame for the button under the mouse. When no button is hovered,
        /// btnText is empty and nothing is drawn.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e) {
            using (Graphics g = this.CreateGraphics()) {
                using (SolidBrush brush = new SolidBrush(this.ForeColor)) {
                    if (textToRectDic.ContainsKey(btnText)) {
                        g.DrawImage(backImage, textToRectDic[btnText], clickImgRect, GraphicsUnit.Pixel);
                        g.DrawString(btnText, this.Font, brush, cutTop(textToRectDic[btnText]), format);
                    }
                }
            }
        }

        /// <summary>
        /// Restores the normal frame rather than the hover frame; the hover look comes back on the
        /// next mouse move.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e) {
            using (Graphics g = this.CreateGraphics()) {
                using (SolidBrush brush = new SolidBrush(this.ForeColor)) {
                    if (textToRectDic.ContainsKey(btnText)) {
                        g.DrawImage(backImage, textToRectDic[btnText], normalImgRect, GraphicsUnit.Pixel);
                        g.DrawString(btnText, this.Font, brush, cutTop(textToRectDic[btnText]), format);
                        try {
                            // Subscribers tell buttons apart by label text, so the label strings
                            // act as button identifiers. Any exception from the call or the
                            // handlers is caught here and does not reach the mouse event.
                            btnClick(this, new BtnClickEventArgs(btnText));
                        } catch (Exception ex) {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Edges count as inside: Right and Bottom are compared with &lt;=. A 74-wide rectangle at
        /// x 24 accepts x 24 through 98.
        /// </summary>
        public bool insideRect(Rectangle rect) {
            if (location.X >= rect.X && location.X <= rect.Right && location.Y >= rect.Y && location.Y <= rect.Bottom) {
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// Moves the top down 4 pixels and shrinks the height by 4, keeping the bottom edge, e.g.
        /// (24, 0, 74, 33) becomes (24, 4, 74, 29).
        /// </summary>
        public Rectangle cutTop(Rectangle rect) {
            return new Rectangle(rect.Left, rect.Top + 4, rect.Width, rect.Height - 4);
        }

        public void DrawCheck(Graphics g, Rectangle checkRect, CheckBoxStates state) {
            DrawCheck(g, checkRect, checkRect, state);
        }
        /// <summary>
        /// Returns without drawing when there is no Graphics or the box has no area. clipRect is
        /// accepted but not read.
        /// </summary>
        public static void DrawCheck(Graphics g, Rectangle checkRect, Rectangle clipRect, CheckBoxStates state)
        {
            if (g == null || checkRect.Width <= 0 || checkRect.Height <= 0)
            {
                return;
            }
            // Mixed states use ControlPaint's mixed glyph; every other state draws a plain
            // checkbox with the mapped flags.
            if (IsMixed(state))
            {
                ControlPaint.DrawMixedCheckBox(g, checkRect, ConvertCheckBoxStateToButtonState(state));
                return;
            }
            ControlPaint.DrawCheckBox(g, checkRect, ConvertCheckBoxStateToButtonState(state));
        }

        /// <summary>
        /// ButtonState has no hover flag, so each Hot state maps the same as its Normal state.
        /// Mixed states reuse the checked flags, since the mixed glyph is chosen in DrawCheck.
        /// </summary>
        private static ButtonState ConvertCheckBoxStateToButtonState(CheckBoxStates state)
        {
            switch (state)
            {
                case CheckBoxStates.UncheckedPressed:
                    return ButtonState.Pushed;
                case CheckBoxStates.UncheckedDisabled:
                    return ButtonState.Inactive;
                case CheckBoxStates.CheckedNormal:
                case CheckBoxStates.CheckedHot:
                    return ButtonState.Checked;
                case CheckBoxStates.CheckedPressed:
                    return ButtonState.Pushed | ButtonState.Checked;
                case CheckBoxStates.CheckedDisabled:
                    return ButtonState.Inactive | ButtonState.Checked;
                case CheckBoxStates.MixedNormal:
                case CheckBoxStates.MixedHot:
                    return ButtonState.Checked;
                case CheckBoxStates.MixedPressed:
                    return ButtonState.Pushed | ButtonState.Checked;
                case CheckBoxStates.MixedDisabled:
                    return ButtonState.Inactive | ButtonState.Checked;
                // Any state not listed above, including the unchecked states without their own
                // case, draws as a plain normal box.
                default:
                    return ButtonState.Normal;
            }
        }

        /// <summary>
        /// True for the four Mixed states only; DrawCheck uses it to pick the mixed glyph.
        /// </summary>
        private static bool IsMixed(CheckBoxStates state)
        {
            switch (state)
            {
                case CheckBoxStates.MixedNormal:
                case CheckBoxStates.MixedHot:
                case CheckBoxStates.MixedPressed:
                case CheckBoxStates.MixedDisabled:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// components is created only in InitializeComponent, so it may still be null here, and the
        /// check skips disposal then.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
        }
    }

    /// <summary>
    /// Carries the label of the released button to BtnClick subscribers.
    /// </summary>
    public class BtnClickEventArgs {
        private string btnText;
        public string BtnText {
            get {
                return btnText;
            }
            set {
                btnText = value;
            }
        }
        public BtnClickEventArgs(string btnText) {
            this.btnText = btnText;
        }
    }
}
