/*
 * Draws a horizontal strip of image-based tab buttons and turns clicks on them into a BtnClick
 * event that carries the button's text. The constructor loads two sprite sheets and fills lookup
 * tables: tabDic says where each slot sits on the panel, backImgDic and imgDic say which part of a
 * sprite to copy, and textDic and intDic map between button indices and labels. Buttons use the
 * odd indices 1, 3, 5, 7 and 9, and the even indices are separators and end caps between them.
 * OnMouseMove records the hovered button in btnIndex, and OnClick makes it the selected
 * oldBtnIndex, repaints and notifies listeners. selectTab selects by label without raising the
 * event, and button 9 is only drawn and hoverable when newTabEnable is true.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace MyDownloader.App
{
    /// <summary>
    /// 分离的Tab切换界面
    /// </summary>
    public class TabBackPanel : Panel
    {
        /// <summary>
        /// Centres text both ways inside its rectangle; every label in OnPaint is drawn with it.
        /// </summary>
        private StringFormat format = new StringFormat();
        /// <summary>
        /// Sprite strip holding every background piece; backImgDic holds the source rectangles
        /// within it.
        /// </summary>
        private Image backImage;
        /// <summary>
        /// Sprite strip of 14x14 icons, one per button, cut out by imgDic.
        /// </summary>
        private Image image;
        /// <summary>
        /// Source rectangles in backImage, keyed by piece kind, not by slot: 1 is a selected
        /// button, 7 an unselected one, 5 a plain separator, 3 and 4 the separators left and right
        /// of the selected button, and 0, 2, 6 and 8 end caps.
        /// </summary>
        private Dictionary<int, Rectangle> backImgDic = new Dictionary<int, Rectangle>();
        /// <summary>
        /// Destination layout on the panel, keyed by slot 0 to 10: odd keys are 80-pixel button
        /// slots and even keys are 16 or 17 pixel separators. Slot 1 runs from x 17 to 97, and slot
        /// 2 starts at 97.
        /// </summary>
        private Dictionary<int, Rectangle> tabDic = new Dictionary<int, Rectangle>();
        /// <summary>
        /// Icon destinations, each 2 pixels right of its button's left edge (19 against 17, 115
        /// against 113) and 8 pixels from the top.
        /// </summary>
        private Dictionary<int, Rectangle> icoDic = new Dictionary<int, Rectangle>();
        private Dictionary<int, Rectangle> imgDic = new Dictionary<int, Rectangle>();
        private Dictionary<int, string> textDic = new Dictionary<int, string>();
        /// <summary>
        /// 由按钮文字查找按钮序号的词典
        /// </summary>
        private Dictionary<string, int> intDic = new Dictionary<string,int>();
        /// <summary>
        /// Last pointer position from OnMouseMove; insideRect tests against it.
        /// </summary>
        private Point location;
        //当前按钮
        private int btnIndex = 1;
        /// <summary>
        /// Index of the selected button, which OnPaint highlights; btnIndex holds the hovered one,
        /// or -1 when none. Starts at 1, so the first button is selected at startup.
        /// </summary>
        private int oldBtnIndex = 1;
        /// <summary>
        /// 旧按钮
        /// </summary>
        public int OldBtnIndex
        {
            // Exposes the selected button index, one of 1, 3, 5, 7 or 9.
            get { return oldBtnIndex; }
        }
        /// <summary>
        /// 新建标签按钮能否看见的相关参数
        /// </summary>
        public bool newTabEnable = false;

        /// <summary>
        /// Delegate behind the BtnClick event; OnClick invokes it directly.
        /// </summary>
        private BtnClickEventHandler am;

        /// <summary>
        /// 按钮触击事件
        /// </summary>
        public event BtnClickEventHandler BtnClick
        {
            // Adds and removes handlers under a lock on the panel itself, so changes from
            // different threads do not interleave.
            add
            {
                lock (this)
                {
                    am += value;
                }
            }
            remove
            {
                lock (this)
                {
                    am -= value;
                }
            }
        }

        /// <summary>
        /// 构造
        /// </summary>
        public TabBackPanel()
        {
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;
            // Paths are relative to the executable's folder; Image.FromFile throws if either file
            // is missing, so the panel cannot be built without these skin images.
            backImage = Image.FromFile(Application.StartupPath + "/Skins/default/MyDownloader/tab/tab_back.png");
            image = Image.FromFile(Application.StartupPath + "/Skins/default/MyDownloader/tab/tab_images.png");

            backImgDic.Add(0, new Rectangle(0, 0, 17, 25));
            backImgDic.Add(1, new Rectangle(17, 0, 80, 25));
            backImgDic.Add(2, new Rectangle(97, 0, 17, 25));
            backImgDic.Add(3, new Rectangle(114, 0, 16, 25));
            backImgDic.Add(4, new Rectangle(130, 0, 16, 25));
            backImgDic.Add(5, new Rectangle(146, 0, 16, 25));
            backImgDic.Add(6, new Rectangle(162, 0, 16, 25));
            backImgDic.Add(7, new Rectangle(178, 0, 80, 25));
            backImgDic.Add(8, new Rectangle(258, 0, 16, 25));
            /**------------------------------------------------------**/
            imgDic.Add(1, new Rectangle(0, 0, 14, 14));
            imgDic.Add(3, new Rectangle(14, 0, 14, 14));
            imgDic.Add(5, new Rectangle(28, 0, 14, 14));
            imgDic.Add(7, new Rectangle(42, 0, 14, 14));
            imgDic.Add(9, new Rectangle(56, 0, 14, 14));
            /**------------------------------------------------------**/
            icoDic.Add(1, new Rectangle(19, 8, 14, 14));
            icoDic.Add(3, new Rectangle(115, 8, 14, 14));
            icoDic.Add(5, new Rectangle(211, 8, 14, 14));
            icoDic.Add(7, new Rectangle(307, 8, 14, 14));
            icoDic.Add(9, new Rectangle(403, 8, 14, 14));
            /**-------------------------------------------------------**/
            textDic.Add(1, "资料库");
            textDic.Add(3, "正下载");
            textDic.Add(5, "已下载");
            textDic.Add(7, "垃圾箱");
            textDic.Add(9, "最近更新");

            intDic.Add("资料库", 1);
            intDic.Add("正下载", 3);
            intDic.Add("已下载", 5);
            intDic.Add("垃圾箱", 7);
            intDic.Add("最近更新", 9);
            /***********************************************************/
            tabDic.Add(0, new Rectangle(0, 2, 17, 25));
            tabDic.Add(1, new Rectangle(17, 2, 80, 25));
            tabDic.Add(2, new Rectangle(97, 2, 16, 25));
            tabDic.Add(3, new Rectangle(113, 2, 80, 25));
            tabDic.Add(4, new Rectangle(193, 2, 16, 25));
            tabDic.Add(5, new Rectangle(209, 2, 80, 25));
            tabDic.Add(6, new Rectangle(289, 2, 16, 25));
            tabDic.Add(7, new Rectangle(305, 2, 80, 25));
            tabDic.Add(8, new Rectangle(385, 2, 16, 25));
            tabDic.Add(9, new Rectangle(401, 2, 80, 25));
            tabDic.Add(10,new Rectangle(481, 2, 16, 25));

        }

        /// <summary>
        /// 自定义onPaint
        /// </summary>
        /// <param name="pevent">参数</param>
        protected override void OnPaint(PaintEventArgs pevent)
        {
            try
            {
                base.OnPaint(pevent);
                Graphics g = pevent.Graphics;
                {
                    using (SolidBrush brush = new SolidBrush(BackColor))
                    {
                        g.FillRectangle(brush, Bounds);
                   }
                    
                    using (Pen pen = new Pen(Color.FromArgb(255, 172, 175, 208), 1))
                    {
                        g.DrawLine(pen, new Point(1, Bottom - 1), new Point(Width, Bottom - 1));
                    }


                    //背景的处理
                    {
                        // With newTabEnable, 11 slots are drawn (0 to 10); without it, 9 slots (0
                        // to 8), so slot 8 becomes the right end cap and button 9 is left out.
                        int num = 11;
                        if(!newTabEnable)
                        {
                            num = 9;
                        }
                        for (int i = 0; i < num; i++)
                        {
                            // Picks the background piece for slot i. Example with oldBtnIndex 3
                            // and num 9: slots 0 to 8 get pieces 6, 7, 3, 1, 4, 7, 5, 7, 8. The
                            // separators on either side of the selected button get their own edge
                            // pieces, and a neighbour at either end uses the cap variant (0 or 2).
                            int n = 5;
                            if (i % 2 == 1)
                            {
                                n = 7;
                                if (oldBtnIndex == i)
                                {
                                    n = 1;
                                }
                            }
                            else
                            {
                                if (i == 0)
                                    n = 6;
                                if (i == oldBtnIndex - 1)
                                {
                                    n = 3;
                                    if (i == 0)
                                        n = 0;
                                }
                                if (i == num - 1)
                                    n = 8;
                                if (i == oldBtnIndex + 1)
                                {
                                    n = 4;
                                    if (i == num - 1)
                                        n = 2;
                                }
                            }
                            // Copies the chosen piece from the sprite into the slot rectangle,
                            // scaling it to the slot's size.
                            g.DrawImage(backImage, tabDic[i], backImgDic[n], GraphicsUnit.Pixel);
                        }

                        //图片的绘制
                        foreach (int index in icoDic.Keys)
                        {
                            // Leaves out the icon for button 9 when that button is hidden.
                            if(index == 9 && !newTabEnable)
                                break;
                            g.DrawImage(image, icoDic[index], imgDic[index], GraphicsUnit.Pixel);
                        }

                        //字符的绘制
                        using (SolidBrush solidBrush = new System.Drawing.SolidBrush(this.ForeColor))
                        {
                            // Each label sits in its button slot with the top 6 pixels cut off, so
                            // it is centred below the icon row.
                            g.DrawString(textDic[1], Font, solidBrush, (RectangleF)cutTop(tabDic[1]), format);
                            g.DrawString(textDic[3], Font, solidBrush, (RectangleF)cutTop(tabDic[3]), format);
                            g.DrawString(textDic[5], Font, solidBrush, (RectangleF)cutTop(tabDic[5]), format);
                            g.DrawString(textDic[7], Font, solidBrush, (RectangleF)cutTop(tabDic[7]), format);
                            if (newTabEnable)
                            {
                                Rectangle rect = cutTop(tabDic[9]);
                                // Moves the last label 6 pixels right within its slot.
                                rect.X += 6;
                                g.DrawString(textDic[9], Font, solidBrush, (RectangleF)rect, format);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// 自定义onPaintBackground
        /// </summary>
        /// <param name="pevent">pevent</param>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            // Only defers to the base panel; OnPaint fills the background itself.
            base.OnPaintBackground(pevent);
        }

        /// <summary>
        /// 处理鼠标事件
        /// </summary>
        /// <param name="e">鼠标参数</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Hit-tests the buttons in order 1, 3, 5, 7, 9. The first match sets the hand cursor
            // and btnIndex; with no match, btnIndex becomes -1 so a click does nothing.
            location = e.Location;
            if (insideRect(tabDic[1]))
            {
                Cursor = Cursors.Hand;
                btnIndex = 1;
                return;
            }
            if (insideRect(tabDic[3]))
            {
                Cursor = Cursors.Hand;
                btnIndex = 3;
                return;
            }
            if (insideRect(tabDic[5]))
            {
                Cursor = Cursors.Hand;
                btnIndex = 5;
                return;
            }
            if (insideRect(tabDic[7]))
            {
                Cursor = Cursors.Hand;
                btnIndex = 7;
                return;
            }
            // Button 9 is hoverable only when it is drawn.
            if (insideRect(tabDic[9]) && newTabEnable)
            {
                Cursor = Cursors.Hand;
                btnIndex = 9;
                return;
            }
            Cursor = Cursors.Default;
            btnIndex = -1;
        }

        /// <summary>
        /// 处理鼠标离开事件
        /// </summary>
        /// <param name="eventargs">参数</param>
        protected override void OnMouseLeave(EventArgs eventargs)
        {
            // Clears the hover state so a later click outside the buttons is ignored.
            Cursor = Cursors.Default;
            btnIndex = -1;
        }


        /// <summary>
        /// onClick处理
        /// </summary>
        /// <param name="e">参数</param>
        protected override void OnClick(EventArgs e)
        {
            // Ignores clicks that were not over a button or that hit the button already selected.
            if (btnIndex.Equals(oldBtnIndex) || oldBtnIndex == -1 || btnIndex == -1)
            {
                return;
            }
            // Stores the new selection and repaints synchronously before listeners run, so the
            // highlight has already moved when they are notified.
            oldBtnIndex = btnIndex;
            Refresh();
            try
            {
                // Passes the clicked button's label, from textDic, to the BtnClick handlers.
                am(this, new BtnClickEventArgs(textDic[btnIndex]));
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// 处理在软件界面上的左侧按钮点击后引起的Tab页面切换
        /// </summary>
        /// <param name="text">选中的按钮信息</param>
        public void selectTab(string text)
        {
            // Labels not in intDic are ignored, and the current selection stays.
            if (intDic.ContainsKey(text))
            {
                // Overwrites the hover index with the button found for the label; BtnClick is not
                // raised on this path.
                btnIndex = intDic[text];
                if (btnIndex.Equals(oldBtnIndex) || oldBtnIndex == -1 || btnIndex == -1)
                {
                    return;
                }
                oldBtnIndex = btnIndex;
                Refresh();
            }
        }

        /// <summary>
        /// 判断矩形
        /// </summary>
        /// <param name="rect">矩形对象</param>
        /// <returns>真 或 假</returns>
        public bool insideRect(Rectangle rect)
        {
            // Both edges are inclusive, so a point on x = rect.Right counts as inside.
            if (location.X >= rect.X && location.X <= rect.Right && location.Y >= rect.Y && location.Y <= rect.Bottom)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 切除矩形上方
        /// </summary>
        /// <param name="rect">矩形对象</param>
        /// <returns>新图形</returns>
        public Rectangle cutTop(Rectangle rect)
        {
            // Example: slot 1 (17, 2, 80, 25) becomes (17, 8, 80, 17), moving the top down 6
            // pixels and the bottom up 2.
            return new Rectangle(rect.Left, rect.Top + 6, rect.Width, rect.Height - 8);
        }

        /// <summary>
        /// 释放对象
        /// </summary>
        /// <param name="disposing">释放参数</param>
        protected override void Dispose(bool disposing)
        {
            // Releases the components container when one exists, then the panel itself.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private IContainer components = null;
        /// <summary>
        /// 初始化事件源
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
